/*
 * Static data access for the enemy_drops table, built on EntityPeerBase<EnemyDrops> and the shared
 * EntityCache. Cached reads check EntityCache first and send only the misses to the matching
 * WithoutCache method, then store what comes back. RetrieveAll also caches the list of every id.
 * Writes take a BaseEnemyDrops, bind its getters into one statement and run it inside a
 * transaction begun here. Every method takes an optional connection: when none is given it opens
 * one from DataBaseManager and closes it before returning, while a caller's connection is left
 * open.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class BaseEnemyDropsPeer : EntityPeerBase<EnemyDrops> {
	public BaseEnemyDropsPeer()
	{
		
	}
	/// <summary>
	/// A cache hit returns at once without using con. On a miss the row is read and stored under
	/// pk. A pk with no row returns null and caches nothing, so the next call for it queries again.
	/// </summary>
	public static EnemyDrops RetrieveByPK( 
		ulong pk
		,SQLiteConnection con = null )
	{

		EnemyDrops res = EntityCache.EntityForKey<EnemyDrops>(pk);
		if(res == null) {
			res = RetrieveByPKWithoutCache(pk, con);
			if(res != null) {
				EntityCache.SetEntityForKey<EnemyDrops>(
					res, 
					pk);
				
			}
			
		}
		return res;
	}
	
	
	public static EnemyDrops RetrieveByPKWithoutCache( 
		ulong pk
		,SQLiteConnection con = null )
	{
		bool isClosable = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isClosable = true;
		}
		
		EnemyDrops obj = null;
		SQLiteQuery qr = new SQLiteQuery(
			con,
			"SELECT * FROM enemy_drops WHERE id = ? LIMIT 1 ;"
		);
		
		qr.Bind(pk);
		obj = Fetch(qr);
		qr.Release();

		if(isClosable) {
			con.Close();
		}
		return obj;
	}
	
	
/// <summary>
/// Cache hits come first, in the order of pks, followed by rows loaded from the database in the
/// order the query returns them. Example: pks {5, 3, 5} with only 5 cached gives [5, 5, 3], because
/// a cached duplicate is added once per occurrence. An uncached duplicate is loaded once, and ids
/// with no row are simply absent.
/// </summary>
public static List<EnemyDrops> RetrieveByPKs(
		ulong[] pks,
		SQLiteConnection con = null )
	{

		if ( pks == null || pks.Length <= 0 )
		{
			return new List<EnemyDrops>();
		}

		List<EnemyDrops> objectList = new List<EnemyDrops>();
		
		List<ulong> notCachedPKs = new List<ulong>();
		
		foreach(ulong pk in pks) {
			EnemyDrops res = EntityCache.EntityForKey<EnemyDrops>(pk);
			if(res != null) {
				objectList.Add(res);
			}
			else {
				notCachedPKs.Add(pk);
			}
		}
		
		// If every pk was a cache hit, the miss list is empty and the callee returns an empty list
		// without opening a connection.
		List<EnemyDrops> objectsNotInCache = RetrieveByPKsWithoutCache(notCachedPKs.ToArray(), con);
		
		objectList.AddRange(objectsNotInCache);
		
		foreach(EnemyDrops m in objectsNotInCache) {
			EntityCache.SetEntityForKey<EnemyDrops>(
				m,
				m.Id());
		}

		return objectList;

	}
	
	/// <summary>
	/// The ids are written into the SQL text rather than bound, and their ulong type limits each
	/// one to decimal digits. For example, pks {3, 7} gives "WHERE id IN (3,7)". A repeated id
	/// still yields only one row.
	/// </summary>
	public static List<EnemyDrops> RetrieveByPKsWithoutCache(
		ulong[] pks,
		SQLiteConnection con = null )
	{
		if ( pks == null || pks.Length <= 0 )
		{
			return new List<EnemyDrops>();
		}

		bool isClosable = false;

		if ( con == null )
		{
			con = DataBaseManager.Instance.GetConnection();
			isClosable = true;
		}

		string[] strs = Array.ConvertAll(pks, i => i.ToString());

		SQLiteQuery qr = new SQLiteQuery(
			con,
			"SELECT * FROM enemy_drops WHERE id IN (" + string.Join(",", strs) + ") ;"
		);

		List<EnemyDrops> objectList = FetchAll(qr);
		qr.Release();
		qr = null;

		if ( isClosable )
		{
			con.Close();
		}

		return objectList;
	}

	public static List<EnemyDrops> RetrieveAll( SQLiteConnection con = null )
	{
		// Once cached, the id list is reused as is on later calls; the write methods in this class
		// leave it unchanged.
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<EnemyDrops>(RETRIEVE_ALL_CACHE_KEY);
		if(pks == null) {
			bool isClosable = false;
			if(con == null) {
				con = DataBaseManager.Instance.GetConnection();
				isClosable = true;
			}
			
			List<ulong> pkList = new List<ulong>();
			SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM enemy_drops ;");
			while(qr.Step()) {
				pkList.Add((ulong) qr.GetLongInteger("id"));
			}
			qr.Release();
			qr = null;
			
			pks = pkList.ToArray();
			
			EntityCache.SetPrimaryKeyArrayForKey<EnemyDrops>(pks, RETRIEVE_ALL_CACHE_KEY);
			
			if(isClosable) {
				con.Close();
				// con is nulled after closing so that RetrieveByPKs below opens its own connection
				// instead of receiving the closed one. A caller's connection is passed through
				// unchanged.
				con = null;
			}
		}
		
		List<EnemyDrops> objectList = RetrieveByPKs(pks, con);
		
		// Sorting by Id merges the cache hits and the freshly loaded rows into one ascending
		// order, the same order that RetrieveAllWithoutCache gets from ORDER BY id.
		objectList.Sort(
			delegate(EnemyDrops a, EnemyDrops b) {
				return a.Id().CompareTo(b.Id());
			}
		);
		
		return objectList;
	}

	public static List<EnemyDrops> RetrieveAllWithoutCache( 
		SQLiteConnection con = null )
	{
		bool isClosable = false;
		if ( con == null )
		{
			con = DataBaseManager.Instance.GetConnection();
			isClosable = true;
		}

		SQLiteQuery qr = new SQLiteQuery(
			con,
			"SELECT * FROM enemy_drops ORDER BY id ;"
		);
		List<EnemyDrops> objectList = FetchAll(qr);
		qr.Release();
		qr = null;

		if ( isClosable )
		{
			con.Close();
		}

		return objectList;

	}


	/// <summary>
	/// Placeholders are bound in column order: id, enemy_unit_id, item_id, equipment_id, rate,
	/// created_at, updated_at. On any exception the transaction begun here is rolled back, a
	/// connection opened here is closed with Close(true), and the exception is rethrown.
	/// EntityCache is not touched.
	/// </summary>
	public static void DoInsert(
		BaseEnemyDrops obj,
		SQLiteConnection con = null
	) 
	{
		bool isClosable = false;
		
		if ( con == null )
		{
			con = DataBaseManager.Instance.GetConnection();
			isClosable = true;
		}

		con.BeginTransaction();

		try
		{

		SQLiteQuery qr = new SQLiteQuery(
			con,
			"INSERT INTO enemy_drops (id, enemy_unit_id, item_id, equipment_id, rate," +
			" created_at, updated_at) " + 
			" VALUES (?, ?, ?, ?, ?, ?, ?)");
		qr.Bind(obj.Id());
		qr.Bind(obj.EnemyUnitId());
		qr.Bind(obj.ItemId());
		qr.Bind(obj.EquipmentId());
		qr.Bind(obj.Rate());
		qr.Bind(obj.CreatedAt());
		qr.Bind(obj.UpdatedAt());
		qr.Step();
		qr.Release();
		qr = null;


		con.Commit();

		}
		catch ( Exception e )
		{
			con.RollBack();
			if ( isClosable )
			{
				con.Close(true);
			}
			throw e;
		}

		if ( isClosable )
		{
			con.Close();
		}
	}

	public static void DoUpdate(
		BaseEnemyDrops obj,
		SQLiteConnection con = null
	) 
	{
		bool isClosable = false;
		
		if ( con == null )
		{
			con = DataBaseManager.Instance.GetConnection();
			isClosable = true;
		}

		con.BeginTransaction();

		try
		{

		SQLiteQuery qr = new SQLiteQuery(
			con,
			"UPDATE enemy_drops SET enemy_unit_id = ?, item_id = ?, equipment_id = ?, rate = ?, created_at = ?, updated_at = ? WHERE id = ?");
		qr.Bind(obj.EnemyUnitId());
		qr.Bind(obj.ItemId());
		qr.Bind(obj.EquipmentId());
		qr.Bind(obj.Rate());
		qr.Bind(obj.CreatedAt());
		qr.Bind(obj.UpdatedAt());
		// Id is bound last because WHERE id = ? is the final placeholder. An id with no row
		// changes nothing and raises no error here.
		qr.Bind(obj.Id());
		qr.Step();
		qr.Release();
		qr = null;


		con.Commit();

		}
		catch ( Exception e )
		{
			con.RollBack();
			if ( isClosable )
			{
				con.Close(true);
			}
			throw e;
		}

		if ( isClosable )
		{
			con.Close();
		}
	}
	
	public static void DoUpsert(
		BaseEnemyDrops obj,
		SQLiteConnection con = null
	)
	{
		bool isClosable = false;
		
		if ( con == null )
		{
			con = DataBaseManager.Instance.GetConnection();
			isClosable = true;
		}

		con.BeginTransaction();

		try
		{

		// INSERT OR REPLACE lets SQLite remove an existing row that conflicts on id before
		// inserting, so the call works whether or not the row exists.
		SQLiteQuery qr = new SQLiteQuery(
			con,
			"INSERT OR REPLACE INTO enemy_drops (id, enemy_unit_id, item_id, equipment_id, rate," +
			" created_at, updated_at) " + 
			" VALUES (?, ?, ?, ?, ?, ?, ?)");

		qr.Bind(obj.Id());
		qr.Bind(obj.EnemyUnitId());
		qr.Bind(obj.ItemId());
		qr.Bind(obj.EquipmentId());
		qr.Bind(obj.Rate());
		qr.Bind(obj.CreatedAt());
		qr.Bind(obj.UpdatedAt());
		qr.Step();
		qr.Release();
		qr = null;


		con.Commit();

		}
		catch ( Exception e )
		{
			con.RollBack();
			if ( isClosable )
			{
				con.Close(true);
			}
			throw e;
		}

		if ( isClosable )
		{
			con.Close();
		}
	}

	/// <summary>
	/// Both statements are prepared once and reused for every element. All rows go through the one
	/// transaction begun here, so the catch rolls back the rows already written in this call. A
	/// null or empty array returns before any connection is opened.
	/// </summary>
	public static void DoUpsert(
		BaseEnemyDrops[] objs, 
		SQLiteConnection con = null, 
		Action progless = null )
	{
		if ( objs == null || objs.Length <= 0 )
		{
			return;
		}

		bool isClosable = false;
		
		if ( con == null )
		{
			con = DataBaseManager.Instance.GetConnection();
			isClosable = true;
		}

		// Have to do the upsert so ids are delete before being applied

		con.BeginTransaction();

		try
		{

		SQLiteQuery delete_qr = new SQLiteQuery(
			con,
			"DELETE FROM enemy_drops WHERE id = ?");
		
		SQLiteQuery insert_qr = new SQLiteQuery(
			con,
			"INSERT INTO enemy_drops (id, enemy_unit_id, item_id, equipment_id, rate," +
			" created_at, updated_at) " + 
			" VALUES (?, ?, ?, ?, ?, ?, ?)");

		for ( int i = 0; i < objs.Length; i++ )
		{
			BaseEnemyDrops obj = objs[i];


			delete_qr.Bind(obj.Id());
			delete_qr.Step();
			// Reset and ClearBindings return the prepared statement to its start with no values
			// bound, so the next element's Bind calls fill the placeholders from the first one
			// again.
			delete_qr.Reset();
			delete_qr.ClearBindings();

			insert_qr.Bind(obj.Id());
			insert_qr.Bind(obj.EnemyUnitId());
			insert_qr.Bind(obj.ItemId());
			insert_qr.Bind(obj.EquipmentId());
			insert_qr.Bind(obj.Rate());
			insert_qr.Bind(obj.CreatedAt());
			insert_qr.Bind(obj.UpdatedAt());
			insert_qr.Step();
			insert_qr.Reset();
			insert_qr.ClearBindings();

			// The callback runs once per element after its insert: for 3 objects it is called 3
			// times, all before the commit.
			if( progless != null ) 
			{
				progless();
			}
		}


		delete_qr.Release();
		delete_qr = null;

		insert_qr.Release();
		insert_qr = null;

		con.Commit();

		}
		catch ( Exception e )
		{
			con.RollBack();
			if ( isClosable )
			{
				con.Close(true);
			}
			throw e;
		}

		if ( isClosable )
		{
			con.Close();
		}
	}




	public static void DoDelete(
		BaseEnemyDrops obj,
		SQLiteConnection con = null
	)
	{
		bool isClosable = false;
		
		if ( con == null )
		{
			con = DataBaseManager.Instance.GetConnection();
			isClosable = true;
		}

		con.BeginTransaction();

		try
		{

		SQLiteQuery qr = new SQLiteQuery(
			con,
			"DELETE FROM enemy_drops WHERE id = ?");
		qr.Bind(obj.Id());
		qr.Step();
		qr.Release();
		qr = null;


		con.Commit();

		}
		catch ( Exception e )
		{
			con.RollBack();
			if ( isClosable )
			{
				con.Close(true);
			}
			throw e;
		}

		if ( isClosable )
		{
			con.Close();
		}
	}
	/// <summary>
	/// Empties the table in one statement and leaves both the cached entities and the cached id
	/// list as they are.
	/// </summary>
	public static void DoDeleteAll(
		SQLiteConnection con = null
	)
	{
		bool isClosable = false;
		
		if ( con == null )
		{
			con = DataBaseManager.Instance.GetConnection();
			isClosable = true;
		}

		con.BeginTransaction();

		try
		{

		SQLiteQuery qr = new SQLiteQuery(
			con,
			"DELETE FROM enemy_drops");
		qr.Step();
		qr.Release();
		qr = null;


		con.Commit();

		}
		catch ( Exception e )
		{
			con.RollBack();
			if ( isClosable )
			{
				con.Close(true);
			}
			throw e;
		}

		if ( isClosable )
		{
			con.Close();
		}
	}


}
