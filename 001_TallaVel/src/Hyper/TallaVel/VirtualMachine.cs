using System;
using System.Data;
using System.Data.OleDb;
using System.Drawing;

using Microsoft.VirtualServer;
using Microsoft.VirtualServer.Interop;

namespace Hyper.TallaVel
{
	/// <summary class="type">
	/// Represents a virtual machine.
	/// </summary>
	public class VirtualMachine
	{
		//
		// PUBLIC VARIABLES
		//
		public int                      MachineID = 0;
		public string                   Name;
		public string                   ConfigID;

		public VMVMState                State;
		public VirtualServer            Server;

		public string                   Notes;
		public int                      RAM;
		public bool                     HaveGuestOS = false;
		public Bitmap                   Thumbnail = null;
		public int                      LastTaskID = -1;
		public string                   TargetState = "";
		public bool                     Undoable;
		public string					ISOImage = null;
		public DateTime                 ThumbnailTime = DateTime.MinValue;
		public int                      UpTime;

		public bool                     StillImage = false;


		//
		// CONSTRUCTORS
		//


		/// <summary class="constructor">
		/// Constructor.
		/// </summary>
		/// <param name="MachineID">Machine ID</param>
		/// <param name="Server">Parent server object</param> 
		/// <param name="ConfigID">Machine configuration file name</param> 
		/// <param name="Name">Machine display name</param> 
		/// <param name="State">Machine state</param>
		/// <param name="Notes">Notes</param>
		/// <param name="Undoable">Undo flag</param>
		/// <param name="ISOImage">Path to CD media</param>
		/// <param name="UpTime">Machine uptime (from guest driver, seconds)</param>
		/// <param name="RAM">Allocated RAM</param>
		public VirtualMachine(int MachineID, VirtualServer Server, string ConfigID, string Name, VMVMState State, string Notes,
				bool Undoable, string ISOImage, int UpTime, int RAM)
		{
			this.MachineID = MachineID;
			this.Server = Server;
			this.ConfigID = ConfigID;
			this.Name = Name;
			this.State = State;
			this.Notes = Notes;
			HaveGuestOS = false;
			LastTaskID = -1;
			TargetState = "";
			this.Undoable = Undoable;
			this.ISOImage = ISOImage;
			ThumbnailTime = DateTime.MinValue;
			this.UpTime = UpTime;
			this.RAM = RAM;
			StillImage = false;
		}


		/// <summary>
		/// Same as the constructor above, except MachineID stays 0 until Save() reads it from the
		/// database.
		/// </summary>
		public VirtualMachine(VirtualServer Server, string ConfigID, string Name, VMVMState State, string Notes,
				bool Undoable, string ISOImage, int UpTime, int RAM)
		{
			this.Server = Server;
			this.ConfigID = ConfigID;
			this.Name = Name;
			this.State = State;
			this.Notes = Notes;
			HaveGuestOS = false;
			LastTaskID = -1;
			TargetState = "";
			this.Undoable = Undoable;
			this.ISOImage = ISOImage;
			ThumbnailTime = DateTime.MinValue;
			this.UpTime = UpTime;
			this.RAM = RAM;
			StillImage = false;
		}


		/// <summary class="constructor">
		/// Clones an existing VirtualMachine.
		/// </summary>
		/// <param name="Original">The original object to copy</param> 
		public VirtualMachine(VirtualMachine Original)
		{
			MachineID = Original.MachineID;
			Server = Original.Server;
			ConfigID = Original.ConfigID;
			Name = Original.Name;
			State = Original.State;
			Notes = Original.Notes;
			HaveGuestOS = Original.HaveGuestOS;
			
			// .NET seems to maket he clone's Thumbnail link back to the original!
			// So we have to explicitly clone the bitmap.
			if (Original.Thumbnail == null)
			{
				Thumbnail = null;
			}
			else
			{
				// new Bitmap copies the pixels, so disposing either image leaves the other usable.
				Thumbnail = new Bitmap( Original.Thumbnail );
			}

			LastTaskID = Original.LastTaskID;
			TargetState = Original.TargetState;
			Undoable = Original.Undoable;
			ISOImage = Original.ISOImage;
			ThumbnailTime = Original.ThumbnailTime;
			UpTime = Original.UpTime;
			RAM = Original.RAM;
			StillImage = Original.StillImage;
		}


		//
		// PUBLIC METHODS
		//

		/// <summary class="method">
		/// Save the display name to the database.
		/// </summary>
		public void Save()
		{
			// The server lock is held for the whole database round trip, so other code that locks
			// Data.Servers waits until it ends.
			lock (Data.Servers)
			{
				// ConfigID is escaped because it is placed into the SQL text. ServerID is a number
				// and is inserted as is.
				OleDbDataAdapter adapter = Database.GetDataAdapter("select * from VirtualMachine where ConfigID = '" + Database.SqlSafeStr(ConfigID) + "' and ServerID = " + Server.ServerID);
				DataTable table = new DataTable();
				
				adapter.Fill(table);
				
				DataRow row;
				// No matching row means the machine is new and a row is inserted. Otherwise the
				// first matching row is updated.
				if (table.Rows.Count == 0)
					row = table.NewRow();
				else
					row = table.Rows[0];

				row["Name"]     = Name;
				row["ServerID"] = Server.ServerID;
	 			row["ConfigID"] = ConfigID;
				row["State"] = State;
				row["Notes"] = Notes;
				row["Undoable"] = Undoable;
				row["RAM"] = RAM;
				row["ISOImage"] = ISOImage;

				if (table.Rows.Count == 0)
					table.Rows.Add( row );

				
				adapter.Update(table);

				table.Clear();

				// Read again so a newly inserted row yields the VirtualMachineID the database
				// assigned. This relies on the same query returning that row first.
				adapter.Fill(table);
				
				MachineID = Convert.ToInt32(table.Rows[0]["VirtualMachineID"]);
			}
		}

        /// <summary class="method">
        /// Returns a human-readable text respresenting gust uptime.
        /// </summary>
        internal string UpTimeText()
        {
            // An UpTime of -1, or any state other than running, gives "Unknown".
            if ((UpTime == -1) || (State != VMVMState.vmVMState_Running))
            {
                return "Unknown";
            }
            else
            {
                // Seconds are dropped. UpTime 90061 gives "1 days,<br>1 hours,<br>1 minutes". A
                // zero hour part is left out, as in "2 days,<br>5 minutes".
                TimeSpan TimePassed = new TimeSpan(0, 0, UpTime);

                // The text holds <br> line breaks, so it is meant for HTML output.
                string HumanTime = "";
                HumanTime = TimePassed.Minutes.ToString() + " minutes";

                if (TimePassed.Hours > 0)
                {
                    HumanTime = TimePassed.Hours.ToString() + " hours,<br>" + HumanTime;
                }

                if (TimePassed.Days > 0)
                {
                    HumanTime = TimePassed.Days.ToString() + " days,<br>" + HumanTime;
                }

                return HumanTime;
            }
        }
	}
}
