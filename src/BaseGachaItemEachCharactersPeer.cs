/*
 * Reads and writes rows of the gacha_item_each_characters table as GachaItemEachCharacters
 * objects, all through static methods. Reads by key look in EntityCache first and fall back to
 * SQL, then put the fetched objects into the cache; the WithoutCache variants always query the
 * table. Writes bind the getters of a BaseGachaItemEachCharacters into one statement inside a
 * transaction and then commit, or roll back and rethrow. Each method takes an optional connection:
 * with none it opens one from DataBaseManager and closes it before returning, while a connection
 * passed in stays open.
 */
using System;
using System.Collections.Generic;

public class BaseGachaItemEachCharactersPeer : EntityPeerBase<GachaItemEachCharacters> 
{
	#region Retrieve

	/// <summary>
	/// Returns the cached object when there is one, otherwise queries by id and caches a non-null
	/// result. A missing row gives null and is not cached, so each later call for the same absent
	/// id queries the table again.
	/// </summary>
	public static GachaItemEachCharacters RetrieveByPK(UInt64 pk, SQLiteConnection con = null)
	{
		GachaItemEachCharacters obj = EntityCache.EntityForKey<GachaItemEachCharacters>(pk);
		if (obj == null)
		{
			obj = RetrieveByPKWithoutCache(pk, con);
			if (obj != null)
			{
				EntityCache.SetEntityForKey<GachaItemEachCharacters>(obj, pk);
			}
		}
		return obj;
	}
	
	public static GachaItemEachCharacters RetrieveByPKWithoutCache(UInt64 pk, SQLiteConnection con = null)
	{
		// True only when this method opened the connection itself and therefore has to close it.
		bool isNotCommited = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isNotCommited = true;
		}
		// --------------------------------------
		GachaItemEachCharacters obj = null;
		// The key is bound to the placeholder, and LIMIT 1 means Fetch builds the object from at
		// most one row.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM gacha_item_each_characters WHERE id = ? LIMIT 1 ;");
		qr.Bind(pk);
		obj = Fetch(qr);
		qr.Release();
		// --------------------------------------
		if (isNotCommited)
		{
			con.Close();
		}
		return obj;
	}

	/// <summary>
	/// Splits the keys into cache hits and misses and loads all misses in one query. Cached objects
	/// come first in input order, followed by the fetched ones in query order, so the result does
	/// not follow the order of pks, and keys with no row are absent. For example, with pks [5, 9,
	/// 2] where only 9 is cached, the list is 9 and then rows 5 and 2 as returned.
	/// </summary>
	public static List<GachaItemEachCharacters> RetrieveByPKs(UInt64[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0)
		{
			return new List<GachaItemEachCharacters>();
		}
		List<GachaItemEachCharacters> results = new List<GachaItemEachCharacters>();
		List<UInt64> restPKs = new List<UInt64>();
		foreach (UInt64 pk in pks)
		{
			GachaItemEachCharacters obj = EntityCache.EntityForKey<GachaItemEachCharacters>(pk);
			if (obj != null)
			{
				results.Add(obj);
			}
			else
			{
				restPKs.Add(pk);
			}
		}
		List<GachaItemEachCharacters> objs = RetrieveByPKsWithoutCache(restPKs.ToArray(), con);
		results.AddRange(objs);
		// Each newly loaded object is cached under its own Id, so the next call for these keys
		// skips the query.
		foreach(GachaItemEachCharacters obj in objs)
		{
			EntityCache.SetEntityForKey<GachaItemEachCharacters>(obj, obj.Id());
		}
		return results;
	}

	public static List<GachaItemEachCharacters> RetrieveByPKsWithoutCache(UInt64[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0)
		{
			return new List<GachaItemEachCharacters>();
		}
		bool isNotCommited = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isNotCommited = true;
		}
		// --------------------------------------
		string[] bingings = Array.ConvertAll<UInt64, string>(pks, i => i.ToString());
		// The keys are written into the SQL text rather than bound; UInt64 values render as digits
		// only, so [3, 7] becomes IN (3,7). There is no ORDER BY, so rows come back in whatever
		// order SQLite gives.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM gacha_item_each_characters WHERE id IN (" + string.Join(",", bingings) + ") ;");
		List<GachaItemEachCharacters> objs = FetchAll(qr);
		qr.Release();
		qr = null;
		// --------------------------------------
		if (isNotCommited)
		{
			con.Close();
		}
		return objs;
	}

	/// <summary>
	/// After the first call the full id list is cached under RETRIEVE_ALL_CACHE_KEY, so later calls
	/// skip the id query and load only uncached objects through RetrieveByPKs. The sort restores
	/// ascending id order, which RetrieveByPKs does not keep.
	/// </summary>
	public static List<GachaItemEachCharacters> RetrieveAll(SQLiteConnection con = null)
	{
		UInt64[] pks = EntityCache.PrimaryKeyArrayForKey<GachaItemEachCharacters>(RETRIEVE_ALL_CACHE_KEY);
		if (pks == null)
		{
			bool isCommitted = false;
			if (con == null)
			{
				con = DataBaseManager.Instance.GetConnection();
				isCommitted = true;
			}
			// --------------------------------------
			List<UInt64> pks2 = new List<UInt64>();
			SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM gacha_item_each_characters ;");
			while(qr.Step()){
				pks2.Add((UInt64)qr.GetLongInteger("id"));
			}
			qr.Release();
			qr = null;
			pks = pks2.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<GachaItemEachCharacters>(pks, RETRIEVE_ALL_CACHE_KEY);
			// --------------------------------------
			if (isCommitted)
			{
				con.Close();
				// Set to null after closing so that RetrieveByPKs below opens its own connection
				// instead of getting the closed one.
				con = null;
			}
		}
		List<GachaItemEachCharacters> objs = RetrieveByPKs(pks, con);
		objs.Sort((GachaItemEachCharacters a, GachaItemEachCharacters b) => {
 			return a.Id().CompareTo(b.Id());
  		});
		return objs;
	}
	
	/// <summary>
	/// Loads every full row in one query, ordered by id in SQL; EntityCache is neither read nor
	/// filled.
	/// </summary>
	public static List<GachaItemEachCharacters> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool isCommitted = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isCommitted = true;
		}
		// --------------------------------------
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM gacha_item_each_characters ORDER BY id ;");
		List<GachaItemEachCharacters> objs = FetchAll(qr);
		qr.Release();
		qr = null;
		// --------------------------------------
		if (isCommitted)
		{
			con.Close();
		}
		return objs;
	}

	#endregion

	#region DB Methods
	
	// =========================== INSERT ================================
	public static void DoInsert(BaseGachaItemEachCharacters obj, SQLiteConnection con = null)
	{
		bool isCommitted = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isCommitted = true;
		}
		con.BeginTransaction();
		try
	    {			
			// ----------------------------------------
			string sql = "INSERT INTO gacha_item_each_characters (id, character_id, item_id, count, rate, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)";
			// Values are bound by position in the order of the column list, so any new column has
			// to go into the SQL and the Bind calls at the same place.
			SQLiteQuery qr = new SQLiteQuery(con, sql);	
			qr.Bind(obj.Id());
			qr.Bind(obj.CharacterId());
			qr.Bind(obj.ItemId());
			qr.Bind(obj.Count());
			qr.Bind(obj.Rate());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit();
		}
        catch(Exception e)
        {
			// Rolls back, closes the connection only when this method opened it, and rethrows so
			// the caller sees the failure.
			con.RollBack();
			if (isCommitted)
			{
				con.Close(true);
			}
			throw e;
        }
		if (isCommitted)
		{
			con.Close();
		}
	}
	
	// =========================== UPDATE ================================
	public static void DoUpdate(BaseGachaItemEachCharacters obj, SQLiteConnection con = null)
	{
		bool isCommitted = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isCommitted = true;
		}
		con.BeginTransaction();
		try
	    {
			// ----------------------------------------
			string sql = "UPDATE gacha_item_each_characters SET character_id = ?, item_id = ?, count = ?, rate = ?, created_at = ?, updated_at = ? WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, sql);	
			qr.Bind(obj.CharacterId());
			qr.Bind(obj.ItemId());
			qr.Bind(obj.Count());
			qr.Bind(obj.Rate());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			// Id is bound last because it fills the WHERE placeholder that comes after the six SET
			// values.
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit();
		}
        catch(Exception e)
        {
			con.RollBack();
			if (isCommitted)
			{
				con.Close(true);
			}
			throw e;
        }
		if (isCommitted)
		{
			con.Close();
		}
	}
	
	// =========================== UPSERT ================================
	public static void DoUpsert(BaseGachaItemEachCharacters obj, SQLiteConnection con = null)
	{
		bool isCommitted = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isCommitted = true;
		}
		con.BeginTransaction();
		try
		{
			// ----------------------------------------
			string sql = "INSERT OR REPLACE INTO gacha_item_each_characters (id, character_id, item_id, count, rate, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)";
			// SQLite's INSERT OR REPLACE replaces a conflicting row instead of failing, so this
			// serves both new and stored objects.
			SQLiteQuery qr = new SQLiteQuery(con, sql);	
			qr.Bind(obj.Id());
			qr.Bind(obj.CharacterId());
			qr.Bind(obj.ItemId());
			qr.Bind(obj.Count());
			qr.Bind(obj.Rate());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch(Exception e)
		{
			con.RollBack();
			if (isCommitted)
			{
				con.Close(true);
			}
			throw e;
		}
		if (isCommitted)
		{
			con.Close();
		}
	}
	
	/// <summary>
	/// Writes all objects in one transaction, so a failure on any of them rolls back the whole
	/// batch. A null or empty array returns before any connection is opened. For each object the
	/// row with its id is deleted and then inserted again, and progless is called once per object,
	/// for example five times for five objects.
	/// </summary>
	public static void DoUpsert(BaseGachaItemEachCharacters[] objs, SQLiteConnection con = null, Action progless = null)
	{
		if (objs == null || objs.Length <= 0)
		{
			return;
		}
		bool isCommitted = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isCommitted = true;
		}
		con.BeginTransaction();
		try
		{
			// ----------------------------------------
			string sql = "DELETE FROM gacha_item_each_characters WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			string sql2 = "INSERT INTO gacha_item_each_characters (id, character_id, item_id, count, rate, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)";
			SQLiteQuery qr2 = new SQLiteQuery(con, sql2);
			foreach(BaseGachaItemEachCharacters obj in objs)
			{
				qr.Bind(obj.Id());
				qr.Step();
				// Reset and ClearBindings let the one prepared statement serve the next object
				// without preparing it again.
				qr.Reset();
				qr.ClearBindings();
				qr2.Bind(obj.Id());
				qr2.Bind(obj.CharacterId());
				qr2.Bind(obj.ItemId());
				qr2.Bind(obj.Count());
				qr2.Bind(obj.Rate());
				qr2.Bind(obj.CreatedAt());
				qr2.Bind(obj.UpdatedAt());
				qr2.Step();
				qr2.Reset();
				qr2.ClearBindings();
				// ----------------------------------------
				if (progless != null)
				{
					progless();
				}
			}
			qr.Release();
			qr2.Release();
			con.Commit();
		}
		catch(Exception e)
		{
			con.RollBack();
			if (isCommitted)
			{
				con.Close(true);
			}
			throw e;
		}
		if (isCommitted)
		{
			con.Close();
		}
	}

	// =========================== DELETE ================================
	public static void DoDelete(BaseGachaItemEachCharacters obj, SQLiteConnection con = null)
	{
		bool isCommitted = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isCommitted = true;
		}
		con.BeginTransaction();
		try
		{
			// ----------------------------------------
			string sql = "DELETE FROM gacha_item_each_characters WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			// Only the id is read from obj.
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch(Exception e)
		{
			con.RollBack();
			if (isCommitted)
			{
				con.Close(true);
			}
			throw e;
		}
		if (isCommitted)
		{
			con.Close();
		}
	}

	public static void DoDeleteAll(SQLiteConnection con = null)
	{
		bool isCommitted = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isCommitted = true;
		}
		con.BeginTransaction();
		try
		{
			// ----------------------------------------
			string sql = "DELETE FROM gacha_item_each_characters";
			// With no WHERE clause this removes every row of the table.
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch(Exception e)
		{
			con.RollBack();
			if (isCommitted)
			{
				con.Close(true);
			}
			throw e;
		}
		if (isCommitted)
		{
			con.Close();
		}
	}
	#endregion
}
