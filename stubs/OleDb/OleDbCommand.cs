// Stands in for the Jet OLE DB provider (Windows only; Mono throws) by handing on to SQLite:
// a command; ExecuteReader reads every row into memory, so no statement stays open on the shared connection.
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbCommand
	{
		internal readonly SqliteCommand Inner;
		readonly OleDbConnection connection;

		public OleDbCommand(string cmdText, OleDbConnection connection) : this(new SqliteCommand(cmdText, connection.Inner), connection)
		{
		}

		internal OleDbCommand(SqliteCommand inner, OleDbConnection connection)
		{
			Inner = inner;
			this.connection = connection;
		}

		public OleDbDataReader ExecuteReader()
		{
			DataTable table = new DataTable();
			lock (connection.Sync)
			{
				new SqliteDataAdapter(Inner).Fill(table);
			}
			return new OleDbDataReader(table);
		}

		public int ExecuteNonQuery()
		{
			lock (connection.Sync)
			{
				return Inner.ExecuteNonQuery();
			}
		}
	}
}
