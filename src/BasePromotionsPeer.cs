/*
 * Runs the SQL for the promotions table and serves reads through EntityCache. Lookups by id check
 * the cache first and query only the missing ids, caching what they load; RetrieveAll also caches
 * the full id list once. The WithoutCache variants always query, and FetchAll turns their rows
 * into Promotions objects. Writes run in a transaction that commits on success and rolls back on
 * an exception, and every method opens and closes its own connection from DataBaseManager when
 * none is passed.
 */
using System;
using System.Collections.Generic;

public class BasePromotionsPeer : EntityPeerBase<Promotions>
{
	public static Promotions RetrieveByPK(ulong pk, SQLiteConnection con = null)
	{
		// A hit returns the shared cached instance; an id with no row is not cached, so each
		// lookup for it queries again.
		Promotions obj = EntityCache.EntityForKey<Promotions>(pk);
		
		if (obj == null)
		{
			obj = RetrieveByPKWithoutCache(pk, con);
			
			if (obj != null)
			{
				EntityCache.SetEntityForKey<Promotions>(obj, pk);
			}
		}
		
		return obj;
	}
	
	public static Promotions RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
	{
		bool automanaged = false;
		
		if (con == null)
		{
            con = DataBaseManager.Instance.GetConnection();
            
			automanaged = true;
		}
		
        Promotions obj = null;
        
		string sql = "SELECT * FROM promotions WHERE id = ? LIMIT 1 ;";
        
        SQLiteQuery qr = new SQLiteQuery(con, sql);

        // Binds the id to the single placeholder; LIMIT 1 caps the query at one row.
        qr.Bind(pk);
		
		obj = Fetch(qr);
        
		qr.Release();

		if (automanaged) con.Close();
		
		return obj;
	}
	
	public static List<Promotions> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length == 0)
		{
			return new List<Promotions>();
		}

		// Cached hits come first in pks order, then database rows in query order. Example: pks
		// {4,1} with only 1 cached gives 1, then 4.
		List<Promotions> ret = new List<Promotions>();
		List<ulong> notCachedPks = new List<ulong>();

		foreach (ulong pk in pks)
		{
			Promotions obj = EntityCache.EntityForKey<Promotions>(pk);
			
			if (obj != null)
			{
				ret.Add(obj);
			}
			else
			{
				notCachedPks.Add(pk);
			}
		}

		// Ids with no row are dropped, so the result can be shorter than pks.
		List<Promotions> retFromDB = RetrieveByPKsWithoutCache(notCachedPks.ToArray(), con);
		ret.AddRange(retFromDB);

		foreach (Promotions obj in retFromDB)
		{
			// Caching under each object's own id lets later RetrieveByPK calls return this same
			// instance.
			EntityCache.SetEntityForKey<Promotions>(obj, obj.Id());
		}

		return ret;
	}

	public static List<Promotions> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length == 0)
		{
			return new List<Promotions>();
		}

		bool automanaged = false;
		
		if (con == null)
		{
            con = DataBaseManager.Instance.GetConnection();
            
			automanaged = true;
		}
		
        // The ids are written into the SQL as decimal text because the IN list length varies; pks
        // {2,8} yields IN (2,8).
        string[] buf = Array.ConvertAll (pks, delegate (ulong i) {
            return i.ToString();
        });

		string sql = "SELECT * FROM promotions WHERE id IN (" + string.Join (",", buf) + ") ;";
		
        SQLiteQuery qr = new SQLiteQuery(con, sql);

        List<Promotions> ret = FetchAll(qr);

		qr.Release();
		qr = null;

		if (automanaged) con.Close();
		
		return ret;
	}
	
	public static List<Promotions> RetrieveAll(SQLiteConnection con = null)
	{
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<Promotions>(RETRIEVE_ALL_CACHE_KEY);
		if (pks == null)
		{
			bool automanaged = false;
			
			if (con == null)
			{
				con = DataBaseManager.Instance.GetConnection();
				
				automanaged = true;
			}
			
			List<ulong> pkList = new List<ulong>();
			
			string sql = "SELECT id FROM promotions ;";
			SQLiteQuery qr = new SQLiteQuery (con, sql);
			
			while (qr.Step())
			{
				pkList.Add((ulong)qr.GetLongInteger("id"));
			}
			
			qr.Release();
			qr = null;
			
			pks = pkList.ToArray();
			
			// Stored so that later calls skip the id SELECT and go straight to RetrieveByPKs.
			EntityCache.SetPrimaryKeyArrayForKey<Promotions>(pks, RETRIEVE_ALL_CACHE_KEY);
			
			if (automanaged)
			{
				con.Close();
				// Nulling the closed connection makes RetrieveByPKs open its own for uncached
				// rows.
				con = null;
			}
		}
		
		List<Promotions> ret = RetrieveByPKs(pks, con);
		
		// Restores id order, which the cache-first merge in RetrieveByPKs does not keep.
		ret.Sort(delegate(Promotions a, Promotions b) { return a.Id().CompareTo(b.Id()); });
		
		return ret;
	}
	
	public static List<Promotions> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool automanaged = false;
		
		if (con == null)
		{
            con = DataBaseManager.Instance.GetConnection();
            
			automanaged = true;
		}
		
        // Sorted in SQL, and nothing loaded here enters the cache.
        string sql = "SELECT * FROM promotions ORDER BY id ;";
		
        SQLiteQuery qr = new SQLiteQuery(con, sql);

        List<Promotions> ret = FetchAll(qr);

		qr.Release();
		qr = null;

		if (automanaged) con.Close();
		
		return ret;
	}
	
	public static void DoInsert(BasePromotions obj, SQLiteConnection con = null)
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
			// Placeholders are filled in Bind call order, matching the column list; the id is
			// written as given.
			string sql = "INSERT INTO promotions (id, title, starts_at, ends_at, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
	        qr.Bind(obj.Id());
	        qr.Bind(obj.Title());
	        qr.Bind(obj.StartsAt());
	        qr.Bind(obj.EndsAt());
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
	
	public static void DoUpdate(BasePromotions obj, SQLiteConnection con = null)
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
			// The id is bound last to match the WHERE placeholder; an id with no row changes
			// nothing.
			string sql = "UPDATE promotions SET title = ?, starts_at = ?, ends_at = ?, created_at = ?, updated_at = ? WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
	        qr.Bind(obj.Title());
	        qr.Bind(obj.StartsAt());
	        qr.Bind(obj.EndsAt());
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
	
	public static void DoUpsert(BasePromotions obj, SQLiteConnection con = null)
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
			// In SQLite, INSERT OR REPLACE removes any row that conflicts on a unique key, then
			// inserts this one.
			string sql = "INSERT OR REPLACE INTO promotions (id, title, starts_at, ends_at, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
	        qr.Bind(obj.Id());
	        qr.Bind(obj.Title());
	        qr.Bind(obj.StartsAt());
	        qr.Bind(obj.EndsAt());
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
	
	public static void DoUpsert(BasePromotions[] objs, SQLiteConnection con = null, Action progless=null)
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
			// Prepared once and reused per object; Reset and ClearBindings make each row bind from
			// the first placeholder again.
			SQLiteQuery delStmt = new SQLiteQuery(con, "DELETE FROM promotions WHERE id = ?");
			SQLiteQuery insStmt = new SQLiteQuery(con, "INSERT INTO promotions (id, title, starts_at, ends_at, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");
			for (int i = 0; i < objs.Length; i++) {
				BasePromotions obj = objs[i];
				// Deleting by id before inserting replaces the row; when one id appears twice in
				// the array, the later object wins.
				delStmt.Bind(obj.Id());
				delStmt.Step();
				delStmt.Reset();
				delStmt.ClearBindings();

		        insStmt.Bind(obj.Id());
		        insStmt.Bind(obj.Title());
		        insStmt.Bind(obj.StartsAt());
		        insStmt.Bind(obj.EndsAt());
		        insStmt.Bind(obj.CreatedAt());
		        insStmt.Bind(obj.UpdatedAt());

				insStmt.Step();
				insStmt.Reset();
				insStmt.ClearBindings();
				
				// Runs once per written object, so five objects give five calls.
				if (progless != null) {
					progless();
				}
			}
			delStmt.Release();
			insStmt.Release();
			
			// A single commit covers every row, so a failure on any row rolls back the whole
			// batch.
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
	
	public static void DoDelete(BasePromotions obj, SQLiteConnection con = null)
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
			// Removes only the table row; BasePromotions.Delete removes the cache entry.
			string sql = "DELETE FROM promotions WHERE id = ?";
			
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
			// Empties the table but leaves cached objects and the cached RetrieveAll id array in
			// place.
			string sql = "DELETE FROM promotions";
			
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
