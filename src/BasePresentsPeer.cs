using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
/// <summary>
/// Static data-access helpers for the presents table. They follow the same connection rule as the
/// players peer: a connection opened here is closed here, and a connection passed in is left open.
/// </summary>
public class BasePresentsPeer : EntityPeerBase<Presents> {
	/// <summary>
	/// Retrieve a single object by pk with using cache.
	/// </summary>
	/// <param name="pk">pk.</param>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public static Presents RetrieveByPK(UInt64 pk, SQLiteConnection con = null)
	{
		// A cache hit returns the shared instance without reading the database. Only a non-null
		// result from the database is cached.
		Presents ret = (Presents)EntityCache.EntityForKey<Presents>(pk);
		if (ret == null)
		{
			ret = RetrieveByPKWithoutCache(pk, con);
			if (ret != null)
			{
				EntityCache.SetEntityForKey<Presents>(ret, pk);
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Retrieve a single object by pk without using cache.
	/// </summary>
	/// <param name="pk">pk.</param>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public static Presents RetrieveByPKWithoutCache(UInt64 pk, SQLiteConnection con = null)
	{
		bool dbClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			dbClose = true;
		}
		Presents ret = null;
		// The id is bound as a parameter, and LIMIT 1 returns at most one row.
		string sql = "SELECT * FROM presents" + " WHERE id = ? LIMIT 1 ;";
		SQLiteQuery qr = new SQLiteQuery(con, sql);
		qr.Bind(pk);
		ret = Fetch(qr);
		qr.Release();
		if (dbClose) { con.Close(); }
		return ret;
	}
	
	/// <summary>
	/// Retrieve a multiple objects by pks with using cache.
	/// </summary>
	/// <param name="pks">pks.</param>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public static List<Presents> RetrieveByPKs(UInt64[] pks, SQLiteConnection con = null)
	{
		// A null or empty array returns an empty list without opening a connection.
		if(pks == null || pks.Length <= 0)
		{
			return new List<Presents>();
		}
		
		List<Presents> retList = new List<Presents>();
		List<UInt64> missed = new List<UInt64>();
		
		// Cached objects come first and fetched ones after, so the result order differs from pks.
		// Missing ids are dropped without error.
		foreach(UInt64 pk in pks)
		{
			Presents ret = (Presents)EntityCache.EntityForKey<Presents>(pk);
			if(ret != null)	{ retList.Add(ret); }else{ missed.Add(pk); }
		}
		
		// If every key was cached, missed is empty and this call returns at once.
		List<Presents> fetched = (List<Presents>)RetrieveByPKsWithoutCache(missed.ToArray(), con);
		retList.AddRange(fetched);
		foreach(Presents obj in fetched)
		{
			EntityCache.SetEntityForKey<Presents>(obj, obj.Id());
		}
		return retList;
	}
	
	/// <summary>
	/// Retrieve a multiple objects by pks without using cache.
	/// </summary>
	/// <param name="pks">pks.</param>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public static List<Presents> RetrieveByPKsWithoutCache(UInt64[] pks, SQLiteConnection con = null)
	{
		if(pks == null || pks.Length <= 0)
		{
			return new List<Presents>();
		}
		
		bool dbClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			dbClose = true;
		}
		// The numeric ids are joined straight into the IN list. For example, {1, 2} gives "IN
		// (1,2)".
		string[] idsStr = Array.ConvertAll<UInt64,string> (pks, delegate(UInt64 i) { return i.ToString(); });
		string sql = "SELECT * FROM presents" + " WHERE id IN (" + String.Join (",", idsStr) + ") ;";
		SQLiteQuery qr = new SQLiteQuery(con, sql);
		List<Presents> ret = FetchAll(qr);
		qr.Release();
		qr = null;
		if (dbClose) { con.Close(); }
		return ret;
	}
	
	/// <summary>
	/// Retrieves all objects from the database with using cache.
	/// Must be careful as it can use a lot of memory if the table is large.
	/// </summary>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public static List<Presents> RetrieveAll(SQLiteConnection con = null)
	{
		// Once the id list is cached under RETRIEVE_ALL_CACHE_KEY, later inserts are
		// not reflected until that key array is replaced.
		UInt64[] pks = EntityCache.PrimaryKeyArrayForKey<Presents>(RETRIEVE_ALL_CACHE_KEY);
		if (pks == null)
		{
			bool DbClose = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection();
				DbClose = true;
			}
			List<UInt64> pksList = new List<UInt64>();
			
			string sql = "SELECT id FROM presents ;";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			while (qr.Step())
			{
				pksList.Add ((UInt64)qr.GetLongInteger("id"));
			}
			qr.Release();
			qr = null;
			
			pks = pksList.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<Presents>(pks, RETRIEVE_ALL_CACHE_KEY);
			// Setting con to null makes RetrieveByPKs open a fresh connection rather than use the
			// one just closed.
			if (DbClose) { con.Close(); con = null; }
		}
		
		List<Presents> ret = RetrieveByPKs(pks, con);
		
		// Sorting by ascending Id undoes the cached-first order returned by RetrieveByPKs.
		ret.Sort( delegate(Presents e1, Presents e2) {
			return e1.Id().CompareTo (e2.Id());
		});
		
		return ret;
	}
	
	/// <summary>
	/// Retrieves all objects from the database without using cache.
	/// Must be careful as it can use a lot of memory if the table is large.
	/// </summary>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public static List<Presents> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool dbClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			dbClose = true;
		}
		string sql = "SELECT * FROM presents ORDER BY id ;";
		SQLiteQuery qr = new SQLiteQuery(con, sql);
		List<Presents> ret = FetchAll(qr);
		qr.Release();
		qr = null;
		if (dbClose) { con.Close(); }
		return ret;
	}
	
	/// <summary>
	/// Do Insert.
	/// </summary>
	/// <param name="obj">object.</param>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public static void DoInsert(BasePresents obj, SQLiteConnection con = null)
	{
		bool DbClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			DbClose = true;
		}
		con.BeginTransaction();
		try
		{
			// The Bind calls below must follow this column order exactly.
			string sql = "INSERT INTO presents (id, present_type, present_element_id, amount, title, description, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)" ;
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Bind(obj.PresentType());
			qr.Bind(obj.PresentElementId());
			qr.Bind(obj.Amount());
			qr.Bind(obj.Title());
			qr.Bind(obj.Description());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (DbClose) { con.Close(true); }
			throw e;
		}
		if (DbClose) { con.Close(); }
	}
	
	/// <summary>
	/// Do Update.
	/// </summary>
	/// <param name="obj">object.</param>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public static void DoUpdate(BasePresents obj, SQLiteConnection con = null)
	{
		bool DbClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			DbClose = true;
		}
		con.BeginTransaction();
		try
		{
			// Id is bound last to fill the WHERE placeholder. An id with no matching row updates
			// nothing.
			string sql = "UPDATE presents SET present_type = ?, present_element_id = ?, amount = ?, title = ?, description = ?, created_at = ?, updated_at = ? WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.PresentType());
			qr.Bind(obj.PresentElementId());
			qr.Bind(obj.Amount());
			qr.Bind(obj.Title());
			qr.Bind(obj.Description());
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
			if (DbClose) { con.Close(true); }
			throw e;
		}
		if (DbClose) { con.Close(); }
	}
	
	/// <summary>
	/// Do Upsert.
	/// </summary>
	/// <param name="obj">object.</param>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public static void DoUpsert(BasePresents obj, SQLiteConnection con = null)
	{
		bool DbClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			DbClose = true;
		}
		con.BeginTransaction();
		try
		{
			// INSERT OR REPLACE swaps out any existing row with the same key.
			string sql = "INSERT OR REPLACE INTO presents (id, present_type, present_element_id, amount, title, description, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)" ;
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Bind(obj.PresentType());
			qr.Bind(obj.PresentElementId());
			qr.Bind(obj.Amount());
			qr.Bind(obj.Title());
			qr.Bind(obj.Description());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (DbClose) { con.Close(true); }
			throw e;
		}
		
		if (DbClose) { con.Close(); }
	}
	
	/// <summary>
	/// Do bulk Upsert of the arrayed object.
	/// </summary>
	/// <param name="objs">objects.</param>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	/// <param name="progless">Called after each object is saved.</param>
	public static void DoUpsert(BasePresents[] objs, SQLiteConnection con = null, System.Action progless = null)
	{
		// Nothing is opened for a null or empty array.
		if(objs == null || objs.Length <= 0)
		{
			return;
		}
		
		bool DbClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			DbClose = true;
		}
		con.BeginTransaction();
		try
		{
			// Both statements are prepared once and then reset and cleared on each pass, so no
			// binding leaks into the next row.
			string deletesql = "DELETE FROM presents WHERE id = ?";
			SQLiteQuery delqr = new SQLiteQuery(con, deletesql);
			
			string upsertsql = "INSERT INTO presents (id, present_type, present_element_id, amount, title, description, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
			SQLiteQuery upqr = new SQLiteQuery(con, upsertsql);
			
			for(int i = 0 ; i < objs.Length ; i++)
			{
				BasePresents obj = objs[i];
				
				// Deleting before inserting makes each object replace any existing row. If two
				// objects share an id, the later one wins.
				delqr.Bind(obj.Id());
				delqr.Step();
				delqr.Reset();
				delqr.ClearBindings();
				
				upqr.Bind(obj.Id());
				upqr.Bind(obj.PresentType());
				upqr.Bind(obj.PresentElementId());
				upqr.Bind(obj.Amount());
				upqr.Bind(obj.Title());
				upqr.Bind(obj.Description());
				upqr.Bind(obj.CreatedAt());
				upqr.Bind(obj.UpdatedAt());
				upqr.Step();
				upqr.Reset();
				upqr.ClearBindings();
				
				// Progress is reported per object before the commit. A failure on any object rolls
				// back all of them.
				if(progless != null) { progless(); }
			}
			
			delqr.Release();
			upqr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (DbClose) { con.Close(true); }
			throw e;
		}
		if (DbClose) { con.Close(); }
	}
	
	/// <summary>
	/// Do Delete.
	/// </summary>
	/// <param name="obj">object.</param>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public static void DoDelete(BasePresents obj, SQLiteConnection con = null)
	{
		bool DbClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			DbClose = true;
		}
		con.BeginTransaction();
		try
		{
			string sql = "DELETE FROM presents WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (DbClose) { con.Close(true); }
			throw e;
		}
		if (DbClose) { con.Close(); }
	}
	
	/// <summary>
	/// Do DeleteAll.
	/// </summary>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public static void DoDeleteAll(SQLiteConnection con = null)
	{
		bool DbClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			DbClose = true;
		}
		con.BeginTransaction();
		try
		{
			// Only the table is emptied. Cached objects and the cached id list are not touched
			// here.
			string sql = "DELETE FROM presents";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (DbClose) { con.Close(true); }
			throw e;
		}
		if (DbClose) { con.Close(); }
	}
}
