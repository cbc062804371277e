// Stand-in for the SQLiteKit asset's SQLiteDB (an SQLite database handle), working through SQLite3 Multiple Ciphers (SQLitePCLRaw).
using System;
using System.Collections.Generic;
using System.Text;
using SQLitePCL;

public class SQLiteDB
{
	static SQLiteDB() { Batteries_V2.Init(); }

	internal sqlite3 Handle;
	internal readonly List<SQLiteQuery> Queries = new List<SQLiteQuery>();

	public void Open(string path)
	{
		int rc = raw.sqlite3_open(path, out Handle);
		if (rc != raw.SQLITE_OK) throw new Exception("SQLite open failed (" + rc + "): " + path);
	}

	public void Key(string key)
	{
		Check(raw.sqlite3_key(Handle, Encoding.UTF8.GetBytes(key)));
	}

	public void ReleaseAllQueries()
	{
		while (Queries.Count > 0) Queries[Queries.Count - 1].Release();
	}

	public void Close()
	{
		ReleaseAllQueries();
		if (Handle != null) { raw.sqlite3_close_v2(Handle); Handle = null; }
	}

	internal void Check(int rc)
	{
		if (rc != raw.SQLITE_OK) throw new Exception("SQLite error " + rc + ": " + raw.sqlite3_errmsg(Handle).utf8_to_string());
	}
}
