/*
 * Reads and writes rows of the items table through SQLite, with EntityCache in front of the
 * primary-key lookups. Single and batch lookups check the cache first and query only the misses.
 * They store what the database returns. RetrieveAll also caches the full id list, then reuses the
 * batch lookup. Each method takes an optional connection: if none is passed it opens one from
 * DataBaseManager and closes it before returning, and a caller's connection is left open. Each
 * write runs in its own transaction, committed on success or rolled back before the exception is
 * rethrown.
 */
using System;
using System.Collections.Generic;

public class BaseItemsPeer : EntityPeerBase<Items>
{
	public BaseItemsPeer() { }


	/// <summary>
	/// A null result is not stored, so a key with no row goes to the database on every call.
	/// </summary>
	public static Items RetrieveByPK(UInt64 pk, SQLiteConnection con = null)
	{
		Items r = EntityCache.EntityForKey<Items>(pk);
		if (r == null)
		{
			r = RetrieveByPKWithoutCache(pk, con);
			if (r != null)
				EntityCache.SetEntityForKey<Items>(r, pk);
		}
		return r;
	}
	public static Items RetrieveByPKWithoutCache(UInt64 pk, SQLiteConnection con = null)
	{
		// Only a connection opened here is closed here; one supplied by the caller stays open for
		// later use.
		bool isReleaseConnection = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isReleaseConnection = true;
		}
		Items r = null;
		var qr = new SQLiteQuery(con, "SELECT * FROM items WHERE id = ? LIMIT 1 ;");
		qr.Bind(pk);
		r = Fetch(qr);
		qr.Release();
		if (isReleaseConnection)
			con.Close();

		return r;
	}

	/// <summary>
	/// The result is not in key order: cache hits come first, in the order of pks, then the rows
	/// fetched for the misses. For pks [5, 2, 9] with only 2 cached, ret holds 2 followed by
	/// whatever the query returns for 5 and 9.
	/// </summary>
	public static List<Items> RetrieveByPKs(UInt64[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0)
			return new List<Items>();

		List<Items> ret = new List<Items>();
		List<UInt64> notInCacheKeys = new List<UInt64>();
		foreach (UInt64 i in pks)
		{
			Items r = EntityCache.EntityForKey<Items>(i);
			if (r != null)
				ret.Add(r);
			else
				notInCacheKeys.Add(i);
        }

		// When every key was a cache hit, notInCacheKeys is empty and RetrieveByPKsWithoutCache
		// returns an empty list without opening a connection.
		List<Items> list = RetrieveByPKsWithoutCache(notInCacheKeys.ToArray(), con);
		ret.AddRange(list);
		// Each fetched row is cached under its own Id, so the next lookup of that key skips the
		// database.
		foreach (Items obj in list)
			EntityCache.SetEntityForKey<Items>(obj, obj.Id());
		
		return ret;
	}

	private static System.Converter<UInt64, string> DelUInt64 = delegate(UInt64 i)
	{
		return i.ToString();
	};

	public static List<Items> RetrieveByPKsWithoutCache(UInt64[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0)
			return new List<Items>();
		
		bool isReleaseConnection = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isReleaseConnection = true;
		}

		string[] strArray = Array.ConvertAll(pks, DelUInt64);
		// The keys are unsigned integers, so their joined text needs no quoting: pks {3, 7, 12}
		// gives WHERE id IN (3,7,12). A key with no row yields no entry, so the list can be
		// shorter than pks.
		var qr = new SQLiteQuery(con, "SELECT * FROM items WHERE id IN (" + string.Join(",", strArray) + ") ;");
		List<Items> r = FetchAll(qr);
		qr.Release();
		qr = null;
		if (isReleaseConnection)
			con.Close();
		
		return r;
	}

	public static List<Items> RetrieveAll(SQLiteConnection con = null)
	{
		// Once the id list is cached under RETRIEVE_ALL_CACHE_KEY, later calls skip the id query
		// and go straight to per-key cache lookups.
		UInt64[] keys = EntityCache.PrimaryKeyArrayForKey<Items>(RETRIEVE_ALL_CACHE_KEY);
		if (keys == null)
		{
			bool isReleaseConnection = false;
			if (con == null)
			{
				con = DataBaseManager.Instance.GetConnection();
				isReleaseConnection = true;
			}
			List<UInt64> allKeys = new List<UInt64>();
			var qr = new SQLiteQuery(con, "SELECT id FROM items ;");
			while (qr.Step())
				allKeys.Add((UInt64)qr.GetLongInteger("id"));
			qr.Release();
			qr = null;
			keys = allKeys.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<Items>(keys, RETRIEVE_ALL_CACHE_KEY);
			if(isReleaseConnection)
			{
				con.Close();
				// Clearing con makes RetrieveByPKs below open and close its own connection rather
				// than reuse the one just closed.
				con = null;
			}
        }
		List<Items> ret = RetrieveByPKs(keys, con);
		// Sorting by Id gives a fixed order, since RetrieveByPKs returns cache hits ahead of
		// freshly fetched rows.
		ret.Sort(delegate(Items a, Items b)
		{
			return a.Id().CompareTo(b.Id());
		});
		return ret;
	}

	public static List<Items> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool isReleaseConnection = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isReleaseConnection = true;
		}
		// Bypasses EntityCache entirely; SQLite orders the rows and nothing is cached.
		var qr = new SQLiteQuery(con, "SELECT * FROM items ORDER BY id ;");
		List<Items> r = FetchAll(qr);
		qr.Release();
		qr = null;
		if (isReleaseConnection)
			con.Close();
		
		return r;
	}

	public static void DoInsert(BaseItems obj, SQLiteConnection con = null)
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
			string querySQL = "INSERT INTO items (id, name, description, value, item_type, rarity, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery(con, querySQL);
			qr.Bind(obj.Id());
			qr.Bind(obj.Name());
			qr.Bind(obj.Description());
			qr.Bind(obj.Value());
			qr.Bind(obj.ItemType());
			qr.Bind(obj.Rarity());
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

	public static void DoUpdate(BaseItems obj, SQLiteConnection con = null)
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
			// Bind fills placeholders in call order, so Id is bound last to match the WHERE
			// placeholder after the seven SET values.
			string querySQL = "UPDATE items SET name = ?, description = ?, value = ?, item_type = ?, rarity = ?, created_at = ?, updated_at = ? WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, querySQL);
			qr.Bind(obj.Name());
			qr.Bind(obj.Description());
			qr.Bind(obj.Value());
			qr.Bind(obj.ItemType());
			qr.Bind(obj.Rarity());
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

	public static void DoUpsert(BaseItems obj, SQLiteConnection con = null)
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
			// INSERT OR REPLACE overwrites an existing row with the same id instead of failing on
			// the key conflict.
			string querySQL = "INSERT OR REPLACE INTO items (id, name, description, value, item_type, rarity, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery(con, querySQL);
			qr.Bind(obj.Id());
			qr.Bind(obj.Name());
			qr.Bind(obj.Description());
			qr.Bind(obj.Value());
			qr.Bind(obj.ItemType());
			qr.Bind(obj.Rarity());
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
	/// All objects are written in one transaction, so a failure on any of them rolls back the whole
	/// batch. progless, when given, is called once after each object, e.g. five times for five
	/// objects.
	/// </summary>
	public static void DoUpsert(BaseItems[] objs, SQLiteConnection con = null, Action progless = null)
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
			string deleteSQL = "DELETE FROM items WHERE id = ?";
			SQLiteQuery deleteqr = new SQLiteQuery(con, deleteSQL);

			string querySQL = "INSERT INTO items (id, name, description, value, item_type, rarity, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery(con, querySQL);
			for(int i = 0; i < objs.Length; i ++)
			{
				BaseItems obj = objs[i];
				// Deleting by id first means the plain INSERT that follows meets no existing row,
				// which gives upsert behaviour.
				deleteqr.Bind(obj.Id());
				deleteqr.Step();
				// Reset and ClearBindings ready the reused statement for the next object, whose
				// Bind calls start again at the first placeholder.
				deleteqr.Reset();
				deleteqr.ClearBindings();
			
				qr.Bind(obj.Id());
				qr.Bind(obj.Name());
				qr.Bind(obj.Description());
				qr.Bind(obj.Value());
				qr.Bind(obj.ItemType());
				qr.Bind(obj.Rarity());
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

	public static void DoDelete(BaseItems obj, SQLiteConnection con = null)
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
			string querySQL = "DELETE FROM items WHERE id = ?";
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
			string querySQL = "DELETE FROM items";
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
