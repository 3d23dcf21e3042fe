// Stands in for the Jet OLE DB provider (Windows only; Mono throws) by handing on to SQLite:
// the command builder that makes an adapter's insert, update and delete commands from its select.
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbCommandBuilder
	{
		readonly SqliteCommandBuilder inner;
		readonly OleDbConnection connection;

		public OleDbCommandBuilder(OleDbDataAdapter adapter)
		{
			connection = adapter.Connection;
			inner = new SqliteCommandBuilder(adapter.Inner);
		}

		public string QuotePrefix
		{
			get
			{
				return inner.QuotePrefix;
			}
			set
			{
				inner.QuotePrefix = value;
			}
		}

		public string QuoteSuffix
		{
			get
			{
				return inner.QuoteSuffix;
			}
			set
			{
				inner.QuoteSuffix = value;
			}
		}

		public OleDbCommand GetInsertCommand()
		{
			lock (connection.Sync)
			{
				return new OleDbCommand(inner.GetInsertCommand(), connection);
			}
		}

		public OleDbCommand GetUpdateCommand()
		{
			lock (connection.Sync)
			{
				return new OleDbCommand(inner.GetUpdateCommand(), connection);
			}
		}

		public OleDbCommand GetDeleteCommand()
		{
			lock (connection.Sync)
			{
				return new OleDbCommand(inner.GetDeleteCommand(), connection);
			}
		}
	}
}
