using System;
using System.Text;
using System.Data.OleDb;
using System.Data;
using System.Runtime.CompilerServices;

using Hyper;

namespace Hyper
{
	/// <summary>
	/// Representes a database query.
	/// </summary>
	public class Query
	{
		//
		// PUBLIC VARIABLES
		//

		public OleDbDataAdapter Adapter;
		/// <summary>
		/// Filled by GetQuery. The adapter stays next to it so changed rows can be written back
		/// with Adapter.Update.
		/// </summary>
		public DataTable        Table;
	}

	/// <summary class="type">
	/// Utility class for connecting to the database and providing database services.
	/// </summary>
	public static class Database
	{
		/// <summary>
		/// One connection shared by the whole process. The Synchronized methods below let only one
		/// thread at a time issue a command on it.
		/// </summary>
		public static OleDbConnection Connection;


		/// <summary class="method">
		/// Initializes the connection to the TallaVel database.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static void Init()
		{
			//
			// Create the connection
			//

			if (Connection == null)
			{
				// The database file is PhysicalPath + "database\TallaVel.mdb", so PhysicalPath
				// must already end with a separator.
				Connection = new OleDbConnection(
					"Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + Hyper.TallaVel.Data.PhysicalPath + "database" + System.IO.Path.DirectorySeparatorChar + "TallaVel.mdb"
				);
			}


			//
			// Open the connection
			//

			if (Connection.State != ConnectionState.Open &&
			    Connection.State != ConnectionState.Connecting)
			{
				// Opens the connection only when it is not already open or connecting, so a
				// repeated Init leaves a live connection untouched.
				Connection.Open();
			}
		}

		/// <summary class="method">
		/// Returns true if SQL access is ready.
		/// </summary>
		public static Boolean Ready()
		{
			// True only after Init has opened the connection. Data.CloseConnections sets
			// Connection to null, which makes this false.
			return (Connection != null) &&
					Connection.State == ConnectionState.Open;
		}

		/// <summary class="method">
		/// Creates a result set that can be saved to the database.
		/// </summary>
		/// <param name="sql">The select statement</param> 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static OleDbDataAdapter GetDataAdapter(String sql)
		{
			OleDbDataAdapter adapter = new OleDbDataAdapter(sql, Connection);
            OleDbCommandBuilder builder = new OleDbCommandBuilder(adapter);

            // Bracket quoting in generated commands, matching the [Param]/[Value] style of the
            // hand-written SQL.
            builder.QuotePrefix = "[";
            builder.QuoteSuffix = "]";

			// Building the commands here makes the builder throw now, rather than on Update, if
			// the select gives no key information.
			adapter.InsertCommand = builder.GetInsertCommand();
			adapter.UpdateCommand = builder.GetUpdateCommand();
			adapter.DeleteCommand = builder.GetDeleteCommand();

			return adapter;

		}

		/// <summary class="method">
		/// Loads a result set from the database.
		/// </summary>
		/// <param name="sql">The select statement</param> 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static Query GetQuery(String sql)
		{
			Query query = new Query();
			
			query.Adapter = new OleDbDataAdapter(sql, Connection);
			
			// Creating the builder attaches it to the adapter, so a later Adapter.Update can
			// generate insert, update and delete commands on demand.
			OleDbCommandBuilder builder = new OleDbCommandBuilder(query.Adapter);

			query.Table = new DataTable();
			query.Adapter.Fill(query.Table);

			return query;
		}

		/// <summary class="method">
		/// Makes a SQL value safe for the database.
		/// </summary>
		/// <param name="sql">The string value</param> 
		public static String SqlSafeStr(String sql)
		{
			// Doubles single quotes for use inside '...' literals: it's becomes it''s. A null
			// argument throws.
			return sql.Replace("'", "''");
		}

		/// <summary class="method">
		/// Executes and opens a query without adjusting the results.  Useful for getScalar() functionality.
		/// </summary>
		/// <param name="sql">The select statement</param> 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static OleDbDataReader OpenQuery(String sql)
		{
			// The caller owns the returned reader and must Close it before the shared connection
			// runs another command.
			OleDbCommand command = new OleDbCommand(sql, Database.Connection);
			return command.ExecuteReader();
		}

		/// <summary class="method">
		/// Executes a query without returning results.
		/// </summary>
		/// <param name="sql">The select statement</param> 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static int Execute(String sql)
		{
			OleDbCommand command = new OleDbCommand(sql, Database.Connection);
			// Returns the number of rows affected. DiscoverServer uses this count to tell whether
			// any machine row was deleted.
			return command.ExecuteNonQuery();
		}

		/// <summary class="method">
		/// Loads a string parameter from the database by name.
		/// </summary>
		/// <param name="Name">The parameter name</param> 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static String LoadParam(String Name)
		{
			Log.Add("loading DB Param: " + Name);

			OleDbDataReader query = OpenQuery("select [Value] from [Param] where Name = '" + Database.SqlSafeStr(Name) + "'");

			// A missing parameter row throws, so every name read here must exist in Param
			// (CheckDatabase inserts them).
			if (!query.HasRows)
			{
				query.Close();
				throw new Exception( "DB Parameter " + Name + " not found" );
			}

			query.Read();

			String Value;
			
			// A NULL Value comes back as "", so callers cannot tell NULL from empty.
			if (query.IsDBNull(0))
			{
				Value = "";
			}
			else
			{
				Value = query.GetString(0);
			}
			
			Log.Add("loaded DB Param: " + Name + " = " + Value);

			query.Close();

			return Value;
		}

		/// <summary class="method">
		/// Saves a string parameter to the database.
		/// </summary>
		/// <param name="Name">The parameter name</param> 
		/// <param name="Value">The parameter value</param> 
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static void SaveParam(String Name, String Value)
		{
			Log.Add("saving DB Param: " + Name + " = " + Value);

			// Update only. If no row has this Name, nothing is written and no error is raised.
			Execute("update [Param] set [Value] = '" + SqlSafeStr(Value) + "' where Name = '" + SqlSafeStr(Name) + "'");
		}
	}
}
