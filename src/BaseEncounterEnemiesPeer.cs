/*
 * Reads and writes encounter_enemies rows for the record class, with lookups by id that go through
 * EntityCache. The cached retrieve methods check the cache first, load only the missing ids with
 * SQL, and store what they load back in the cache. The WithoutCache variants query the database
 * only. The write methods bind the record's getters to placeholders in column order and run each
 * statement inside a transaction. Every method that gets no connection takes one from
 * DataBaseManager and closes it itself.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public class BaseEncounterEnemiesPeer : EntityPeerBase<EncounterEnemies> {

	public static EncounterEnemies RetrieveByPK(ulong pk, SQLiteConnection con = null)
	{
		// Only a non-null result is cached, so an id with no row is queried again on every call.
		var obj = EntityCache.EntityForKey<EncounterEnemies>(pk);
		if (obj == null)
		{
			obj = BaseEncounterEnemiesPeer.RetrieveByPKWithoutCache(pk, con);
			if (obj != null)
			{
				EntityCache.SetEntityForKey<EncounterEnemies>(obj, pk);
			}
		}
		return obj;
	}

	public static EncounterEnemies RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
	{
		bool isTransientCon = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isTransientCon = true;
		}
		EncounterEnemies obj = null;
		const string query = "SELECT * FROM encounter_enemies WHERE id = ? LIMIT 1 ;";
		var qr = new SQLiteQuery(con, query);
		qr.Bind(pk);
		obj = BaseEncounterEnemiesPeer.Fetch(qr);
		qr.Release();
		if(isTransientCon)
		{
			con.Close();
		}
		return obj;
	}

	public static List<EncounterEnemies> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length == 0)
		{
			return new List<EncounterEnemies>();
		}
		var result = new List<EncounterEnemies>();
		var idsToFetch = new List<ulong>();
		// Cached records come first, in input order, followed by the records loaded from the
		// database. Ids with no row are left out, so the list can be shorter than pks.
		foreach(var pk in pks)
		{
			var cachedEntities = EntityCache.EntityForKey<EncounterEnemies>(pk);
			if (cachedEntities != null)
			{
				result.Add(cachedEntities);
				continue;
			}
			idsToFetch.Add(pk);
		}
		// When every id was cached, idsToFetch is empty, and the call returns an empty list
		// without opening a connection.
		var objListByCache = BaseEncounterEnemiesPeer.RetrieveByPKsWithoutCache(idsToFetch.ToArray(), con);
		result.AddRange(objListByCache);
		foreach(var obj in objListByCache)
		{
			EntityCache.SetEntityForKey<EncounterEnemies>(obj, obj.Id());
		}
		return result;
	}

	public static List<EncounterEnemies> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length == 0)
		{
			return new List<EncounterEnemies>();
		}
		bool isTransientCon = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isTransientCon = true;
		}
		var pkStrs = System.Array.ConvertAll<ulong, string>(pks, i => i.ToString());
		// For example, pks {3, 7} gives WHERE id IN (3,7). The query has no ORDER BY, so it does
		// not fix the list order.
		var query = "SELECT * FROM encounter_enemies WHERE id IN (" + string.Join(",", pkStrs) + ") ;";
		var qr = new SQLiteQuery(con, query);
		var objList = BaseEncounterEnemiesPeer.FetchAll(qr);
		qr.Release();
		qr = null;
		if(isTransientCon)
		{
			con.Close();
		}
		return objList;
	}

	public static List<EncounterEnemies> RetrieveAll(SQLiteConnection con = null)
	{
		// While this id array is in the cache, the table is not scanned again, and the records
		// come only from the ids it holds.
		var cachedEncounterEnemiesPK = EntityCache.PrimaryKeyArrayForKey<EncounterEnemies>(RETRIEVE_ALL_CACHE_KEY);
		if (cachedEncounterEnemiesPK == null)
		{
			bool isTransientCon = false;
			if (con == null)
			{
				con = DataBaseManager.Instance.GetConnection();
				isTransientCon = true;
			}
			var pkList = new List<ulong>();
			var query   = "SELECT id FROM encounter_enemies ;";
			var qr = new SQLiteQuery(con, query);
			while(qr.Step())
			{
				pkList.Add((ulong)qr.GetLongInteger("id"));
			}
			qr.Release();
			qr = null;
			cachedEncounterEnemiesPK = pkList.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<EncounterEnemies>(cachedEncounterEnemiesPK, RETRIEVE_ALL_CACHE_KEY);
			if (isTransientCon)
			{
				con.Close();
				// con is cleared after closing, so that RetrieveByPKs opens a fresh connection
				// instead of reusing the closed one.
				con = null;
			}
		}
		var objListResult = BaseEncounterEnemiesPeer.RetrieveByPKs(cachedEncounterEnemiesPK, con);
		// Sorting is needed because RetrieveByPKs puts cached records ahead of fetched ones. It
		// gives the same id order as RetrieveAllWithoutCache.
		objListResult.Sort((EncounterEnemies a, EncounterEnemies b) =>
		                   {
			return a.Id().CompareTo(b.Id());
		});
		return objListResult;
	}

	public static List<EncounterEnemies> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool isTransientCon = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isTransientCon = true;
		}
		// Reads every full row straight from the table and leaves EntityCache untouched.
		var query   = "SELECT * FROM encounter_enemies ORDER BY id ;";
		var qr = new SQLiteQuery(con, query);
		var objList = BaseEncounterEnemiesPeer.FetchAll(qr);
		qr.Release();
		qr = null;
		if (isTransientCon)
		{
			con.Close();
		}
		return objList;
	}

	public static void DoInsert(BaseEncounterEnemies obj, SQLiteConnection con = null)
	{
		bool isTransientCon = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isTransientCon = true;
		}
		con.BeginTransaction();
		try
		{
			var query = "INSERT INTO encounter_enemies (id, pattern, enemy_unit_id, position, coordinate_value, enemy_type, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
			var qr  = new SQLiteQuery(con, query);
			qr.Bind(obj.Id());
			qr.Bind(obj.Pattern());
			qr.Bind(obj.EnemyUnitId());
			qr.Bind(obj.Position());
			qr.Bind(obj.CoordinateValue());
			qr.Bind(obj.EnemyType());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (isTransientCon) {
				con.Close(true); // broken connection
			}
			throw e;
		}
		if (isTransientCon)
		{
			con.Close();
		}
	}

	public static void DoUpdate(BaseEncounterEnemies obj, SQLiteConnection con = null)
	{
		bool isTransientCon = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isTransientCon = true;
		}
		con.BeginTransaction();
		try
		{
			// The placeholders take the seven data columns first and id last for the WHERE clause,
			// so the Bind calls must keep this order. Every column, created_at included, is
			// overwritten.
			var query = "UPDATE encounter_enemies SET pattern = ?, enemy_unit_id = ?, position = ?, coordinate_value = ?, enemy_type = ?, created_at = ?, updated_at = ? WHERE id = ?";
			var qr  = new SQLiteQuery(con, query);
			qr.Bind(obj.Pattern());
			qr.Bind(obj.EnemyUnitId());
			qr.Bind(obj.Position());
			qr.Bind(obj.CoordinateValue());
			qr.Bind(obj.EnemyType());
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
			if (isTransientCon) {
				con.Close(true); // broken connection
			}
			throw e;
		}
		if (isTransientCon)
		{
			con.Close();
		}
	}

	public static void DoUpsert(BaseEncounterEnemies obj, SQLiteConnection con = null)
	{
		bool isTransientCon = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isTransientCon = true;
		}
		con.BeginTransaction();
		try
		{
			// INSERT OR REPLACE makes SQLite delete any row that conflicts on a unique key, such
			// as an existing id, before inserting these values.
			var query = "INSERT OR REPLACE INTO encounter_enemies (id, pattern, enemy_unit_id, position, coordinate_value, enemy_type, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
			var qr  = new SQLiteQuery(con, query);
			qr.Bind(obj.Id());
			qr.Bind(obj.Pattern());
			qr.Bind(obj.EnemyUnitId());
			qr.Bind(obj.Position());
			qr.Bind(obj.CoordinateValue());
			qr.Bind(obj.EnemyType());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (isTransientCon) {
				con.Close(true); // broken connection
			}
			throw e;
		}
		if (isTransientCon)
		{
			con.Close();
		}
	}

	/// <summary>
	/// All records go in one transaction, so any failure rolls back the whole batch and the
	/// exception is rethrown. A null or empty array returns before a connection is opened.
	/// </summary>
	public static void DoUpsert(BaseEncounterEnemies[] objs, SQLiteConnection con = null, System.Action progless = null)
	{
		if (objs == null || objs.Length == 0)
		{
			return;
		}
		bool isTransientCon = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isTransientCon = true;
		}
		con.BeginTransaction();
		try
		{
			var query_delete = "DELETE FROM encounter_enemies WHERE id = ?";
			var qr_delete  = new SQLiteQuery(con, query_delete);
			var query_upsert = "INSERT INTO encounter_enemies (id, pattern, enemy_unit_id, position, coordinate_value, enemy_type, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
			var qr_upsert  = new SQLiteQuery(con, query_upsert);
			// Each record is deleted by id and then inserted. The two statements are prepared once
			// and reused, with Reset and ClearBindings readying them for the next record.
			// progless, if given, is called once per record written.
			for(var i = 0; i < objs.Length; i++)
			{
				var obj = objs[i];
				qr_delete.Bind(obj.Id());
				qr_delete.Step();
				qr_delete.Reset();
				qr_delete.ClearBindings();
				qr_upsert.Bind(obj.Id());
				qr_upsert.Bind(obj.Pattern());
				qr_upsert.Bind(obj.EnemyUnitId());
				qr_upsert.Bind(obj.Position());
				qr_upsert.Bind(obj.CoordinateValue());
				qr_upsert.Bind(obj.EnemyType());
				qr_upsert.Bind(obj.CreatedAt());
				qr_upsert.Bind(obj.UpdatedAt());
				qr_upsert.Step();
				qr_upsert.Reset();
				qr_upsert.ClearBindings();
				if(progless != null)
				{
					progless();
				}
			}
			qr_delete.Release();
			qr_upsert.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (isTransientCon) {
				con.Close(true); // broken connection
			}
			throw e;
		}
		if (isTransientCon)
		{
			con.Close();
		}
	}

	public static void DoDelete(BaseEncounterEnemies obj, SQLiteConnection con = null)
	{
		bool isTransientCon = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isTransientCon = true;
		}
		con.BeginTransaction();
		try
		{
			// Removes only the row. EntityCache is not touched here, while the record's own Delete
			// also drops the cache entry.
			var query = "DELETE FROM encounter_enemies WHERE id = ?";
			var qr  = new SQLiteQuery(con, query);
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (isTransientCon) {
				con.Close(true); // broken connection
			}
			throw e;
		}
		if (isTransientCon)
		{
			con.Close();
		}
	}

	public static void DoDeleteAll(SQLiteConnection con = null)
	{
		bool isTransientCon = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isTransientCon = true;
		}
		con.BeginTransaction();
		try
		{
			// With no WHERE clause, every row is removed. Neither the cached records nor the
			// cached id list is touched here.
			var query = "DELETE FROM encounter_enemies";
			var qr  = new SQLiteQuery(con, query);
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (isTransientCon) {
				con.Close(true); // broken connection
			}
			throw e;
		}
		if (isTransientCon)
		{
			con.Close();
		}
	}
}
