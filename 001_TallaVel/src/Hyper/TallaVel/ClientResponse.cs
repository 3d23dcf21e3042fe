/*
 * Holds a reply for the client named by ClientID: a success flag, a response code, a message, and
 * optionally log text and a script to run. Each constructor stamps CreateDate with the local time
 * of creation; Log and Script stay null when they are not passed.
 */
using System;

namespace Hyper.TallaVel
{

public class ClientResponse
{
	public string ClientID;
	public bool Success;
	public ClientResponseCode Code;
	public string Message;
	public DateTime CreateDate;
	public string Log;
	public string Script; // script to execute

	public ClientResponse( string ClientID, bool Success, ClientResponseCode Code, string Message )
	{
		this.ClientID = ClientID;
		this.Success = Success;
		this.Code = Code;
		this.Message = Message;

		this.CreateDate = DateTime.Now;
	}

	public ClientResponse( string ClientID, bool Success, ClientResponseCode Code, string Message, string Log )
	{
		this.ClientID = ClientID;
		this.Success = Success;
		this.Code = Code;
		this.Message = Message;
		this.Log = Log;

		this.CreateDate = DateTime.Now;
	}

	public ClientResponse( string ClientID, bool Success, ClientResponseCode Code, string Message, string Log, string Script )
	{
		this.ClientID = ClientID;
		this.Success = Success;
		this.Code = Code;
		this.Message = Message;
		this.Log = Log;
		this.Script = Script;

		this.CreateDate = DateTime.Now;
	}
}
}
