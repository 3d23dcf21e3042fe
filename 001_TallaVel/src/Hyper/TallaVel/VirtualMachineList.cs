/*
 * Holds the machines of one server or one business view and finds them by ConfigID, name, ID or
 * LastTaskID. LoadByServer rebuilds the list from the VirtualMachine table, carries each surviving
 * machine's LastTaskID over, then asks Data.Views to refresh the views that contain this server's
 * machines. LoadByBusinessView fills the list with machine objects the servers in Data.Servers
 * already hold, not new ones. Both methods take the lock on Data.Servers.
 */
using System;
using System.Data;
using System.Collections;

using Microsoft.VirtualServer.Interop;
using Hyper;

namespace Hyper.TallaVel
{

public class VirtualMachineList : System.Collections.ArrayList
{
	/// <summary>
	/// Result of the most recent load, replaced by each call to either load method.
	/// </summary>
	protected Query query;

	public VirtualMachineList()
	{
	}

	new public VirtualMachine this[int index]
	{	
		get { return (VirtualMachine) base[ index ]; }
		set { base[ index ] = value; }
	}

	/// <summary>
	/// Matches ConfigID ignoring case; the first match wins, and the result is null when none
	/// matches.
	/// </summary>
	public VirtualMachine this[string ConfigID]
	{	
		get 
		{ 
			int i;
			VirtualMachine machine;
			
			for( i = 0; i < Count; i++ )
			{
				machine = this[ i ];
				if (machine.ConfigID.Equals( ConfigID, StringComparison.OrdinalIgnoreCase ))
					return machine;
			}
			return null;
		}
	}

	public VirtualMachine GetByName( string Name )
	{
		int i;
		VirtualMachine machine;
			
		for( i = 0; i < Count; i++ )
		{
			machine = this[ i ];
			if (machine.Name.Equals( Name, StringComparison.OrdinalIgnoreCase ))
				return machine;
		}
		return null;
	}

	public VirtualMachine GetByID( int MachineID )
	{
		int i;
		VirtualMachine machine;
			
		for( i = 0; i < Count; i++ )
		{
			machine = this[ i ];
			if (machine.MachineID == MachineID)
				return machine;
		}
		return null;
	}

	public VirtualMachine GetByLastTaskID( int LastTaskID )
	{
		int i;
		VirtualMachine machine;
			
		for( i = 0; i < Count; i++ )
		{
			machine = this[ i ];
			if (machine.LastTaskID == LastTaskID)
				return machine;
		}
		return null;
	}

	/// <summary>
	/// A LastTaskID other than -1 marks a machine with a pending task, so one such machine makes
	/// this true; an empty list gives false.
	/// </summary>
	public bool InProgress()
	{
		int i;
		VirtualMachine machine;
			
		for( i = 0; i < Count; i++ )
		{
			machine = this[ i ];
			if (machine.LastTaskID != -1)
				return true;
		}
		return false;
	}

	public void LoadByServer( VirtualServer Server )
	{
		Log.Add( "loading machines for server " + Server.Name );

		// The current entries are copied before Clear so their LastTaskID values survive the
		// reload. Example: machines 3 (task 7) and 5 before, 3 and 8 after; machine 3 gets task 7
		// back, and 8 keeps the value it was built with.
		VirtualMachineList OldMachines = new VirtualMachineList();
		int i;
		for( i = 0; i < Count; i++ )
		{
			OldMachines.Add( this[ i ] );
		}

		lock (Data.Servers)
		{
			query = Database.GetQuery( "select * from VirtualMachine where ServerID = " + Server.ServerID + " order by Name" );

			this.Clear();
			foreach (DataRow Row in query.Table.Rows)
			{
				// Undoable is stored as a number, and only 1 counts as true.
				this.Add( new VirtualMachine( Convert.ToInt32( Row["VirtualMachineID"] ), Server, Convert.ToString( Row["ConfigID"] ), Row["Name"].ToString(), (VMVMState) Convert.ToInt32( Row["State"] ), Convert.ToString( Row["Notes"] ), Convert.ToInt32( Row["Undoable"] ) == 1, Convert.ToString( Row["ISOImage"] ), -1, Convert.ToInt32( Row["RAM"] ) ) );
			}

			for( i = 0; i < OldMachines.Count; i++ )
			{
				VirtualMachine OldMachine = OldMachines[ i ];
				Log.Add( "old MachineID: " + OldMachine.MachineID );
				VirtualMachine Machine = GetByID( OldMachine.MachineID );
				if (Machine != null)
				{
					Log.Add( "restore properties MachineID: " + OldMachine.MachineID );
					Machine.LastTaskID = OldMachine.LastTaskID;
				}
			}

			if (Data.Views != null)
				Data.Views.UpdateByServer( Server );
		}
	}

	public void LoadByBusinessView( BusinessView View )
	{
		Log.Add( "loading machines for business view " + View.Name );

		lock (Data.Servers)
		{
			query = Database.GetQuery( "select vm.* from VirtualMachine vm, BusinessViewMachine bvm, Server vs where bvm.VirtualMachineID = vm.VirtualMachineID and vm.ServerID = vs.ServerID and bvm.BusinessViewID = " + View.BusinessViewID + " order by vs.Name, vm.Name" );

			this.Clear();
			foreach (DataRow Row in query.Table.Rows)
			{
				// A row is logged and skipped when its server, or that server's entry for the
				// machine, is not loaded.
				VirtualServer Server = Data.Servers.GetByID( Convert.ToInt32( Row["ServerID"] ) );
				if (Server != null)
				{
					VirtualMachine Machine = Server.Machines.GetByID( Convert.ToInt32( Row["VirtualMachineID"] ) );
					if (Machine != null)
						this.Add( Machine );
					else
						Log.Add( "ERROR: can't find machine " + Row["VirtualMachineID"] );
				}
				else
				{
					Log.Add( "ERROR: can't find server " + Row["ServerID"] );
				}
			}
		}
	}
}

}
