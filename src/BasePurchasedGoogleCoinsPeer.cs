/*
 * Static data access for the purchased_google_coins table, used by the entity class. Primary-key
 * lookups first consult EntityCache, query the database only for misses, and then store the
 * fetched rows in the cache, while the WithoutCache variants always query. The write methods bind
 * the entity's getters to positional parameters in column order and run inside their own
 * transaction, committing or rolling back and rethrowing. Any method given no connection gets one
 * from DataBaseManager and closes it itself; a connection that is passed in is left open for the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class BasePurchasedGoogleCoinsPeer : EntityPeerBase<PurchasedGoogleCoins>
{
    /// <summary>
    /// A cache hit returns without using the connection; a miss that finds no row returns null and
    /// caches nothing.
    /// </summary>
    public static PurchasedGoogleCoins RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        PurchasedGoogleCoins ret = EntityCache.EntityForKey<PurchasedGoogleCoins> (pk);
        if (ret == null) {
            ret = RetrieveByPKWithoutCache (pk, con);
            if (ret != null) {
                EntityCache.SetEntityForKey<PurchasedGoogleCoins> (ret, pk);
            }
        }
        return ret;
    }
    public static PurchasedGoogleCoins RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
    {
        bool shouldClose = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            shouldClose = true;
        }
        PurchasedGoogleCoins ret = null;
        SQLiteQuery qry = new SQLiteQuery (con, "SELECT * FROM purchased_google_coins WHERE id = ? LIMIT 1 ;");
        // The key is bound as a parameter instead of being written into the SQL text.
        qry.Bind(pk);
        ret = PurchasedGoogleCoinsPeer.Fetch (qry);
        qry.Release ();
        if (shouldClose) {
            con.Close ();
        }
        return ret;
    }
    public static List<PurchasedGoogleCoins> RetrieveByPKs (ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0) {
            return new List<PurchasedGoogleCoins> ();
        }
        // Result order is cache hits first, in input order, then database rows in the order the
        // query returns them. Example: pks {5, 3, 9} with only 3 cached gives 3, then the rows for
        // 5 and 9. A duplicate key that hits the cache is added once per occurrence, while
        // duplicate misses come back as one row each from the IN query.
        List<PurchasedGoogleCoins> ret = new List<PurchasedGoogleCoins>();
        List<ulong> newPks = new List<ulong> ();
        foreach (ulong pk in pks)
        {
            PurchasedGoogleCoins foundObj = EntityCache.EntityForKey<PurchasedGoogleCoins> (pk);
            if (foundObj != null) {
                ret.Add (foundObj);
            } else {
                newPks.Add(pk);
            }
        }
        // When every key hits the cache, newPks is empty and the call returns an empty list
        // without opening a connection.
        List<PurchasedGoogleCoins> newRet = RetrieveByPKsWithoutCache(newPks.ToArray(), con);
        ret.AddRange (newRet);
        foreach (PurchasedGoogleCoins newItem in newRet)
        {
            EntityCache.SetEntityForKey<PurchasedGoogleCoins> (newItem, newItem.Id ());    
        }
        return ret;
    }
    public static List<PurchasedGoogleCoins> RetrieveByPKsWithoutCache (ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0) {
            return new List<PurchasedGoogleCoins> ();
        }
        bool shouldClose = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            shouldClose = true;
        }
        // The keys are unsigned integers, so their decimal strings are joined straight into the IN
        // list; {5, 9} becomes "id IN (5,9)". A key that is not in the table yields no row.
        string[] strs = Array.ConvertAll(pks, i => i.ToString());
        SQLiteQuery qry = new SQLiteQuery (con, "SELECT * FROM purchased_google_coins WHERE id IN (" + string.Join (",", strs) + ") ;");
        List<PurchasedGoogleCoins> ret = PurchasedGoogleCoinsPeer.FetchAll (qry);
        qry.Release ();
        qry = null;
        if (shouldClose) {
            con.Close ();
        }
        return ret;
    }
    public static List<PurchasedGoogleCoins> RetrieveAll(SQLiteConnection con = null)
    {
        // The id list for the whole table is cached under RETRIEVE_ALL_CACHE_KEY, and the table is
        // scanned only when that entry is absent.
        ulong[] pks = EntityCache.PrimaryKeyArrayForKey<PurchasedGoogleCoins> (BasePurchasedGoogleCoinsPeer.RETRIEVE_ALL_CACHE_KEY);
        if (pks == null) {
            bool shouldClose = false;
            if (con == null) {
                con = DataBaseManager.Instance.GetConnection ();
                shouldClose = true;
            }
            List<ulong> retPks = new List<ulong>();
            // Only ids are read here; full rows come through RetrieveByPKs so entities already
            // cached are reused.
            SQLiteQuery qry = new SQLiteQuery(con, "SELECT id FROM purchased_google_coins ;");
            while(qry.Step()) {
                retPks.Add((ulong)qry.GetLongInteger("id"));
            }
            qry.Release ();
            qry = null;
            pks = retPks.ToArray ();
            EntityCache.SetPrimaryKeyArrayForKey<PurchasedGoogleCoins> (pks, BasePurchasedGoogleCoinsPeer.RETRIEVE_ALL_CACHE_KEY);
            if (shouldClose) {
                // con is cleared after closing so that RetrieveByPKs below gets a new connection
                // instead of the closed one.
                con.Close ();
                con = null;
            }
        }
        List<PurchasedGoogleCoins> ret = RetrieveByPKs(pks, con);
        // Sorting by id gives a fixed order, since RetrieveByPKs puts cache hits before fetched
        // rows.
        ret.Sort( 
                        
                             (PurchasedGoogleCoins a, PurchasedGoogleCoins b) => 
                             {                                 
                                return (a.Id().CompareTo(b.Id()));                 
                             }
             
                     );
        return ret;
    }
    public static List<PurchasedGoogleCoins> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        bool shouldClose = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            shouldClose = true;
        }
        // ORDER BY id gives the same ordering as RetrieveAll.
        SQLiteQuery qry = new SQLiteQuery (con, "SELECT * FROM purchased_google_coins ORDER BY id ;");
        List<PurchasedGoogleCoins> ret = PurchasedGoogleCoinsPeer.FetchAll (qry);
        qry.Release ();
        qry = null;
        if (shouldClose) {
            con.Close ();
        }
        return ret;
    }
    public static void DoInsert (BasePurchasedGoogleCoins obj, SQLiteConnection con = null)
    {
		bool shouldClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection ();
			shouldClose = true;
		}
		
		con.BeginTransaction();
		try
		{
			// Parameters are bound in the order of the column list, so Id has to come first here.
			string sql = @"INSERT INTO purchased_google_coins (id, player_id, order_id, product_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";
			SQLiteQuery qry = new SQLiteQuery(con, sql);
			
			qry.Bind(obj.Id());
			qry.Bind(obj.PlayerId());
			qry.Bind(obj.OrderId());
			qry.Bind(obj.ProductId());
			qry.Bind(obj.CreatedAt());
			qry.Bind(obj.UpdatedAt());
			
			qry.Step();
			qry.Release();

            con.Commit();
        }
        catch (Exception e)
        {
			con.RollBack();
			if (shouldClose) {
				con.Close(true);
			}
            throw e;
        }
		if (shouldClose) {
			con.Close();
		}
	}
	public static void DoUpdate(BasePurchasedGoogleCoins obj, SQLiteConnection con = null)
    {
		bool shouldClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection ();
			shouldClose = true;
		}
		
		con.BeginTransaction();
		try
		{
			// Here the id is bound last because it fills the WHERE placeholder that follows the
			// five SET values.
			string sql = @"UPDATE purchased_google_coins SET player_id = ?, order_id = ?, product_id = ?, created_at = ?, updated_at = ? WHERE id = ?";
			SQLiteQuery qry = new SQLiteQuery(con, sql);
			
			qry.Bind(obj.PlayerId());
			qry.Bind(obj.OrderId());
			qry.Bind(obj.ProductId());
			qry.Bind(obj.CreatedAt());
			qry.Bind(obj.UpdatedAt());
			qry.Bind(obj.Id());
			
			qry.Step();
			qry.Release();

			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (shouldClose) {
				con.Close(true);
			}
			throw e;
		}
		if (shouldClose) {
			con.Close();
		}
	}
	public static void DoUpsert (BasePurchasedGoogleCoins obj, SQLiteConnection con = null)
    {
		bool shouldClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection ();
			shouldClose = true;
		}
		
		con.BeginTransaction();
		try
		{
			// With INSERT OR REPLACE, SQLite deletes a row that would break a uniqueness
			// constraint and then inserts, so this works whether or not the row already exists.
			string sql = @"INSERT OR REPLACE INTO purchased_google_coins (id, player_id, order_id, product_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";
			SQLiteQuery qry = new SQLiteQuery(con, sql);
			
			qry.Bind(obj.Id());
			qry.Bind(obj.PlayerId());
			qry.Bind(obj.OrderId());
			qry.Bind(obj.ProductId());
			qry.Bind(obj.CreatedAt());
			qry.Bind(obj.UpdatedAt());
			
			qry.Step();
			qry.Release();
			
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (shouldClose) {
				con.Close(true);
			}
			throw e;
		}
		if (shouldClose) {
			con.Close();
		}
	}
	/// <summary>
	/// Batch form: each object's id is deleted and then inserted again with fresh values, all in
	/// one transaction, so either every row is written or none is. A null or empty array returns
	/// before any connection is opened, and progless, when given, is called once after each object.
	/// </summary>
	public static void DoUpsert (BasePurchasedGoogleCoins[] objs, SQLiteConnection con = null, System.Action progless = null)
	{
		if (objs == null || objs.Length <= 0) {
			return;
		}
		bool shouldClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection ();
			shouldClose = true;
        }
        
		con.BeginTransaction();
		try
		{
			string sqlDelete = @"DELETE FROM purchased_google_coins WHERE id = ?";
			// Both statements are prepared once and reused; Reset and ClearBindings after each
			// Step leave them ready for the next object's parameters.
			SQLiteQuery qryDelete = new SQLiteQuery(con, sqlDelete);
			
			string sqlInsert = @"INSERT INTO purchased_google_coins (id, player_id, order_id, product_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";
			SQLiteQuery qryInsert = new SQLiteQuery(con, sqlInsert);
			
			for (int i = 0; i < objs.Length; ++i) 
			{
				BasePurchasedGoogleCoins obj = objs[i];
				// Delete
				qryDelete.Bind(obj.Id());
				qryDelete.Step();
				qryDelete.Reset();
				qryDelete.ClearBindings();
				
				// Insert
				qryInsert.Bind(obj.Id());
				qryInsert.Bind(obj.PlayerId());
				qryInsert.Bind(obj.OrderId());
				qryInsert.Bind(obj.ProductId());
				qryInsert.Bind(obj.CreatedAt());
				qryInsert.Bind(obj.UpdatedAt());
				qryInsert.Step();
				qryInsert.Reset();
				qryInsert.ClearBindings();
                if (progless != null) {
                    progless();
				}
			}
			// The statements are released only after the loop, and on the exception path they are
			// not released before the rollback.
			qryDelete.Release();
			qryInsert.Release();
			
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (shouldClose) {
				con.Close(true);
			}
			throw e;
		}
		if (shouldClose) {
			con.Close();
		}
	}
	public static void DoDelete (BasePurchasedGoogleCoins obj, SQLiteConnection con = null)
	{
		bool shouldClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection ();
			shouldClose = true;
		}
		
		con.BeginTransaction();
		try
		{
			string sql = @"DELETE FROM purchased_google_coins WHERE id = ?";
			SQLiteQuery qry = new SQLiteQuery(con, sql);
			qry.Bind(obj.Id());
			qry.Step();
			qry.Release();
			
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (shouldClose) {
				con.Close(true);
			}
			throw e;
		}
		if (shouldClose) {
			con.Close();
		}
	}
	public static void DoDeleteAll (SQLiteConnection con = null)
	{
		bool shouldClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection ();
			shouldClose = true;
		}
		
		con.BeginTransaction();
		try
		{
			// With no WHERE clause every row is removed. This method does not touch EntityCache,
			// whereas the entity's Delete does remove its entry.
			string sql = @"DELETE FROM purchased_google_coins";
			SQLiteQuery qry = new SQLiteQuery(con, sql);
			qry.Step();
			qry.Release();
			
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (shouldClose) {
				con.Close(true);
			}
			throw e;
		}
		if (shouldClose) {
			con.Close();
		}
	}
}
