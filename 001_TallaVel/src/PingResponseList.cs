using System.Collections;
using Hyper;

/// <summary>
/// The answer of the Ping call: running tasks and the responses waiting for the client.
/// </summary>
public class PingResponseList
{
	public OperationResult Result;
	public ArrayList Tasks = new ArrayList();
	public ArrayList Responses = new ArrayList();
}
