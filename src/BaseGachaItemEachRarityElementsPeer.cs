/*
 * Loads and stores GachaItemEachRarityElements entities in the gacha_item_each_rarity_elements
 * table using static methods only. Key-based reads check EntityCache before running SQL and cache
 * what they load, while the WithoutCache forms go straight to the table. Each write binds the
 * object's getters by position, runs inside a transaction, and on error rolls back and rethrows. A
 * null connection argument makes a method open its own connection through DataBaseManager and
 * close it at the end; a connection passed by the caller is left open.
 */
using System;
using System.Collections.Generic;

public class BaseGachaItemEachRarityElementsPeer : EntityPeerBase<GachaItemEachRarityElements> 
{
	#region Retrieve

	/// <summary>
	/// Tries EntityCache first and, on a miss, queries the table and caches any object found. A
	/// null result is not cached, so an absent id reaches the database on every call.
	/// </summary>
	public static GachaItemEachRarityElements RetrieveByPK(UInt64 pk, SQLiteConnection con = null)
	{
		GachaItemEachRarityElements obj = EntityCache.EntityForKey<GachaItemEachRarityElements>(pk);
		if (obj == null)
		{
			obj = RetrieveByPKWithoutCache(pk, con);
			if (obj != null)
			{
				EntityCache.SetEntityForKey<GachaItemEachRarityElements>(obj, pk);
			}
		}
		return obj;
	}
	
	public static GachaItemEachRarityElements RetrieveByPKWithoutCache(UInt64 pk, SQLiteConnection con = null)
	{
		// Marks that the connection belongs to this call and has to be closed before returning.
		bool isNotCommited = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isNotCommited = true;
		}
		// --------------------------------------
		GachaItemEachRarityElements obj = null;
		// The key is bound to the single placeholder; Fetch turns at most one row into an object.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM gacha_item_each_rarity_elements WHERE id = ? LIMIT 1 ;");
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
	/// Cached objects are collected in input order and the rest are loaded with one query, then
	/// appended in the order the rows come back. With pks [4, 1, 8] and only 1 cached, the result
	/// is 1 followed by whichever of 4 and 8 exist. Ids without a row are left out of the result.
	/// </summary>
	public static List<GachaItemEachRarityElements> RetrieveByPKs(UInt64[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0)
		{
			return new List<GachaItemEachRarityElements>();
		}
		List<GachaItemEachRarityElements> results = new List<GachaItemEachRarityElements>();
		List<UInt64> restPKs = new List<UInt64>();
		foreach (UInt64 pk in pks)
		{
			GachaItemEachRarityElements obj = EntityCache.EntityForKey<GachaItemEachRarityElements>(pk);
			if (obj != null)
			{
				results.Add(obj);
			}
			else
			{
				restPKs.Add(pk);
			}
		}
		List<GachaItemEachRarityElements> objs = RetrieveByPKsWithoutCache(restPKs.ToArray(), con);
		results.AddRange(objs);
		foreach(GachaItemEachRarityElements obj in objs)
		{
			// Newly loaded objects go into the cache under their Id, so a repeat call for them
			// needs no query.
			EntityCache.SetEntityForKey<GachaItemEachRarityElements>(obj, obj.Id());
		}
		return results;
	}

	public static List<GachaItemEachRarityElements> RetrieveByPKsWithoutCache(UInt64[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0)
		{
			return new List<GachaItemEachRarityElements>();
		}
		bool isNotCommited = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isNotCommited = true;
		}
		// --------------------------------------
		string[] bingings = Array.ConvertAll<UInt64, string>(pks, i => i.ToString());
		// The ids are joined into the statement text instead of bound, for example [2, 6] becomes
		// IN (2,6); as UInt64 values they contain only digits. The rows carry no guaranteed order.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM gacha_item_each_rarity_elements WHERE id IN (" + string.Join(",", bingings) + ") ;");
		List<GachaItemEachRarityElements> objs = FetchAll(qr);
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
	/// The id list is read from the table once and afterwards served from EntityCache under
	/// RETRIEVE_ALL_CACHE_KEY. The objects themselves come through RetrieveByPKs, whose output
	/// order is mixed, so the list is sorted by id before it is returned.
	/// </summary>
	public static List<GachaItemEachRarityElements> RetrieveAll(SQLiteConnection con = null)
	{
		UInt64[] pks = EntityCache.PrimaryKeyArrayForKey<GachaItemEachRarityElements>(RETRIEVE_ALL_CACHE_KEY);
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
			SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM gacha_item_each_rarity_elements ;");
			while(qr.Step()){
				pks2.Add((UInt64)qr.GetLongInteger("id"));
			}
			qr.Release();
			qr = null;
			pks = pks2.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<GachaItemEachRarityElements>(pks, RETRIEVE_ALL_CACHE_KEY);
			// --------------------------------------
			if (isCommitted)
			{
				con.Close();
				// Cleared after closing so that RetrieveByPKs opens a fresh connection instead of
				// using the closed one.
				con = null;
			}
		}
		List<GachaItemEachRarityElements> objs = RetrieveByPKs(pks, con);
		objs.Sort((GachaItemEachRarityElements a, GachaItemEachRarityElements b) => {
 			return a.Id().CompareTo(b.Id());
  		});
		return objs;
	}
	
	/// <summary>
	/// Reads all columns of all rows, already sorted by id in SQL, without using or updating
	/// EntityCache.
	/// </summary>
	public static List<GachaItemEachRarityElements> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool isCommitted = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isCommitted = true;
		}
		// --------------------------------------
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM gacha_item_each_rarity_elements ORDER BY id ;");
		List<GachaItemEachRarityElements> objs = FetchAll(qr);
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
	public static void DoInsert(BaseGachaItemEachRarityElements obj, SQLiteConnection con = null)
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
			string sql = "INSERT INTO gacha_item_each_rarity_elements (id, rarity, element, item_id, count, rate, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
			// The Bind calls follow the column list one for one; the eight values fill the eight
			// placeholders in that order.
			SQLiteQuery qr = new SQLiteQuery(con, sql);	
			qr.Bind(obj.Id());
			qr.Bind(obj.Rarity());
			qr.Bind(obj.Element());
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
			// On error the transaction is rolled back, a connection opened here is closed, and the
			// exception is thrown again.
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
	public static void DoUpdate(BaseGachaItemEachRarityElements obj, SQLiteConnection con = null)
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
			string sql = "UPDATE gacha_item_each_rarity_elements SET rarity = ?, element = ?, item_id = ?, count = ?, rate = ?, created_at = ?, updated_at = ? WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, sql);	
			qr.Bind(obj.Rarity());
			qr.Bind(obj.Element());
			qr.Bind(obj.ItemId());
			qr.Bind(obj.Count());
			qr.Bind(obj.Rate());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			// Id is bound last to fill the WHERE placeholder that follows the seven SET values.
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
	public static void DoUpsert(BaseGachaItemEachRarityElements obj, SQLiteConnection con = null)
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
			string sql = "INSERT OR REPLACE INTO gacha_item_each_rarity_elements (id, rarity, element, item_id, count, rate, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
			// INSERT OR REPLACE swaps in the new values when the insert meets a conflicting row,
			// instead of failing.
			SQLiteQuery qr = new SQLiteQuery(con, sql);	
			qr.Bind(obj.Id());
			qr.Bind(obj.Rarity());
			qr.Bind(obj.Element());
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
	/// Stores the whole array in one transaction, so one failure undoes every row written in the
	/// batch. A null or empty array returns at once without opening a connection. Each object's row
	/// is first deleted by id and then inserted fresh, and progless runs after each object, once
	/// per element.
	/// </summary>
	public static void DoUpsert(BaseGachaItemEachRarityElements[] objs, SQLiteConnection con = null, Action progless = null)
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
			string sql = "DELETE FROM gacha_item_each_rarity_elements WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			string sql2 = "INSERT INTO gacha_item_each_rarity_elements (id, rarity, element, item_id, count, rate, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
			SQLiteQuery qr2 = new SQLiteQuery(con, sql2);
			foreach(BaseGachaItemEachRarityElements obj in objs)
			{
				qr.Bind(obj.Id());
				qr.Step();
				// Resetting and clearing the bindings lets the next object reuse the prepared
				// statement.
				qr.Reset();
				qr.ClearBindings();
				qr2.Bind(obj.Id());
				qr2.Bind(obj.Rarity());
				qr2.Bind(obj.Element());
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
	public static void DoDelete(BaseGachaItemEachRarityElements obj, SQLiteConnection con = null)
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
			string sql = "DELETE FROM gacha_item_each_rarity_elements WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			// Only the Id is taken from obj; the other fields play no part in the delete.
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
			string sql = "DELETE FROM gacha_item_each_rarity_elements";
			// Without a WHERE clause every row of the table is deleted.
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
