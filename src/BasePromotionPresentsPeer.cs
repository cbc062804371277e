/*
 * Runs the SQL for the promotion_presents table and puts EntityCache in front of reads.
 * RetrieveByPK, RetrieveByPKs and RetrieveAll check the cache first and fall back to SELECTs whose
 * rows Fetch or FetchAll turn into PromotionPresents objects; the WithoutCache variants always
 * query. The Do* methods write one object, an array or the whole table, each inside a transaction
 * that commits on success and rolls back on an exception. When no connection is passed, each
 * method opens one from DataBaseManager and closes it before returning; the write methods also
 * close it before rethrowing.
 */
using System;
using System.Collections.Generic;

public class BasePromotionPresentsPeer : EntityPeerBase<PromotionPresents>
{
	public static PromotionPresents RetrieveByPK(ulong pk, SQLiteConnection con = null)
	{
		// A hit returns the shared cached instance; a miss that finds no row is not cached, so the
		// same id queries again next time.
		PromotionPresents obj = EntityCache.EntityForKey<PromotionPresents>(pk);
		
		if (obj == null)
		{
			obj = RetrieveByPKWithoutCache(pk, con);
			
			if (obj != null)
			{
				EntityCache.SetEntityForKey<PromotionPresents>(obj, pk);
			}
		}
		
		return obj;
	}
	
	public static PromotionPresents RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
	{
		bool automanaged = false;
		
		if (con == null)
		{
            con = DataBaseManager.Instance.GetConnection();
            
			automanaged = true;
		}
		
        PromotionPresents obj = null;
        
		string sql = "SELECT * FROM promotion_presents WHERE id = ? LIMIT 1 ;";
        
        SQLiteQuery qr = new SQLiteQuery(con, sql);

        // The id fills the single placeholder, and LIMIT 1 caps the query at one row.
        qr.Bind(pk);
		
		obj = Fetch(qr);
        
		qr.Release();

		if (automanaged) con.Close();
		
		return obj;
	}
	
	public static List<PromotionPresents> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length == 0)
		{
			return new List<PromotionPresents>();
		}

		// Cached hits are added first in pks order, then database rows in query order. Example:
		// pks {5,2,9} with only 2 cached gives 2 first, then 5 and 9.
		List<PromotionPresents> ret = new List<PromotionPresents>();
		List<ulong> notCachedPks = new List<ulong>();

		foreach (ulong pk in pks)
		{
			PromotionPresents obj = EntityCache.EntityForKey<PromotionPresents>(pk);
			
			if (obj != null)
			{
				ret.Add(obj);
			}
			else
			{
				notCachedPks.Add(pk);
			}
		}

		// Ids with no row are absent from the result, so it can be shorter than pks.
		List<PromotionPresents> retFromDB = RetrieveByPKsWithoutCache(notCachedPks.ToArray(), con);
		ret.AddRange(retFromDB);

		// Caching each loaded object under its own id makes later RetrieveByPK calls return this
		// same instance.
		foreach (PromotionPresents obj in retFromDB)
		{
			EntityCache.SetEntityForKey<PromotionPresents>(obj, obj.Id());
		}

		return ret;
	}

	public static List<PromotionPresents> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length == 0)
		{
			return new List<PromotionPresents>();
		}

		bool automanaged = false;
		
		if (con == null)
		{
            con = DataBaseManager.Instance.GetConnection();
            
			automanaged = true;
		}
		
        // The ids go into the SQL as decimal text because the IN list length varies with the
        // input; pks {3,7} yields IN (3,7).
        string[] buf = Array.ConvertAll (pks, delegate (ulong i) {
            return i.ToString();
        });

		string sql = "SELECT * FROM promotion_presents WHERE id IN (" + string.Join (",", buf) + ") ;";
		
        SQLiteQuery qr = new SQLiteQuery(con, sql);

        List<PromotionPresents> ret = FetchAll(qr);

		qr.Release();
		qr = null;

		if (automanaged) con.Close();
		
		return ret;
	}
	
	public static List<PromotionPresents> RetrieveAll(SQLiteConnection con = null)
	{
		// The id list is cached once per type. Rows inserted later are not seen here
		// unless that cache entry is reset elsewhere.
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<PromotionPresents>(RETRIEVE_ALL_CACHE_KEY);
		if (pks == null)
		{
			bool automanaged = false;
			
			if (con == null)
			{
				con = DataBaseManager.Instance.GetConnection();
				
				automanaged = true;
			}
			
			List<ulong> pkList = new List<ulong>();
			
			string sql = "SELECT id FROM promotion_presents ;";
			SQLiteQuery qr = new SQLiteQuery (con, sql);
			
			while (qr.Step())
			{
				pkList.Add((ulong)qr.GetLongInteger("id"));
			}
			
			qr.Release();
			qr = null;
			
			pks = pkList.ToArray();
			
			// The next call finds this array and goes straight to RetrieveByPKs, skipping the id
			// SELECT.
			EntityCache.SetPrimaryKeyArrayForKey<PromotionPresents>(pks, RETRIEVE_ALL_CACHE_KEY);
			
			if (automanaged)
			{
				con.Close();
				// With the closed connection nulled, RetrieveByPKs opens a fresh one for any
				// uncached rows.
				con = null;
			}
		}
		
		List<PromotionPresents> ret = RetrieveByPKs(pks, con);
		
		// RetrieveByPKs puts cached objects first, so this sort restores id order.
		ret.Sort(delegate(PromotionPresents a, PromotionPresents b) { return a.Id().CompareTo(b.Id()); });
		
		return ret;
	}
	
	public static List<PromotionPresents> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool automanaged = false;
		
		if (con == null)
		{
            con = DataBaseManager.Instance.GetConnection();
            
			automanaged = true;
		}
		
        // Ordering is done in SQL here, and the loaded objects are not put in the cache.
        string sql = "SELECT * FROM promotion_presents ORDER BY id ;";
		
        SQLiteQuery qr = new SQLiteQuery(con, sql);

        List<PromotionPresents> ret = FetchAll(qr);

		qr.Release();
		qr = null;

		if (automanaged) con.Close();
		
		return ret;
	}
	
	public static void DoInsert(BasePromotionPresents obj, SQLiteConnection con = null)
	{
		bool automanaged = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			automanaged = true;
		}
		
        con.BeginTransaction();
        
        try
        {
			// Bind fills placeholders in call order, so the calls must follow the column list; the
			// id is written as given.
			string sql = "INSERT INTO promotion_presents (id, promotion_id, present_id, priority, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
	        qr.Bind(obj.Id());
	        qr.Bind(obj.PromotionId());
	        qr.Bind(obj.PresentId());
	        qr.Bind(obj.Priority());
	        qr.Bind(obj.CreatedAt());
	        qr.Bind(obj.UpdatedAt());
			
			qr.Step();
			qr.Release();
			
			con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
			if (automanaged) con.Close(true);
            throw e;
        }
        
        if (automanaged) con.Close();
	}
	
	public static void DoUpdate(BasePromotionPresents obj, SQLiteConnection con = null)
	{
		bool automanaged = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			automanaged = true;
		}
		
        con.BeginTransaction();
        
        try
        {
			// The id is bound last because its placeholder is in the WHERE clause; if no row has
			// that id, nothing changes.
			string sql = "UPDATE promotion_presents SET promotion_id = ?, present_id = ?, priority = ?, created_at = ?, updated_at = ? WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
	        qr.Bind(obj.PromotionId());
	        qr.Bind(obj.PresentId());
	        qr.Bind(obj.Priority());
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
			if (automanaged) con.Close(true);
            throw e;
        }
        
        if (automanaged) con.Close();
	}
	
	public static void DoUpsert(BasePromotionPresents obj, SQLiteConnection con = null)
	{
		bool automanaged = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			automanaged = true;
		}
		
        con.BeginTransaction();

		try
		{
			// In SQLite, INSERT OR REPLACE deletes any row that conflicts on a unique key and then
			// inserts this one.
			string sql = "INSERT OR REPLACE INTO promotion_presents (id, promotion_id, present_id, priority, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
	        qr.Bind(obj.Id());
	        qr.Bind(obj.PromotionId());
	        qr.Bind(obj.PresentId());
	        qr.Bind(obj.Priority());
	        qr.Bind(obj.CreatedAt());
	        qr.Bind(obj.UpdatedAt());

			qr.Step();
			qr.Release();

			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (automanaged) con.Close(true);
			throw e;
		}
		
		if (automanaged) con.Close();
	}
	
	public static void DoUpsert(BasePromotionPresents[] objs, SQLiteConnection con = null, Action progless=null)
	{
		if (objs == null || objs.Length == 0) {
			return;
		}

		bool automanaged = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			automanaged = true;
		}
		
        con.BeginTransaction();

		try
		{
			// Both statements are prepared once and reused; Reset and ClearBindings make the next
			// row bind again from the first placeholder.
			SQLiteQuery delStmt = new SQLiteQuery(con, "DELETE FROM promotion_presents WHERE id = ?");
			SQLiteQuery insStmt = new SQLiteQuery(con, "INSERT INTO promotion_presents (id, promotion_id, present_id, priority, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");
			for (int i = 0; i < objs.Length; i++) {
				BasePromotionPresents obj = objs[i];
				// Deleting then inserting replaces each row by id; if one id appears twice in the
				// array, the later object's values remain.
				delStmt.Bind(obj.Id());
				delStmt.Step();
				delStmt.Reset();
				delStmt.ClearBindings();

		        insStmt.Bind(obj.Id());
		        insStmt.Bind(obj.PromotionId());
		        insStmt.Bind(obj.PresentId());
		        insStmt.Bind(obj.Priority());
		        insStmt.Bind(obj.CreatedAt());
		        insStmt.Bind(obj.UpdatedAt());

				insStmt.Step();
				insStmt.Reset();
				insStmt.ClearBindings();
				
				// Called once per written row, so three objects give three calls.
				if (progless != null) {
					progless();
				}
			}
			delStmt.Release();
			insStmt.Release();
			
			// One commit covers the whole batch, so an exception on any row rolls back every row
			// written before it.
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (automanaged) con.Close(true);
			throw e;
		}

		if (automanaged) con.Close();
	}
	
	public static void DoDelete(BasePromotionPresents obj, SQLiteConnection con = null)
	{
		bool automanaged = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			automanaged = true;
		}
		
        con.BeginTransaction();
        
        try
        {
			// Only the table row goes; clearing the cache entry is left to
			// BasePromotionPresents.Delete.
			string sql = "DELETE FROM promotion_presents WHERE id = ?";
			
			SQLiteQuery qr = new SQLiteQuery(con, sql);
	        qr.Bind(obj.Id());
			
			qr.Step();
			qr.Release();
			
			con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
			if (automanaged) con.Close(true);
            throw e;
        }
        
        if (automanaged) con.Close();
	}
	
	public static void DoDeleteAll(SQLiteConnection con = null)
	{
		bool automanaged = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			automanaged = true;
		}
		
        con.BeginTransaction();
        
        try
        {
			// Neither cached objects nor the id array cached by RetrieveAll are cleared here.
			string sql = "DELETE FROM promotion_presents";
			
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Step();
			qr.Release();
			
			con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
			if (automanaged) con.Close(true);
            throw e;
        }
        
        if (automanaged) con.Close();
	}
}
