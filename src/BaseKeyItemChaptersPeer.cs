/*
 * Provides cached and uncached reads and transactional writes for the key_item_chapters table,
 * whose rows carry an item id and a chapter id. Lookups by primary key consult EntityCache, fetch
 * only the keys it lacks in one IN query, and cache the rows returned. RetrieveAll caches the list
 * of all ids and then goes through the same batch path. Every method opens and later closes its
 * own connection from DataBaseManager only when the caller passes none. Writes wrap their
 * statements in a transaction and roll back before rethrowing on failure.
 */
using System;
using System.Collections.Generic;

public class BaseKeyItemChaptersPeer : EntityPeerBase<KeyItemChapters>
{
	public BaseKeyItemChaptersPeer() { }


	/// <summary>
	/// Rows that do not exist are never cached, so repeated lookups of a missing key each query the
	/// database.
	/// </summary>
	public static KeyItemChapters RetrieveByPK(UInt64 pk, SQLiteConnection con = null)
	{
		KeyItemChapters r = EntityCache.EntityForKey<KeyItemChapters>(pk);
		if (r == null)
		{
			r = RetrieveByPKWithoutCache(pk, con);
			if (r != null)
				EntityCache.SetEntityForKey<KeyItemChapters>(r, pk);
		}
		return r;
	}
	public static KeyItemChapters RetrieveByPKWithoutCache(UInt64 pk, SQLiteConnection con = null)
	{
		// Marks whether this method owns the connection; a connection passed in by the caller is
		// never closed here.
		bool isReleaseConnection = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isReleaseConnection = true;
		}
		KeyItemChapters r = null;
		var qr = new SQLiteQuery(con, "SELECT * FROM key_item_chapters WHERE id = ? LIMIT 1 ;");
		qr.Bind(pk);
		r = Fetch(qr);
		qr.Release();
		if (isReleaseConnection)
			con.Close();

		return r;
	}

	/// <summary>
	/// Returned entities are grouped, not sorted: cached ones first in pks order, then those loaded
	/// from the database. With pks [4, 8] and only 8 cached, the list is 8 then 4.
	/// </summary>
	public static List<KeyItemChapters> RetrieveByPKs(UInt64[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0)
			return new List<KeyItemChapters>();

		List<KeyItemChapters> ret = new List<KeyItemChapters>();
		List<UInt64> notInCacheKeys = new List<UInt64>();
		foreach (UInt64 i in pks)
		{
			KeyItemChapters r = EntityCache.EntityForKey<KeyItemChapters>(i);
			if (r != null)
				ret.Add(r);
			else
				notInCacheKeys.Add(i);
        }

		// An all-hit lookup passes an empty array, which returns an empty list before any
		// connection is opened.
		List<KeyItemChapters> list = RetrieveByPKsWithoutCache(notInCacheKeys.ToArray(), con);
		ret.AddRange(list);
		// Caching by each row's own Id means a key absent from the table is simply not cached.
		foreach (KeyItemChapters obj in list)
			EntityCache.SetEntityForKey<KeyItemChapters>(obj, obj.Id());
		
		return ret;
	}

	/// <summary>
	/// Converts a key to decimal text for the IN list in RetrieveByPKsWithoutCache.
	/// </summary>
	private static System.Converter<UInt64, string> DelUInt64 = delegate(UInt64 i)
	{
		return i.ToString();
	};

	public static List<KeyItemChapters> RetrieveByPKsWithoutCache(UInt64[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0)
			return new List<KeyItemChapters>();
		
		bool isReleaseConnection = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isReleaseConnection = true;
		}

		string[] strArray = Array.ConvertAll(pks, DelUInt64);
		// Numeric keys joined with commas need no quoting: {1, 20} gives WHERE id IN (1,20). Rows
		// missing from the table are just absent from the result.
		var qr = new SQLiteQuery(con, "SELECT * FROM key_item_chapters WHERE id IN (" + string.Join(",", strArray) + ") ;");
		List<KeyItemChapters> r = FetchAll(qr);
		qr.Release();
		qr = null;
		if (isReleaseConnection)
			con.Close();
		
		return r;
	}

	public static List<KeyItemChapters> RetrieveAll(SQLiteConnection con = null)
	{
		// A cached id list skips the SELECT id query; each entity then comes from the per-key
		// cache or a batch fetch.
		UInt64[] keys = EntityCache.PrimaryKeyArrayForKey<KeyItemChapters>(RETRIEVE_ALL_CACHE_KEY);
		if (keys == null)
		{
			bool isReleaseConnection = false;
			if (con == null)
			{
				con = DataBaseManager.Instance.GetConnection();
				isReleaseConnection = true;
			}
			List<UInt64> allKeys = new List<UInt64>();
			var qr = new SQLiteQuery(con, "SELECT id FROM key_item_chapters ;");
			while (qr.Step())
				allKeys.Add((UInt64)qr.GetLongInteger("id"));
			qr.Release();
			qr = null;
			keys = allKeys.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<KeyItemChapters>(keys, RETRIEVE_ALL_CACHE_KEY);
			if(isReleaseConnection)
			{
				con.Close();
				// With con cleared, RetrieveByPKs obtains and releases a fresh connection rather
				// than reuse the closed one.
				con = null;
			}
        }
		List<KeyItemChapters> ret = RetrieveByPKs(keys, con);
		// Ordering by Id undoes the cache-hits-first grouping from RetrieveByPKs.
		ret.Sort(delegate(KeyItemChapters a, KeyItemChapters b)
		{
			return a.Id().CompareTo(b.Id());
		});
		return ret;
	}

	public static List<KeyItemChapters> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool isReleaseConnection = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isReleaseConnection = true;
		}
		// Reads every row directly in id order without touching EntityCache.
		var qr = new SQLiteQuery(con, "SELECT * FROM key_item_chapters ORDER BY id ;");
		List<KeyItemChapters> r = FetchAll(qr);
		qr.Release();
		qr = null;
		if (isReleaseConnection)
			con.Close();
		
		return r;
	}

	public static void DoInsert(BaseKeyItemChapters obj, SQLiteConnection con = null)
	{
		bool isReleaseConnection = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isReleaseConnection = true;
		}

		con.BeginTransaction();
		try
		{
			string querySQL = "INSERT INTO key_item_chapters (id, item_id, chapter_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery(con, querySQL);
			qr.Bind(obj.Id());
			qr.Bind(obj.ItemId());
			qr.Bind(obj.ChapterId());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch(Exception e)
		{
			con.RollBack();
			if (isReleaseConnection)
				con.Close(true);
			throw e;
		}

		if (isReleaseConnection)
			con.Close();
	}

	public static void DoUpdate(BaseKeyItemChapters obj, SQLiteConnection con = null)
	{
		bool isReleaseConnection = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isReleaseConnection = true;
		}
		
		con.BeginTransaction();
		try
		{
			// Bind fills placeholders in call order, so Id goes last to match the WHERE
			// placeholder.
			string querySQL = "UPDATE key_item_chapters SET item_id = ?, chapter_id = ?, created_at = ?, updated_at = ? WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, querySQL);
			qr.Bind(obj.ItemId());
			qr.Bind(obj.ChapterId());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch(Exception e)
		{
			con.RollBack();
			if (isReleaseConnection)
				con.Close(true);
			throw e;
		}
		
		if (isReleaseConnection)
			con.Close();
	}

	public static void DoUpsert(BaseKeyItemChapters obj, SQLiteConnection con = null)
	{
		bool isReleaseConnection = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isReleaseConnection = true;
		}
		
		con.BeginTransaction();
		try
		{
			// An existing row with the same id is replaced rather than causing a key conflict.
			string querySQL = "INSERT OR REPLACE INTO key_item_chapters (id, item_id, chapter_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery(con, querySQL);
			qr.Bind(obj.Id());
			qr.Bind(obj.ItemId());
			qr.Bind(obj.ChapterId());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch(Exception e)
		{
			con.RollBack();
			if (isReleaseConnection)
				con.Close(true);
			throw e;
		}
		
		if (isReleaseConnection)
			con.Close();
	}

	/// <summary>
	/// The whole array is written inside one transaction, so one failing object undoes the rest.
	/// progless, if set, runs once after each object and can drive a progress display.
	/// </summary>
	public static void DoUpsert(BaseKeyItemChapters[] objs, SQLiteConnection con = null, Action progless = null)
	{
		if(objs == null || objs.Length <= 0)
			return;

		bool isReleaseConnection = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isReleaseConnection = true;
		}
		
		con.BeginTransaction();
		try
		{
			string deleteSQL = "DELETE FROM key_item_chapters WHERE id = ?";
			SQLiteQuery deleteqr = new SQLiteQuery(con, deleteSQL);

			string querySQL = "INSERT INTO key_item_chapters (id, item_id, chapter_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery(con, querySQL);
			for(int i = 0; i < objs.Length; i ++)
			{
				BaseKeyItemChapters obj = objs[i];
				// Removing any row with this id first lets the plain INSERT below succeed whether
				// or not the row existed.
				deleteqr.Bind(obj.Id());
				deleteqr.Step();
				// Reset and ClearBindings let the statement be reused for the next object, with
				// binding starting again at the first placeholder.
				deleteqr.Reset();
				deleteqr.ClearBindings();
			
				qr.Bind(obj.Id());
				qr.Bind(obj.ItemId());
				qr.Bind(obj.ChapterId());
				qr.Bind(obj.CreatedAt());
				qr.Bind(obj.UpdatedAt());
				qr.Step();
				qr.Reset();
				qr.ClearBindings();

				if(progless != null)
					progless();
			}

			deleteqr.Release();
			qr.Release();
			con.Commit();
		}
		catch(Exception e)
		{
			con.RollBack();
			if (isReleaseConnection)
				con.Close(true);
			throw e;
		}
		
		if (isReleaseConnection)
			con.Close();
	}

	public static void DoDelete(BaseKeyItemChapters obj, SQLiteConnection con = null)
	{
		bool isReleaseConnection = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isReleaseConnection = true;
		}
		
		con.BeginTransaction();
		try
		{
			string querySQL = "DELETE FROM key_item_chapters WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, querySQL);
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch(Exception e)
		{
			con.RollBack();
			if (isReleaseConnection)
				con.Close(true);
			throw e;
		}
		
		if (isReleaseConnection)
			con.Close();
	}

	public static void DoDeleteAll(SQLiteConnection con = null)
	{
		bool isReleaseConnection = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isReleaseConnection = true;
		}
		
		con.BeginTransaction();
		try
		{
			// Without a WHERE clause this empties the key_item_chapters table.
			string querySQL = "DELETE FROM key_item_chapters";
			var qr = new SQLiteQuery(con, querySQL);
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch(Exception e)
		{
			con.RollBack();
			if (isReleaseConnection)
				con.Close(true);
			throw e;
		}
		
		if (isReleaseConnection)
			con.Close();
	}
}
