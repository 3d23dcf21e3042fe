/// <summary>
/// A client response as the Ping call hands it to the browser.
/// </summary>
public class PingResponse
{
	public bool Success;
	public string Code;
	public string Message;
	public string Log;
	public string Script;

	public PingResponse( bool Success, string Code, string Message, string Log )
	{
		this.Success = Success;
		this.Code = Code;
		this.Message = Message;
		this.Log = Log;
	}

	public PingResponse( bool Success, string Code, string Message, string Log, string Script )
	{
		this.Success = Success;
		this.Code = Code;
		this.Message = Message;
		this.Log = Log;
		this.Script = Script;
	}
}
