/*
 * Static data access for enemy_unit_optional_parameters, the table behind
 * BaseEnemyUnitOptionalParameters, on top of EntityPeerBase<EnemyUnitOptionalParameters> and
 * EntityCache. Cached reads look up EntityCache by id, pass only the missing ids to the matching
 * WithoutCache method and cache the rows it returns. RetrieveAll also keeps the full id list in
 * the cache. The write methods are called by the entity's Save, Replace and Delete, and each binds
 * the entity's six getters into one statement inside a transaction begun here. A connection is
 * opened from DataBaseManager only when none is passed, and only that one is closed on return.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class BaseEnemyUnitOptionalParametersPeer : EntityPeerBase<EnemyUnitOptionalParameters> {
	public BaseEnemyUnitOptionalParametersPeer()
	{
		
	}
	/// <summary>
	/// A miss that finds no row returns null and leaves the cache empty for that key, so each later
	/// call for it repeats the query.
	/// </summary>
	public static EnemyUnitOptionalParameters RetrieveByPK( 
		ulong pk
		,SQLiteConnection con = null )
	{

		EnemyUnitOptionalParameters res = EntityCache.EntityForKey<EnemyUnitOptionalParameters>(pk);
		if(res == null) {
			res = RetrieveByPKWithoutCache(pk, con);
			if(res != null) {
				EntityCache.SetEntityForKey<EnemyUnitOptionalParameters>(
					res, 
					pk);
				
			}
			
		}
		return res;
	}
	
	
	public static EnemyUnitOptionalParameters RetrieveByPKWithoutCache( 
		ulong pk
		,SQLiteConnection con = null )
	{
		bool isClosable = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isClosable = true;
		}
		
		EnemyUnitOptionalParameters obj = null;
		SQLiteQuery qr = new SQLiteQuery(
			con,
			"SELECT * FROM enemy_unit_optional_parameters WHERE id = ? LIMIT 1 ;"
		);
		
		qr.Bind(pk);
		// Fetch, inherited from EntityPeerBase, builds the entity from the bound query, and LIMIT
		// 1 caps it at a single row.
		obj = Fetch(qr);
		qr.Release();

		if(isClosable) {
			con.Close();
		}
		return obj;
	}
	
	
/// <summary>
/// Cached entities come first in the order of pks, followed by the loaded ones in database order. A
/// pk that is cached and listed twice appears twice, while an uncached duplicate is loaded once.
/// Example: pks {9, 4} with only 4 cached returns [4, 9].
/// </summary>
public static List<EnemyUnitOptionalParameters> RetrieveByPKs(
		ulong[] pks,
		SQLiteConnection con = null )
	{

		if ( pks == null || pks.Length <= 0 )
		{
			return new List<EnemyUnitOptionalParameters>();
		}

		List<EnemyUnitOptionalParameters> objectList = new List<EnemyUnitOptionalParameters>();
		
		List<ulong> notCachedPKs = new List<ulong>();
		
		foreach(ulong pk in pks) {
			EnemyUnitOptionalParameters res = EntityCache.EntityForKey<EnemyUnitOptionalParameters>(pk);
			if(res != null) {
				objectList.Add(res);
			}
			else {
				notCachedPKs.Add(pk);
			}
		}
		
		// Passing the caller's con through keeps the uncached lookup on the same connection. An
		// empty miss list returns early without opening a connection.
		List<EnemyUnitOptionalParameters> objectsNotInCache = RetrieveByPKsWithoutCache(notCachedPKs.ToArray(), con);
		
		objectList.AddRange(objectsNotInCache);
		
		foreach(EnemyUnitOptionalParameters m in objectsNotInCache) {
			EntityCache.SetEntityForKey<EnemyUnitOptionalParameters>(
				m,
				m.Id());
		}

		return objectList;

	}
	
	public static List<EnemyUnitOptionalParameters> RetrieveByPKsWithoutCache(
		ulong[] pks,
		SQLiteConnection con = null )
	{
		if ( pks == null || pks.Length <= 0 )
		{
			return new List<EnemyUnitOptionalParameters>();
		}

		bool isClosable = false;

		if ( con == null )
		{
			con = DataBaseManager.Instance.GetConnection();
			isClosable = true;
		}

		// Each id becomes its decimal text, and the joined list forms the IN clause: pks {12, 40}
		// gives "WHERE id IN (12,40)".
		string[] strs = Array.ConvertAll(pks, i => i.ToString());

		SQLiteQuery qr = new SQLiteQuery(
			con,
			"SELECT * FROM enemy_unit_optional_parameters WHERE id IN (" + string.Join(",", strs) + ") ;"
		);

		List<EnemyUnitOptionalParameters> objectList = FetchAll(qr);
		qr.Release();
		qr = null;

		if ( isClosable )
		{
			con.Close();
		}

		return objectList;
	}

	public static List<EnemyUnitOptionalParameters> RetrieveAll( SQLiteConnection con = null )
	{
		// Only a null result triggers the id query; a non-null array, even an empty one, is used
		// as the full id list.
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<EnemyUnitOptionalParameters>(RETRIEVE_ALL_CACHE_KEY);
		if(pks == null) {
			bool isClosable = false;
			if(con == null) {
				con = DataBaseManager.Instance.GetConnection();
				isClosable = true;
			}
			
			List<ulong> pkList = new List<ulong>();
			SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM enemy_unit_optional_parameters ;");
			while(qr.Step()) {
				pkList.Add((ulong) qr.GetLongInteger("id"));
			}
			qr.Release();
			qr = null;
			
			pks = pkList.ToArray();
			
			EntityCache.SetPrimaryKeyArrayForKey<EnemyUnitOptionalParameters>(pks, RETRIEVE_ALL_CACHE_KEY);
			
			if(isClosable) {
				con.Close();
				// Nulling the closed connection makes RetrieveByPKs below open a fresh one for the
				// uncached rows.
				con = null;
			}
		}
		
		List<EnemyUnitOptionalParameters> objectList = RetrieveByPKs(pks, con);
		
		// The sort restores ascending id order across the cached and the loaded parts of the list.
		objectList.Sort(
			delegate(EnemyUnitOptionalParameters a, EnemyUnitOptionalParameters b) {
				return a.Id().CompareTo(b.Id());
			}
		);
		
		return objectList;
	}

	/// <summary>
	/// Neither reads nor fills EntityCache; ORDER BY id gives the same order that RetrieveAll
	/// produces by sorting.
	/// </summary>
	public static List<EnemyUnitOptionalParameters> RetrieveAllWithoutCache( 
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
			"SELECT * FROM enemy_unit_optional_parameters ORDER BY id ;"
		);
		List<EnemyUnitOptionalParameters> objectList = FetchAll(qr);
		qr.Release();
		qr = null;

		if ( isClosable )
		{
			con.Close();
		}

		return objectList;

	}


	/// <summary>
	/// The six placeholders take id, enemy_unit_id, parameter_type, value, created_at and
	/// updated_at, in that order. The entity's DoSave passes its own connection, so isClosable
	/// stays false here and that connection remains open after the catch rethrows.
	/// </summary>
	public static void DoInsert(
		BaseEnemyUnitOptionalParameters obj,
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
			"INSERT INTO enemy_unit_optional_parameters (id, enemy_unit_id, parameter_type, value, created_at" +
			", updated_at) " + 
			" VALUES (?, ?, ?, ?, ?, ?)");
		qr.Bind(obj.Id());
		qr.Bind(obj.EnemyUnitId());
		qr.Bind(obj.ParameterType());
		qr.Bind(obj.Value());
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
		BaseEnemyUnitOptionalParameters obj,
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
			"UPDATE enemy_unit_optional_parameters SET enemy_unit_id = ?, parameter_type = ?, value = ?, created_at =" +
			" ?, updated_at = ? WHERE id = ?");
		qr.Bind(obj.EnemyUnitId());
		qr.Bind(obj.ParameterType());
		qr.Bind(obj.Value());
		qr.Bind(obj.CreatedAt());
		qr.Bind(obj.UpdatedAt());
		// Id comes last to fill WHERE id = ?. If no row has that id, zero rows change and no
		// exception is raised.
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
		BaseEnemyUnitOptionalParameters obj,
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

		// INSERT OR REPLACE makes SQLite drop an existing row that conflicts on id before
		// inserting. The entity's Replace relies on this to write whether or not the row exists.
		SQLiteQuery qr = new SQLiteQuery(
			con,
			"INSERT OR REPLACE INTO enemy_unit_optional_parameters (id, enemy_unit_id, parameter_type, value, created_at" +
			", updated_at) " + 
			" VALUES (?, ?, ?, ?, ?, ?)");

		qr.Bind(obj.Id());
		qr.Bind(obj.EnemyUnitId());
		qr.Bind(obj.ParameterType());
		qr.Bind(obj.Value());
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
	/// Each element is first deleted by id and then inserted with a plain INSERT, using two
	/// statements prepared before the loop. Everything runs in the single transaction begun here. A
	/// null or empty array returns before any connection is opened.
	/// </summary>
	public static void DoUpsert(
		BaseEnemyUnitOptionalParameters[] objs, 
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
			"DELETE FROM enemy_unit_optional_parameters WHERE id = ?");
		
		SQLiteQuery insert_qr = new SQLiteQuery(
			con,
			"INSERT INTO enemy_unit_optional_parameters (id, enemy_unit_id, parameter_type, value, created_at" +
			", updated_at) " + 
			" VALUES (?, ?, ?, ?, ?, ?)");

		for ( int i = 0; i < objs.Length; i++ )
		{
			BaseEnemyUnitOptionalParameters obj = objs[i];


			delete_qr.Bind(obj.Id());
			delete_qr.Step();
			// SQLite needs a reset before a prepared statement can be stepped again, and
			// ClearBindings drops the previous element's values before the next Bind calls.
			delete_qr.Reset();
			delete_qr.ClearBindings();

			insert_qr.Bind(obj.Id());
			insert_qr.Bind(obj.EnemyUnitId());
			insert_qr.Bind(obj.ParameterType());
			insert_qr.Bind(obj.Value());
			insert_qr.Bind(obj.CreatedAt());
			insert_qr.Bind(obj.UpdatedAt());
			insert_qr.Step();
			insert_qr.Reset();
			insert_qr.ClearBindings();

			// The optional callback fires after each element is inserted, so n elements mean n
			// calls, all before the commit.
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




	/// <summary>
	/// Only obj.Id() is used; removing the cached entity is left to the caller, as the entity's
	/// Delete does.
	/// </summary>
	public static void DoDelete(
		BaseEnemyUnitOptionalParameters obj,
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
			"DELETE FROM enemy_unit_optional_parameters WHERE id = ?");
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
	/// Removes every row in one statement without touching EntityCache or the cached id list.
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
			"DELETE FROM enemy_unit_optional_parameters");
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
