// Host-side helper of the SQLiteKit stand-in (used by the start program and tests only): makes a keyed database file from SQL text.
using System.IO;

namespace SQLiteKit.StandIn
{
	public static class SQLiteKitHost
	{
		/// <summary>Writes a new database at path (replacing any file there), keyed with key when it is not empty, holding what sql makes.</summary>
		public static void CreateDatabase(string path, string sql, string key)
		{
			if (File.Exists(path)) File.Delete(path);
			var db = new SQLiteDB();
			db.Open(path);
			try {
				if (!string.IsNullOrEmpty(key)) db.Key(key);
				db.Check(SQLitePCL.raw.sqlite3_exec(db.Handle, sql));
			}
			finally { db.Close(); }
		}
	}
}
