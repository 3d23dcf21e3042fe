/*
 * Carries the outcome of an operation: a success flag plus optional code, message, log and script
 * text; fields not passed to a constructor stay null.
 */
namespace Hyper
{
public class OperationResult
{
	public bool Success;
	public string Code;
	public string Message;
	public string Log;
	public string Script;

	public OperationResult( bool Success )
	{
		this.Success = Success;
	}

	public OperationResult( bool Success, string Code, string Message, string Log )
	{
		this.Success = Success;
		this.Code = Code;
		this.Message = Message;
		this.Log = Log;
	}

	public OperationResult( bool Success, string Code, string Message, string Log, string Script )
	{
		this.Success = Success;
		this.Code = Code;
		this.Message = Message;
		this.Log = Log;
		this.Script = Script;
	}
}

}
