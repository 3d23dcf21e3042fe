// Stands in for the Jet OLE DB provider (Windows only; Mono throws) by handing on to SQLite:
// the connection, opening the file named by Data Source with foreign keys on; one lock serializes its use.
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbConnection
	{
		internal readonly SqliteConnection Inner = new SqliteConnection();
		internal readonly object Sync = new object();
		readonly string connectionString;

		public OleDbConnection(string connectionString)
		{
			this.connectionString = connectionString;
		}

		public ConnectionState State
		{
			get
			{
				lock (Sync)
				{
					return Inner.State;
				}
			}
		}

		public void Open()
		{
			DbConnectionStringBuilder keys = new DbConnectionStringBuilder();
			keys.ConnectionString = connectionString;
			string path = Convert.ToString(keys["Data Source"]);
			if (!File.Exists(path))
			{
				throw new FileNotFoundException("Could not find file '" + path + "'.", path);
			}
			SqliteConnectionStringBuilder sqlite = new SqliteConnectionStringBuilder();
			sqlite.DataSource = path;
			sqlite.FailIfMissing = true;
			lock (Sync)
			{
				Inner.ConnectionString = sqlite.ToString();
				Inner.Open();
				using (SqliteCommand pragma = new SqliteCommand("PRAGMA foreign_keys = ON", Inner))
				{
					pragma.ExecuteNonQuery();
				}
			}
		}
	}
}
