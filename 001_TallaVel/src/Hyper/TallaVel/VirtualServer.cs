/*
 * Represents one virtual server with its connection details, state and list of machines. The main
 * constructor sets defaults, marks the server as Processing and at once loads its machines from
 * the database. The copy constructor copies every field and builds a new VirtualMachine from each
 * machine without touching the database. Sorting orders servers by state, then by name.
 */
using System;

using Microsoft.VirtualServer.Interop;
using Hyper;

namespace Hyper.TallaVel
{
/// <summary>
/// Summary description for VirtualServer.
/// </summary>
public class VirtualServer : System.IComparable
{
	public int ServerID;
	public string Name;
   public VirtualMachineList Machines;

   public string ConnectError;
   public DateTime ConnectTime;
	public string ISOPath;
   public bool VMRCEnabled;

   public string Login;
   public string Domain;
   public string Password;
   public ServerState State;
   public bool WantDiscover;

	/// <summary>
	/// Different states compare by their ServerState enum order; equal states fall back to a
	/// culture-sensitive name comparison. Anything other than a VirtualServer throws
	/// ArgumentException.
	/// </summary>
	public int CompareTo(object obj)
	{
		if (obj is VirtualServer)
		{
			VirtualServer Server;

			Server = (VirtualServer) obj;
			if (Server.State != State)
			{
				return State.CompareTo( Server.State );
			}
			else
			{
				return Name.CompareTo( Server.Name );
			}
		}
		throw new ArgumentException("object is not a VirtualServer");
	}

	public VirtualServer( int ServerID, string Name, string ISOPath )
	{	
		this.ServerID = ServerID;
		this.Name = Name;
		
      this.ConnectTime = DateTime.MinValue;
      this.ISOPath = ISOPath;
      this.ConnectError = "";
      this.Login = "";
      this.Domain = "";
      this.Password = "";
      this.State = ServerState.Processing;
      this.WantDiscover = false;

		Machines = new VirtualMachineList();
		LoadMachines();
	}

   public VirtualServer( VirtualServer Original )
   {	
      this.ServerID = Original.ServerID;
      this.Name = Original.Name;
		
      this.ConnectTime = Original.ConnectTime;
      this.ISOPath = Original.ISOPath;
      this.VMRCEnabled = Original.VMRCEnabled;
      this.ConnectError = Original.ConnectError;
      this.Login = Original.Login;
      this.Domain = Original.Domain;
      this.Password = Original.Password;
      this.State = Original.State;
      this.WantDiscover = Original.WantDiscover;

      Machines = new VirtualMachineList();
      foreach (VirtualMachine Machine in Original.Machines)
      {
         Machines.Add( new VirtualMachine( Machine ) );
      }
   }
	
	/// <summary>
	/// Any state outside the four handled here reads as Unknown.
	/// </summary>
	public string StateText()
	{
		switch( this.State )
		{
			case ServerState.Disconnected:
				return "Disconnected";
			case ServerState.AccessDenied:
				return "Access denied";
			case ServerState.Processing:
				return "Processing";
			case ServerState.Online:
				return "Online";
		}
		return "Unknown";
	}
	
	/// <summary>
	/// Reloading also makes business views that hold this server's machines reload, through
	/// Machines.LoadByServer.
	/// </summary>
	public void LoadMachines()
	{
      Machines.LoadByServer( this );
	}
}

}
