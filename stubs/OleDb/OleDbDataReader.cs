// Stands in for the Jet OLE DB provider (Windows only; Mono throws) by handing on to SQLite:
// a forward-only reader over the rows a command has already read into memory.

namespace System.Data.OleDb
{
	public sealed class OleDbDataReader
	{
		readonly DataTable table;
		int position = -1;
		bool closed;

		internal OleDbDataReader(DataTable table)
		{
			this.table = table;
		}

		public bool HasRows
		{
			get
			{
				return table.Rows.Count > 0;
			}
		}

		public bool Read()
		{
			if (closed)
			{
				throw new InvalidOperationException("Invalid attempt to call Read when reader is closed.");
			}
			if (position < table.Rows.Count)
			{
				position++;
			}
			return position < table.Rows.Count;
		}

		public bool IsDBNull(int ordinal)
		{
			return Current().IsNull(ordinal);
		}

		public string GetString(int ordinal)
		{
			return (string)Current()[ordinal];
		}

		public void Close()
		{
			closed = true;
		}

		DataRow Current()
		{
			if (closed || position < 0 || position >= table.Rows.Count)
			{
				throw new InvalidOperationException("No data exists for the row/column.");
			}
			return table.Rows[position];
		}
	}
}
