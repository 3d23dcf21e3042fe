/// <summary>
/// The connection state of a server as GetServerState reports it.
/// </summary>
public class ServerStateResponse
{
	public string Name;
	public string State;
}
