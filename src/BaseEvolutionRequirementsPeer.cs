/*
 * Loads and stores EvolutionRequirements entities in the evolution_requirements SQLite table,
 * keeping loaded instances in EntityCache by id. The cached Retrieve methods serve hits from the
 * cache and query only for misses, while the WithoutCache methods always query and never store.
 * Insert, update, upsert and delete each run inside a transaction on either the caller's
 * connection or one opened here from DataBaseManager. An exception rolls the transaction back,
 * closes only a self-opened connection, and rethrows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseEvolutionRequirementsPeer : EntityPeerBase<EvolutionRequirements>
{
	// Retrieve

	public static EvolutionRequirements RetrieveByPK(ulong pk, SQLiteConnection con = null)
	{
		// On a cache hit the database is not consulted and con is ignored.
		EvolutionRequirements instance = EntityCache.EntityForKey<EvolutionRequirements>(pk);
	
		if (instance == null)
		{
			// If no row exists the result stays null and is not cached, so the next lookup of that
			// key queries again.
			instance = RetrieveByPKWithoutCache(pk, con);

			if (instance != null)
			{
				EntityCache.SetEntityForKey<EvolutionRequirements>(instance, pk);
			}	
		}
		
		return instance;
	}

	public static EvolutionRequirements RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
	{
		// Remembers whether this method opened the connection, because only then does it close it.
		bool shouldClose = false;		
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
	
		EvolutionRequirements retVal = null;
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM evolution_requirements WHERE id = ? LIMIT 1 ;");
		// pk fills the one placeholder; LIMIT 1 caps the result at a single row for Fetch.
		qr.Bind(pk);
		retVal = Fetch(qr);
		qr.Release();
		
		if (shouldClose)
			con.Close();
		
		return retVal;
	}

	public static List<EvolutionRequirements> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0)
			return new List<EvolutionRequirements>();

		List<EvolutionRequirements> retVal = new List<EvolutionRequirements>();

		// Splits the keys into cache hits, added to retVal immediately in pks order, and misses
		// collected for one batched query. For pks {7, 5}, with 5 cached, retVal is [5] and then 7
		// if its row exists.
		List<ulong> newPks = new List<ulong>();
		foreach (ulong pk in pks)
		{
			EvolutionRequirements instance = EntityCache.EntityForKey<EvolutionRequirements>(pk);

			if (instance != null)
				retVal.Add(instance);
			else
				newPks.Add(pk);
		}

		// An all-cached request passes an empty array, which returns an empty list before any
		// connection is opened.
		List<EvolutionRequirements> insertVals = RetrieveByPKsWithoutCache(newPks.ToArray(), con);
		retVal.AddRange(insertVals);

		// Each loaded instance is cached under its own Id, so the next RetrieveByPKs call finds it
		// without a query.
		foreach (EvolutionRequirements instance in insertVals)
			EntityCache.SetEntityForKey<EvolutionRequirements>(instance, instance.Id());

		return retVal;
	}

	public static List<EvolutionRequirements> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0)
			return new List<EvolutionRequirements>();

		bool shouldClose = false;		
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}

		// The ulong keys become comma-separated decimal text inside the IN clause; duplicate keys
		// yield one row each.
		string[] pkStrings = Array.ConvertAll<ulong, string>(pks, i => i.ToString());

		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM evolution_requirements WHERE id IN (" + string.Join(",", pkStrings) + ") ;");
		List<EvolutionRequirements> retVal = FetchAll(qr);
		qr.Release();
		qr = null;

		if (shouldClose)
			con.Close();

		return retVal;
	}

	public static List<EvolutionRequirements> RetrieveAll(SQLiteConnection con = null) {
		// A cached id array skips the id query entirely; the entities themselves still come
		// through RetrieveByPKs and its cache.
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<EvolutionRequirements>(RETRIEVE_ALL_CACHE_KEY);
		
		if (pks == null)
		{
			bool shouldClose = false;		
			if (con == null)
			{
				con = DataBaseManager.Instance.GetConnection();
				shouldClose = true;
			}
			
			List<ulong> primaryKeys = new List<ulong>();
			SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM evolution_requirements ;");
			while (qr.Step())
			{
				primaryKeys.Add((ulong)qr.GetLongInteger("id"));
			}
			
			qr.Release();
			qr = null;

			pks = primaryKeys.ToArray();
			// The full id list is cached under RETRIEVE_ALL_CACHE_KEY, so later calls reuse it
			// instead of rereading the table.
			EntityCache.SetPrimaryKeyArrayForKey<EvolutionRequirements>(pks, RETRIEVE_ALL_CACHE_KEY);
		
			if (shouldClose)
			{
				con.Close();
				// Nulling con after Close stops RetrieveByPKs from receiving a closed connection;
				// it opens its own instead.
				con = null;
			}
		}

		List<EvolutionRequirements> retVal = RetrieveByPKs(pks, con);
		// The result is sorted by Id because RetrieveByPKs puts cache hits before freshly queried
		// rows.
		retVal.Sort(delegate (EvolutionRequirements a, EvolutionRequirements b) {
			return a.Id().CompareTo(b.Id());
		});

		return retVal;
	}

	public static List<EvolutionRequirements> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool shouldClose = false;		
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		// Always reads the whole table in id order, and the result is never added to EntityCache.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM evolution_requirements ORDER BY id ;");
		List<EvolutionRequirements> retVal = FetchAll(qr);
		
		qr.Release();
		qr = null;

		if (shouldClose)
			con.Close();
			
		return retVal;
	}

	public static void DoInsert(BaseEvolutionRequirements obj, SQLiteConnection con = null)
	{
		bool shouldClose = false;
		
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}

		con.BeginTransaction();

		try
		{
			// The column list and the six binds below must stay in the same order.
			string sql = "INSERT INTO evolution_requirements (id, evolution_type_id, item_id, value, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";
			
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Bind(obj.EvolutionTypeId());
			qr.Bind(obj.ItemId());
			qr.Bind(obj.Value());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			// The connection is closed here only if this method opened it; the exception is then
			// rethrown to the caller.
			con.RollBack();

			if (shouldClose)
				con.Close(true);

			throw e;
		}
		
		if (shouldClose)
			con.Close();
	}

	public static void DoUpdate(BaseEvolutionRequirements obj, SQLiteConnection con = null)
	{
		bool shouldClose = false;
		
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}

		con.BeginTransaction();

		try
		{
			// The five SET values come first and the id is bound last, for the WHERE placeholder.
			string sql = "UPDATE evolution_requirements SET evolution_type_id = ?, item_id = ?, value = ?, created_at = ?, updated_at = ? WHERE id = ?";
			
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.EvolutionTypeId());
			qr.Bind(obj.ItemId());
			qr.Bind(obj.Value());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();

			if (shouldClose)
				con.Close(true);

			throw e;
		}
		
		if (shouldClose)
			con.Close();
	}

	public static void DoUpsert(BaseEvolutionRequirements obj, SQLiteConnection con = null)
	{
		bool shouldClose = false;
		
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}

		con.BeginTransaction();

		try
		{
			// INSERT OR REPLACE writes the row whether or not one with this id already exists.
			string sql = "INSERT OR REPLACE INTO evolution_requirements (id, evolution_type_id, item_id, value, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";

			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Bind(obj.EvolutionTypeId());
			qr.Bind(obj.ItemId());
			qr.Bind(obj.Value());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());

			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();

			if (shouldClose)
				con.Close(true);

			throw e;
		}
		
		if (shouldClose)
			con.Close();
	}

	public static void DoUpsert(BaseEvolutionRequirements[] objs, SQLiteConnection con = null, Action progless = null)
	{
		// Nothing to write, so it returns without opening a connection or a transaction.
		if (objs == null || objs.Length <= 0)
			return;

		bool shouldClose = false;
		
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}

		con.BeginTransaction();

		try
		{
			// One delete statement and one insert statement are prepared up front and reused for
			// every object inside a single transaction.
			string delSQL = "DELETE FROM evolution_requirements WHERE id = ?";
			SQLiteQuery delQR = new SQLiteQuery(con, delSQL);

			string upSQL = "INSERT INTO evolution_requirements (id, evolution_type_id, item_id, value, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";
			SQLiteQuery upQR = new SQLiteQuery(con, upSQL);

			for (int i = 0; i < objs.Length; ++i)
			{
				BaseEvolutionRequirements obj = objs[i];
				// Deleting by id before the plain INSERT turns each insert into a replacement when
				// the row already exists.
				delQR.Bind(obj.Id());
				delQR.Step();
				// Reset and ClearBindings prepare the statement for the next object, whose binds
				// start again at the first placeholder.
				delQR.Reset();
				delQR.ClearBindings();
				upQR.Bind(obj.Id());
				upQR.Bind(obj.EvolutionTypeId());
				upQR.Bind(obj.ItemId());
				upQR.Bind(obj.Value());
				upQR.Bind(obj.CreatedAt());
				upQR.Bind(obj.UpdatedAt());

				upQR.Step();
				upQR.Reset();
				upQR.ClearBindings();
				
				// progless is called after each object is written, so its call count equals the
				// number of objects processed so far.
				if (progless != null)
					progless();
			}
			
			delQR.Release();

			upQR.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();

			if (shouldClose)
				con.Close(true);

			throw e;
		}
		
		if (shouldClose)
			con.Close();
	}	

	public static void DoDelete(BaseEvolutionRequirements obj, SQLiteConnection con = null)
	{
		bool shouldClose = false;

		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}

		con.BeginTransaction();

		try
		{
			string sql = "DELETE FROM evolution_requirements WHERE id = ?";

			SQLiteQuery qr = new SQLiteQuery(con, sql);
			// Only the row whose id matches obj.Id() is removed; the object's other fields are not
			// used.
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();

			if (shouldClose)
				con.Close(true);

			throw e;
		}

		if (shouldClose)
			con.Close();
	}

	public static void DoDeleteAll(SQLiteConnection con = null)
	{
		bool shouldClose = false;

		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}

		con.BeginTransaction();

		try
		{
			// Empties the whole evolution_requirements table without changing EntityCache.
			string sql = "DELETE FROM evolution_requirements";

			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();

			if (shouldClose)
				con.Close(true);

			throw e;
		}

		if (shouldClose)
			con.Close();
	}
}
