using System;      // Needed for the base object class.
using System.Collections; // Used to define what this type is inherited from.
using System.Data; // Used to access the database.
using System.Data.OleDb;

using Hyper;
using Hyper.TallaVel;

namespace Hyper.TallaVel
{
	/// <summary class="type">
	/// A list of virtual machine servers.  An extension of System.Collections.ArrayList.
	/// </summary>
	public class VirtualServerList : ArrayList
	{
		//
		// PUBLIC VARIABLES
		//

		public int UpdateServerIndex = 0;


		//
		// PROTECTED VARIABLES
		//

		protected Query query;


		//
		// CONSTRUCTORS
		//

		/// <summary class="constructor">
		/// Default constructor.
		/// </summary>
		public VirtualServerList()
		{
		}


		/// <summary class="constructor">
		/// Clone constructor.  Duplicates input.
		/// </summary>
		/// <param name="Original">The original object to clone</param> 
		public VirtualServerList(VirtualServerList Original)
		{
			// Each server is copied, so changes to the clone do not touch the original's servers.
			foreach (VirtualServer server in Original)
				Add( new VirtualServer( server ) );

			// Sort uses VirtualServer's own default comparison.
			Sort();
		}


		//
		// PUBLIC METHODS
		//


		/// <summary class="method">
		/// Register a server in the databse.
		/// </summary>
		/// <param name="host">The hostname</param> 
		public VirtualServer AddServer(String host)
		{
			// Locks the same object as Load and Delete, so registering never interleaves with a
			// reload or removal.
			lock (this)
			{
				// Filling first gives the table the Server columns, so NewRow has Name and State.
				OleDbDataAdapter adapter = Database.GetDataAdapter("select * from [Server] where Name = '" + Database.SqlSafeStr(host) + "'");
				DataTable table = new DataTable();
				
				adapter.Fill(table);
				
				DataRow row;
				row = table.NewRow();

				row["Name"] = host;
				// Registered as Processing; it is moved to Online only after the ISO path is set
				// below.
				row["State"] = ServerState.Processing;

				table.Rows.Add( row );

				
				adapter.Update(table);

				// Refilling reads the inserted row back so the database-assigned ServerID is
				// available.
				table.Clear();

				adapter.Fill(table);

				Log.Add("New virtual server registered");

				
				VirtualServer server = new VirtualServer(Convert.ToInt32(table.Rows[0]["ServerID"]), host, "");
				server.ConnectTime = DateTime.Now;
				Add( server );

				Data.SetServerISOPath(server, Data.GlobalSettings.ISOPath);
				Data.UpdateServerState(server,ServerState.Online);

				return server;
			}
		}


		/// <summary class="method">
		/// Indexer. Accepts only VirtualServer types. 
		/// </summary>
		/// <param name="index">The element index</param> 
		public new VirtualServer this [int index] 
		{
			get 
			{
				// Throws InvalidCastException if a non-VirtualServer was added through the untyped
				// base Add.
				return (VirtualServer) base[index];
			}
			set 
			{
				base[index] = value;
			}
		}


		/// <summary>
		/// Returns the least-recently connected virtual machine server.
		/// </summary>
		public VirtualServer LastConnected()
		{
			// Returns null for an empty list. On equal ConnectTime an Online server wins over one
			// that is not.
			VirtualServer result = null;

			for (int i = 0; i < this.Count; i++)
			{
				VirtualServer Server = this[i];

				if ((result == null) ||
					(Server.ConnectTime < result.ConnectTime) ||
					((Server.ConnectTime == result.ConnectTime) && (Server.State == ServerState.Online) && (result.State != ServerState.Online)))
				{
					result = Server;
				}
			}

			return result;
		}


		/// <summary>
		/// Returns the virtual machine with the earliest last thumbnail date.
		/// </summary>
		public VirtualMachine LastThumbnailed()
		{
			// Only servers that Data.ServerConnected reports as connected are searched; returns
			// null if none have machines.
			VirtualMachine result = null;

			for (int i = 0; i < this.Count; i++)
			{
				VirtualServer Server = this[i];

				if (Data.ServerConnected(Server.Name))
				{
					foreach (VirtualMachine VM in Server.Machines)
					{
						if ((result == null) ||
							(VM.ThumbnailTime < result.ThumbnailTime))
						{
							result = VM;
						}
					}
				}
			}

			return result;
		}


		/// <summary class="method">
        /// Indexer by name. (case insensitive)
		/// </summary>
        /// <param name="name">The server name</param> 
        public VirtualServer this [String name] 
        {
			get
			{
				// Linear scan with ordinal ignore-case comparison; first match wins, null if none.
				for (int i = 0; i < Count; i++ )
				{
					VirtualServer server = this[i];

					if (server.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
						return server;
				}

				return null;
			}
		}

		/// <summary class="method">
		/// Returns the virtual server with a ServerID.
		/// </summary>
		public VirtualServer GetByID(int ServerID)
		{
			// Linear scan; returns null when no server has this ServerID.
			for (int i = 0; i < Count; i++ )
			{
				VirtualServer server = this[i];

				if (server.ServerID == ServerID)
					return server;
			}

			return null;
		}

		/// <summary class="method">
		/// Loads the virtual server list from the database.
		/// </summary>
		public void Load()
		{
			lock (this)
			{
				//
				// Get the virtual servers from the database
				//

				query = Database.GetQuery("select * from Server order by Name");

				// Cleared only after the query returns, so a failing query leaves the current list
				// intact.
				Clear();

				foreach (DataRow row in query.Table.Rows)
				{
					VirtualServer server = new VirtualServer(
							Convert.ToInt32(row["ServerID"]),
							row["Name"].ToString(),
							row["ISOPath"].ToString()
						);

					server.Login  = row["Login"].ToString();
					server.Domain = row["Domain"].ToString();
					server.Password = Data.DecryptPassword(row["Pass"].ToString());
					server.State  = (ServerState) Convert.ToInt32(row["State"]);
					// Every loaded server is flagged for discovery.
					server.WantDiscover = true;

					Add( server );
				}

				// Positions may have changed after the reload, so the update cursor restarts at
				// the first server.
				UpdateServerIndex = 0;
			}
		}


		/// <summary class="method">
		/// Deletes a virtual server from the database.
		/// </summary>
		/// <param name="ServerName">The server name</param> 
		public void Delete(String ServerName)
		{
			lock (this)
			{
				// An unknown name does nothing. The database row is deleted before the list entry.
				VirtualServer server = this[ServerName];

				if (server != null)
				{
					//
					// Remove from the database
					//

					Database.Execute( "delete from Server where ServerID = " + server.ServerID );


					//
					// Remove from the console
					//

					Remove( server );
				}
			}
		}

		/// <summary class="method">
		/// Returns the total number of machines in the list.
		/// </summary>
		public int VMCount()
		{
			// Sums machines across all servers; 0 for an empty list.
			int Result = 0;

			for (int i = 0; i < Count; i++ )
			{
				VirtualServer server = this[i];

				Result += server.Machines.Count;
			}

			return Result;
		}
	}
}
