// Stand-in for the SQLiteKit asset's SQLiteQuery (a prepared statement with positional binds and reads by column name), over SQLitePCLRaw.
using System;
using System.Collections.Generic;
using SQLitePCL;

public class SQLiteQuery
{
	readonly SQLiteDB db;
	sqlite3_stmt stmt;
	int next = 1;
	Dictionary<string, int> columns;

	public SQLiteQuery(SQLiteDB db, string sql)
	{
		this.db = db;
		db.Check(raw.sqlite3_prepare_v2(db.Handle, sql, out stmt));
		db.Queries.Add(this);
	}

	public void Bind(long v) { db.Check(raw.sqlite3_bind_int64(stmt, next++, v)); }
	public void Bind(ulong v) { Bind((long)v); }
	public void Bind(int v) { Bind((long)v); }
	public void Bind(bool v) { Bind(v ? 1L : 0L); }
	public void Bind(long? v) { if (v.HasValue) Bind(v.Value); else BindNull(); }
	public void Bind(ulong? v) { if (v.HasValue) Bind(v.Value); else BindNull(); }
	public void Bind(string v)
	{
		if (v == null) BindNull();
		else db.Check(raw.sqlite3_bind_text(stmt, next++, v));
	}
	void BindNull() { db.Check(raw.sqlite3_bind_null(stmt, next++)); }

	/// <summary>True while a row is ready to read; false when the statement is done.</summary>
	public bool Step()
	{
		int rc = raw.sqlite3_step(stmt);
		if (rc == raw.SQLITE_ROW) return true;
		if (rc == raw.SQLITE_DONE) return false;
		throw new Exception("SQLite step failed (" + rc + "): " + raw.sqlite3_errmsg(db.Handle).utf8_to_string());
	}

	public void Reset() { raw.sqlite3_reset(stmt); next = 1; }
	public void ClearBindings() { raw.sqlite3_clear_bindings(stmt); next = 1; }

	public void Release()
	{
		if (stmt == null) return;
		raw.sqlite3_finalize(stmt);
		stmt = null;
		db.Queries.Remove(this);
	}

	int Column(string name)
	{
		if (columns == null) {
			columns = new Dictionary<string, int>();
			for (int i = raw.sqlite3_column_count(stmt) - 1; i >= 0; i--)
				columns[raw.sqlite3_column_name(stmt, i).utf8_to_string()] = i;
		}
		int c;
		if (!columns.TryGetValue(name, out c)) throw new ArgumentException("No column '" + name + "' in the result");
		return c;
	}

	public long GetLongInteger(string col) { return raw.sqlite3_column_int64(stmt, Column(col)); }
	public int GetInteger(string col) { return raw.sqlite3_column_int(stmt, Column(col)); }
	public long? GetNullableLongInteger(string col)
	{
		int c = Column(col);
		if (raw.sqlite3_column_type(stmt, c) == raw.SQLITE_NULL) return null;
		return raw.sqlite3_column_int64(stmt, c);
	}
	public string GetString(string col)
	{
		int c = Column(col);
		if (raw.sqlite3_column_type(stmt, c) == raw.SQLITE_NULL) return null;
		return raw.sqlite3_column_text(stmt, c).utf8_to_string();
	}
}
