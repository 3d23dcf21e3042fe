// Stands in for the Jet OLE DB provider (Windows only; Mono throws) by handing on to SQLite:
// the data adapter that fills a DataTable and saves its changes, under the connection's lock.
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbDataAdapter
	{
		internal readonly SqliteDataAdapter Inner;
		internal readonly OleDbConnection Connection;
		OleDbCommand insertCommand, updateCommand, deleteCommand;

		public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
		{
			Connection = selectConnection;
			Inner = new SqliteDataAdapter(new SqliteCommand(selectCommandText, selectConnection.Inner));
		}

		public OleDbCommand InsertCommand
		{
			get
			{
				return insertCommand;
			}
			set
			{
				insertCommand = value;
				Inner.InsertCommand = value == null ? null : value.Inner;
			}
		}

		public OleDbCommand UpdateCommand
		{
			get
			{
				return updateCommand;
			}
			set
			{
				updateCommand = value;
				Inner.UpdateCommand = value == null ? null : value.Inner;
			}
		}

		public OleDbCommand DeleteCommand
		{
			get
			{
				return deleteCommand;
			}
			set
			{
				deleteCommand = value;
				Inner.DeleteCommand = value == null ? null : value.Inner;
			}
		}

		public int Fill(DataTable dataTable)
		{
			lock (Connection.Sync)
			{
				return Inner.Fill(dataTable);
			}
		}

		public int Update(DataTable dataTable)
		{
			lock (Connection.Sync)
			{
				return Inner.Update(dataTable);
			}
		}
	}
}
