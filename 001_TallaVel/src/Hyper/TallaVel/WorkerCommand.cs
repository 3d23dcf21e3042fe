/*
 * Carries one queued request: a command code, the target server and machine, optional payloads, a
 * priority and the client to answer.
 */
namespace Hyper.TallaVel
{
	public class WorkerCommand
	{
		public WorkerCommandCode CommandCode;
		public string ServerName;
		public string ConfigID;
		public string Data1;
		public WorkerCommandPriority Priority;
		/// <summary>
		/// Empty unless set; task responses are addressed to this client.
		/// </summary>
		public string ClientID = "";
		public object Data2;
		public int ID;

		public WorkerCommand( WorkerCommandCode CommandCode, string ServerName )
		{
			this.CommandCode = CommandCode;
			this.ServerName = ServerName;
			this.Priority = WorkerCommandPriority.Normal;
		}

		/// <summary>
		/// A string argument picks the ServerName overload instead, because string is the closer
		/// match; clearDatabase passing "" therefore gets ServerName "".
		/// </summary>
		public WorkerCommand( WorkerCommandCode CommandCode, object Data2 )
		{
			this.CommandCode = CommandCode;
			this.Priority = WorkerCommandPriority.Normal;
			this.Data2 = Data2;
		}

		public WorkerCommand( WorkerCommandCode CommandCode, string ServerName, string ConfigID )
		{
			this.CommandCode = CommandCode;
			this.ServerName = ServerName;
			this.ConfigID = ConfigID;
			this.Priority = WorkerCommandPriority.Normal;
		}

		/// <summary>
		/// The only constructor that does not default Priority to Normal.
		/// </summary>
		public WorkerCommand( WorkerCommandCode CommandCode, string ServerName, string ConfigID, WorkerCommandPriority Priority )
		{
			this.CommandCode = CommandCode;
			this.ServerName = ServerName;
			this.ConfigID = ConfigID;
			this.Priority = Priority;
		}

		public WorkerCommand( WorkerCommandCode CommandCode, string ServerName, string ConfigID, string Data1 )
		{
			this.CommandCode = CommandCode;
			this.ServerName = ServerName;
			this.ConfigID = ConfigID;
			this.Data1 = Data1;
			this.Priority = WorkerCommandPriority.Normal;
		}
	}
}
