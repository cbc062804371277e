/*
 * Runs the SQL for acquire_item_each_rarity_and_elements rows and keeps EntityCache in step with
 * what it loads. Lookups by primary key check the cache first and pass only the missing keys to
 * the WithoutCache methods, which query the table and build entities through Fetch or FetchAll.
 * RetrieveAll also caches the list of all ids under RETRIEVE_ALL_CACHE_KEY. The insert, update,
 * upsert and delete methods bind the entity's getters to positional placeholders and run inside
 * their own transaction, on the caller's connection or on one they obtain and close themselves.
 */
using System;
using System.Collections.Generic;

public class BaseAcquireItemEachRarityAndElementsPeer : EntityPeerBase<AcquireItemEachRarityAndElements>
{
	#region Retreives
	public static AcquireItemEachRarityAndElements RetrieveByPK( UInt64 pk, SQLiteConnection con = null )
	{


		// Only found entities are stored, so a key missing from the table is queried again on
		// every call.
		AcquireItemEachRarityAndElements ret = EntityCache.EntityForKey<AcquireItemEachRarityAndElements>(pk);
		if (ret == null) {
			ret = RetrieveByPKWithoutCache(pk, con);
			if (ret != null)
				EntityCache.SetEntityForKey<AcquireItemEachRarityAndElements>(ret, pk);
		}
		return ret;
	}
	
	public static AcquireItemEachRarityAndElements RetrieveByPKWithoutCache( UInt64 pk, SQLiteConnection con = null )
	{
		bool isNeedClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			isNeedClose = true;
		}


		AcquireItemEachRarityAndElements ret = null;
		// LIMIT 1 on id means Fetch sees at most one row; RetrieveByPK treats a null result as no
		// match.
		const string sql = "SELECT * FROM acquire_item_each_rarity_and_elements WHERE id = ? LIMIT 1 ;";
	    SQLiteQuery qr = new SQLiteQuery(con, sql);
		qr.Bind(pk);
	    ret = Fetch(qr);
		qr.Release();


		if (isNeedClose) {
			con.Close(false);
		}
		return ret;
	}
	
	public static List<AcquireItemEachRarityAndElements> RetrieveByPKs (UInt64[] pks, SQLiteConnection con = null)
	{
		// Null or empty input returns a new empty list without touching the cache or the database.
		if (pks == null || pks.Length <= 0) return new List<AcquireItemEachRarityAndElements>();


		List<AcquireItemEachRarityAndElements> ret = new List<AcquireItemEachRarityAndElements>();
		List<UInt64> pkNeedFetch = new List<UInt64>();
		// Cached hits are added first in input order and fetched rows after them, so the result
		// need not follow the order of pks. A repeated key that is cached appears twice, while a
		// repeated key that is fetched appears once, since IN matches each row once.
		foreach (UInt64 pk in pks) {
			AcquireItemEachRarityAndElements obj = EntityCache.EntityForKey<AcquireItemEachRarityAndElements>(pk);
			if (obj != null)
				ret.Add(obj);
			else
				pkNeedFetch.Add(pk);
		}


		// When every key was cached, pkNeedFetch is empty and RetrieveByPKsWithoutCache returns
		// early without opening a connection.
		List<AcquireItemEachRarityAndElements> fetchRet = RetrieveByPKsWithoutCache(pkNeedFetch.ToArray(), con);
		ret.AddRange(fetchRet);
		foreach (AcquireItemEachRarityAndElements obj in fetchRet)
			EntityCache.SetEntityForKey<AcquireItemEachRarityAndElements>(obj, obj.Id());


		return ret;
	}
	
	public static List<AcquireItemEachRarityAndElements> RetrieveByPKsWithoutCache (UInt64[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0) return new List<AcquireItemEachRarityAndElements>();
		bool isNeedClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			isNeedClose = true;
		}


		// The keys are UInt64, so their decimal strings hold only digits and can be joined into
		// the IN list; pks {3, 7} produce "id IN (3,7)".
		string[] array = Array.ConvertAll<UInt64, string>(pks, i => {return i.ToString();});
		string sql = "SELECT * FROM acquire_item_each_rarity_and_elements WHERE id IN (" + string.Join(",", array) + ") ;";
	    SQLiteQuery qr = new SQLiteQuery(con, sql);
	    // There is no ORDER BY, so rows come back in whatever order SQLite yields them.
	    List<AcquireItemEachRarityAndElements> ret = FetchAll(qr);
		qr.Release();
	    qr = null;


		if (isNeedClose) {
			con.Close(false);
		}
	    return ret;
	}
	
	public static List<AcquireItemEachRarityAndElements> RetrieveAll(SQLiteConnection con = null)
	{
		// The cached id list is never cleared here. Rows inserted after the first call
		// do not show up until that cache entry is removed.
		UInt64[] pks = EntityCache.PrimaryKeyArrayForKey<AcquireItemEachRarityAndElements>(RETRIEVE_ALL_CACHE_KEY);
		if ( pks == null) {
			bool isNeedClose = false;
			if(con == null){
				con = DataBaseManager.Instance.GetConnection();
				isNeedClose = true;
			}
				List<UInt64> list = new List<UInt64>() ;
				// Only ids are read here; the full rows are loaded through RetrieveByPKs, which
				// reuses any cached entities.
				SQLiteQuery qr = new SQLiteQuery (con, "SELECT id FROM acquire_item_each_rarity_and_elements ;" ) ;
				while (qr.Step ()) {
					list.Add((UInt64)qr.GetLongInteger("id"));
				}
				qr.Release();
				qr = null;
				pks = list.ToArray();
				EntityCache.SetPrimaryKeyArrayForKey<AcquireItemEachRarityAndElements>(pks, RETRIEVE_ALL_CACHE_KEY);
				// con is set to null after closing so that RetrieveByPKs below obtains its own
				// connection instead of receiving the closed one.
				if (isNeedClose) {
					con.Close(false);
					con = null;
			}
		}
		List<AcquireItemEachRarityAndElements> ret = RetrieveByPKs(pks, con);
		// Sorting by Id gives a fixed order, since RetrieveByPKs puts cached entities before
		// fetched ones.
		ret.Sort((AcquireItemEachRarityAndElements a, AcquireItemEachRarityAndElements b) => {return a.Id().CompareTo(b.Id());});
		return ret;
	}
	
	public static List<AcquireItemEachRarityAndElements> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool isNeedClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			isNeedClose = true;
		}


		// Unlike RetrieveAll, this reads full rows straight from the table on every call, ordered
		// by id in SQL, and stores nothing in EntityCache.
		string sql = "SELECT * FROM acquire_item_each_rarity_and_elements" +
			 " ORDER BY id" +
			" ;";
	    SQLiteQuery qr = new SQLiteQuery(con, sql);
	    var ret = FetchAll(qr);
		qr.Release();
	    qr = null;


		if (isNeedClose) {
			con.Close(false);
		}
	    return ret;
	}
	#endregion
	#region Inserts
	public static void DoInsert(BaseAcquireItemEachRarityAndElements obj, SQLiteConnection con = null)
	{
		bool isNeedClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			isNeedClose = true;
		}
			con.BeginTransaction();
			try {
			string sql;
			sql = "INSERT INTO acquire_item_each_rarity_and_elements (id, rarity, element, item_id, count, rate, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
		    SQLiteQuery qr = new SQLiteQuery(con, sql);
			// Binds are positional, so their order must match the column list, starting with id.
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
			} catch (Exception e) {
				con.RollBack();
				if (isNeedClose)
					con.Close(true);
				throw e;
			}
		if (isNeedClose) {
			con.Close(false);
		}
	}
	
	public static void DoUpdate(BaseAcquireItemEachRarityAndElements obj, SQLiteConnection con = null)
	{
		bool isNeedClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			isNeedClose = true;
		}
			con.BeginTransaction();
			try {
			string sql;
			sql = "UPDATE acquire_item_each_rarity_and_elements SET rarity = ?, element = ?, item_id = ?, count = ?, rate = ?, created_at = ?, updated_at = ? WHERE id = ?";
		    SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Rarity());
			qr.Bind(obj.Element());
			qr.Bind(obj.ItemId());
			qr.Bind(obj.Count());
			qr.Bind(obj.Rate());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
				// Id is bound last because its placeholder sits in the WHERE clause after the
				// seven SET values.
				qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
				con.Commit();
			} catch (Exception e) {
				con.RollBack();
				if (isNeedClose)
					con.Close(true);
				throw e;
			}
		if (isNeedClose) {
			con.Close(false);
		}
	}
	

	
	public static void DoUpsert(BaseAcquireItemEachRarityAndElements obj, SQLiteConnection con = null)
	{
		bool isNeedClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			isNeedClose = true;
		}
			con.BeginTransaction();
			try {
			string sql;
			// INSERT OR REPLACE lets SQLite replace a conflicting row instead of failing, so one
			// call serves both new and existing rows.
			sql = "INSERT OR REPLACE INTO acquire_item_each_rarity_and_elements (id, rarity, element, item_id, count, rate, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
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
			} catch (Exception e) {
				con.RollBack();
				if (isNeedClose)
					con.Close(true);
				throw e;
			}
		if (isNeedClose) {
			con.Close(false);
		}
	}
	
	public static void DoUpsert(BaseAcquireItemEachRarityAndElements[] objs, SQLiteConnection con = null, Action progless = null)
	{
		// A null or empty array returns before any connection or transaction is opened.
		if (objs == null || objs.Length <= 0) return;

		bool isNeedClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			isNeedClose = true;
		}
			con.BeginTransaction();
			try {
			string sql0, sql1;
			sql0 = "DELETE FROM acquire_item_each_rarity_and_elements WHERE id = ?";
			sql1 = "INSERT INTO acquire_item_each_rarity_and_elements (id, rarity, element, item_id, count, rate, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
			// Both statements are prepared once and reused; Reset and ClearBindings after each
			// Step let the next object's values bind from the first placeholder again.
			SQLiteQuery qr0 = new SQLiteQuery(con, sql0);
			SQLiteQuery qr1 = new SQLiteQuery(con, sql1);
			for (int n=0;n<objs.Length;n++) {
				var obj = objs[n];
				// Each row is deleted by id and then inserted, so an existing row is fully
				// overwritten and a new one is simply added.
				qr0.Bind(obj.Id());
				qr0.Step();
				qr0.Reset();
				qr0.ClearBindings();
				qr1.Bind(obj.Id());
				qr1.Bind(obj.Rarity());
				qr1.Bind(obj.Element());
				qr1.Bind(obj.ItemId());
				qr1.Bind(obj.Count());
				qr1.Bind(obj.Rate());
				qr1.Bind(obj.CreatedAt());
				qr1.Bind(obj.UpdatedAt());
				qr1.Step();
				qr1.Reset();
				qr1.ClearBindings();
				// progless runs once per object after its row is written, for example three times
				// for three objects.
				if(progless != null) progless();
			}
			qr0.Release();
			qr1.Release();
				// The whole batch shares one transaction, so an exception on any object rolls back
				// every delete and insert made so far.
				con.Commit();
			} catch (Exception e) {
				con.RollBack();
				if (isNeedClose)
					con.Close(true);
				throw e;
			}
		if (isNeedClose) {
			con.Close(false);
		}
	}
	#endregion
	#region Deletes
	public static void DoDelete(BaseAcquireItemEachRarityAndElements obj, SQLiteConnection con = null)
	{
		bool isNeedClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			isNeedClose = true;
		}
			con.BeginTransaction();
			try {
			string sql;
			sql = "DELETE FROM acquire_item_each_rarity_and_elements WHERE id = ?";
		    SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
				con.Commit();
			} catch (Exception e) {
				con.RollBack();
				if (isNeedClose)
					con.Close(true);
				throw e;
			}
		if (isNeedClose) {
			con.Close(false);
		}
	}
	
	public static void DoDeleteAll(SQLiteConnection con = null)
	{
		bool isNeedClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			isNeedClose = true;
		}
			con.BeginTransaction();
			try {
			string sql;
			// Every row is removed, but EntityCache entries, including the id list RetrieveAll
			// caches, are left as they are.
			sql = "DELETE FROM acquire_item_each_rarity_and_elements";
		    SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Step();
			qr.Release();
				con.Commit();
			} catch (Exception e) {
				con.RollBack();
				if (isNeedClose)
					con.Close(true);
				throw e;
			}
		if (isNeedClose) {
			con.Close(false);
		}
	}
	#endregion
}
