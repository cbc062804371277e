/*
 * Reads and writes rows of the purchased_itunes_coins table as PurchasedItunesCoins entities,
 * using static methods that all follow one pattern. When no connection is passed, a method opens
 * one from DataBaseManager and closes it itself; otherwise the caller keeps ownership. The cached
 * readers check EntityCache first and fall back to the WithoutCache readers, which run SQL and
 * build entities through the inherited Fetch and FetchAll; what they load is stored back in the
 * cache. RetrieveAll also caches the full id list under one key and rebuilds the entities from it
 * through RetrieveByPKs. Each write method wraps its statements in a transaction, rolls back and
 * rethrows on any exception, and leaves EntityCache untouched.
 */
using System;
using System.Collections.Generic;

public class BasePurchasedItunesCoinsPeer : EntityPeerBase<PurchasedItunesCoins> {

	public BasePurchasedItunesCoinsPeer()
	{
	}
	
	/*
	 * RetrieveByPK
     * 
     * proxy function
     * 
     * there is cache layer
     */
    public static PurchasedItunesCoins RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        // A cache hit returns with no query. A miss queries by id and caches the result only when
        // a row was found, so an id with no row is queried again on every call.
        PurchasedItunesCoins ret = EntityCache.EntityForKey<PurchasedItunesCoins>(pk);
        if (ret == null) {
            ret = RetrieveByPKWithoutCache(pk, con);
            if (ret != null) {
                EntityCache.SetEntityForKey<PurchasedItunesCoins>(ret, pk);
            }
        }
        return ret;
    }
	
	/*
	 * RetrieveByPKWithoutCache
	 * 
	 * return matching entry as PurchasedItunesCoins
	 */
	public static PurchasedItunesCoins RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
	{
		// shouldCloseConnection records that this method opened the connection itself, so only
		// that connection is closed at the end; a connection passed in by the caller stays open.
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldCloseConnection = true;
		}
		PurchasedItunesCoins result = null;
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM purchased_itunes_coins WHERE id = ? LIMIT 1 ;");
		// The one placeholder takes the key, and LIMIT 1 means Fetch sees at most one row.
		qr.Bind(pk);
		result = Fetch(qr);
		qr.Release();
		if (shouldCloseConnection) {
			con.Close(false);
		}
		return result;
	}
	
	/*
     * RetrieveByPKs
     * 
     * there is cache layer, use this if you frequently use
     */
    public static List<PurchasedItunesCoins> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0) {
            return new List<PurchasedItunesCoins>();
        }
        // Cached hits come first in the order of pks, followed by the rows the query returns. For
        // pks {5, 7, 9} with only 7 cached, the list starts with 7 and then holds 5 and 9 in query
        // order. Ids without a row are left out. An id repeated in pks gives two entries if it is
        // cached but one if it is fetched, because IN matches each row once.
        List<PurchasedItunesCoins> result = new List<PurchasedItunesCoins>();
        List<ulong> idsToFetch = new List<ulong>();
        foreach(ulong pk in pks) {
            PurchasedItunesCoins cached = EntityCache.EntityForKey<PurchasedItunesCoins>(pk);
            if (cached != null) {
                result.Add(cached);
            } else {
                idsToFetch.Add(pk);
            }
        }
        // When every id was cached, idsToFetch is empty and RetrieveByPKsWithoutCache returns an
        // empty list without opening a connection.
        List<PurchasedItunesCoins> fetched = RetrieveByPKsWithoutCache(idsToFetch.ToArray(), con);
        result.AddRange(fetched);
        foreach (PurchasedItunesCoins itm in fetched) {
            // Fetched items are cached under their own Id(), which is the same key RetrieveByPK
            // looks up.
            EntityCache.SetEntityForKey<PurchasedItunesCoins>(itm, itm.Id());
        }
        return result;
    }
	
	/*
	 * RetrieveByPKsWithoutCache
	 * 
	 * return matching entries as List<PurchasedItunesCoins>
	 * 
	 * if you would like more flexble query, please write custom query and Fetch function
	 */
	public static List<PurchasedItunesCoins> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0) {
            return new List<PurchasedItunesCoins>();
        }
        bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldCloseConnection = true;
		}
		// Ids are written into the SQL text as decimal digits instead of being bound, so {3, 8}
		// gives "WHERE id IN (3,8)". ulong.ToString produces only digits.
		string[] quotedStrPks = Array.ConvertAll<ulong, string>(pks, delegate(ulong i) { return i.ToString(); });
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM purchased_itunes_coins WHERE id IN (" + String.Join(",", quotedStrPks) + ") ;");
		List<PurchasedItunesCoins> results = FetchAll(qr);
		qr.Release();
        qr = null;
		if (shouldCloseConnection) {
			con.Close(false);
		}
		return results;
	}
    
    /*
     * RetrieveAll
     * 
     * there is cache layer, use this if you frequently use
     */
    public static List<PurchasedItunesCoins> RetrieveAll(SQLiteConnection con = null)
    {
        // The id list is cached under a single key, so rows added later are not seen
        // until that cache entry changes.
        ulong[] pks = EntityCache.PrimaryKeyArrayForKey<PurchasedItunesCoins>(RETRIEVE_ALL_CACHE_KEY);
        // On a miss only the ids are loaded, not whole rows. The entities are then resolved
        // through RetrieveByPKs, so entities already in the cache are reused.
        if (pks == null) {
            bool shouldCloseConnection = false;
            if (con == null) {
                con = DataBaseManager.Instance.GetConnection();
                shouldCloseConnection = true;
            }
            List<ulong> innerPks = new List<ulong>();
            SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM purchased_itunes_coins ;");
            while (qr.Step()) {
                // The column is read as a long and cast, so a stored negative id would wrap to a
                // large ulong.
                innerPks.Add((ulong)qr.GetLongInteger("id"));
            }
            qr.Release();
            qr = null;
            
            pks = innerPks.ToArray();
            EntityCache.SetPrimaryKeyArrayForKey<PurchasedItunesCoins>(pks, RETRIEVE_ALL_CACHE_KEY);
            if (shouldCloseConnection) {
                con.Close(false);
                // con is set to null after closing so that RetrieveByPKs below gets a null
                // connection and opens its own, instead of receiving the one just closed.
                con = null;
            }
        }
        List<PurchasedItunesCoins> ret = RetrieveByPKs(pks, con);
        // The sort is needed because RetrieveByPKs puts cached hits ahead of fetched rows.
        ret.Sort(delegate(PurchasedItunesCoins a, PurchasedItunesCoins b) { return a.Id().CompareTo(b.Id()); }); // order by id ASC
        return ret;
    }
	
	/*
	 * RetrieveAllWithoutCache
	 * 
	 * return all entries as List<PurchasedItunesCoins>
	 * 
	 * if you would like more flexble query, please write custom query and Fetch function
	 */
	public static List<PurchasedItunesCoins> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldCloseConnection = true;
		}
		// Unlike RetrieveAll, this reads every column in one query, orders by id in SQL, and never
		// reads or fills the cache.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM purchased_itunes_coins ORDER BY id ;");
		List<PurchasedItunesCoins> result = FetchAll(qr);
		qr.Release();
        qr = null;
		if (shouldCloseConnection) {
			con.Close(false);
		}
		return result;
	}
	
    public static void DoInsert(BasePurchasedItunesCoins obj, SQLiteConnection con = null)
    {
        bool shouldCloseConnection = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        con.BeginTransaction();
        try {
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO purchased_itunes_coins (id, player_id, transaction_id, product_id, purchased_quantity, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
            // Placeholders are filled by position, so this Bind order must match the column list
            // in the INSERT above.
            qr.Bind(obj.Id());
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.TransactionId());
            qr.Bind(obj.ProductId());
            qr.Bind(obj.PurchasedQuantity());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            qr.Step();
            qr.Release();
            con.Commit();
		} catch (System.Exception e) {
			// On failure the transaction is rolled back, a connection this method opened is closed
			// with true instead of false, and the exception goes back to the caller.
			con.RollBack();
			if (shouldCloseConnection) {
				con.Close(true);
			}
			throw e;
		}
		if (shouldCloseConnection) {
			con.Close(false);
		}
    }
    
    public static void DoUpdate(BasePurchasedItunesCoins obj, SQLiteConnection con = null)
    {
        bool shouldCloseConnection = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        con.BeginTransaction();
        try {
            // Id is bound last because its placeholder sits in the WHERE clause after the six SET
            // columns. If no row has that id, no row changes.
            SQLiteQuery qr = new SQLiteQuery(con, "UPDATE purchased_itunes_coins SET player_id = ?, transaction_id = ?, product_id = ?, purchased_quantity = ?, created_at = ?, updated_at = ? WHERE id = ?");
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.TransactionId());
            qr.Bind(obj.ProductId());
            qr.Bind(obj.PurchasedQuantity());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            qr.Bind(obj.Id());
            qr.Step();
            qr.Release();
            con.Commit();
		} catch (System.Exception e) {
			con.RollBack();
			if (shouldCloseConnection) {
				con.Close(true);
			}
			throw e;
		}
		if (shouldCloseConnection) {
			con.Close(false);
		}
    }
    
	public static void DoUpsert(BasePurchasedItunesCoins obj, SQLiteConnection con = null)
    {
        bool shouldCloseConnection = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        con.BeginTransaction();
        try {
            // INSERT OR REPLACE lets SQLite remove an existing row that conflicts on a primary or
            // unique key before inserting, so this works whether or not the row is already there.
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT OR REPLACE INTO purchased_itunes_coins (id, player_id, transaction_id, product_id, purchased_quantity, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
            qr.Bind(obj.Id());
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.TransactionId());
            qr.Bind(obj.ProductId());
            qr.Bind(obj.PurchasedQuantity());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            qr.Step();
            qr.Release();
            con.Commit();
		} catch (System.Exception e) {
			con.RollBack();
			if (shouldCloseConnection) {
				con.Close(true);
			}
			throw e;
		}
		if (shouldCloseConnection) {
			con.Close(false);
		}
    }
    
    public static void DoUpsert(BasePurchasedItunesCoins[] objs, SQLiteConnection con = null, Action progless = null)
    {
        // A null or empty array returns before any connection is opened.
        if (objs == null || objs.Length <= 0) {
            return ;
        }
        bool shouldCloseConnection = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        con.BeginTransaction();
        try {
            // Each statement is prepared once and reused for every object. All objects share one
            // transaction, so a failure on any of them also rolls back the rows already written in
            // this call.
            SQLiteQuery qrDel = new SQLiteQuery(con, "DELETE FROM purchased_itunes_coins WHERE id = ?");
            SQLiteQuery qrUpsert = new SQLiteQuery(con, "INSERT INTO purchased_itunes_coins (id, player_id, transaction_id, product_id, purchased_quantity, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
            for (int i = 0; i < objs.Length; ++i) {
                BasePurchasedItunesCoins obj = objs[i];
                // Delete
                qrDel.Bind(obj.Id());
                qrDel.Step();
                // Reset and ClearBindings prepare the statement to be run again with the next
                // object's values.
                qrDel.Reset();
                qrDel.ClearBindings();
                // (Re)Insert
                qrUpsert.Bind(obj.Id());
                qrUpsert.Bind(obj.PlayerId());
                qrUpsert.Bind(obj.TransactionId());
                qrUpsert.Bind(obj.ProductId());
                qrUpsert.Bind(obj.PurchasedQuantity());
                qrUpsert.Bind(obj.CreatedAt());
                qrUpsert.Bind(obj.UpdatedAt());
                qrUpsert.Step();
                qrUpsert.Reset();
                qrUpsert.ClearBindings();
                // The callback runs once per object after its row is written and before the
                // commit, so for 40 objects it is called 40 times.
                if (progless != null) {
                    progless();
                }
            }
            qrDel.Release();
            qrUpsert.Release();
            con.Commit();
		} catch (System.Exception e) {
			con.RollBack();
			if (shouldCloseConnection) {
				con.Close(true);
			}
			throw e;
		}
		if (shouldCloseConnection) {
			con.Close(false);
		}
    }
	
	public static void DoDelete(BasePurchasedItunesCoins obj, SQLiteConnection con = null)
    {
        bool shouldCloseConnection = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        con.BeginTransaction();
        try {
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM purchased_itunes_coins WHERE id = ?");
            // Only the id is read from obj; its other fields play no part in the delete.
            qr.Bind(obj.Id());
            qr.Step();
            qr.Release();
            con.Commit();
		} catch (System.Exception e) {
			con.RollBack();
			if (shouldCloseConnection) {
				con.Close(true);
			}
			throw e;
		}
		if (shouldCloseConnection) {
			con.Close(false);
		}
    }
    
    public static void DoDeleteAll(SQLiteConnection con = null)
    {
        bool shouldCloseConnection = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        con.BeginTransaction();
        try {
            // With no WHERE clause every row is removed, while the cached id list and cached
            // entities stay in EntityCache.
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM purchased_itunes_coins");
            qr.Step();
            qr.Release();
            con.Commit();
		} catch (System.Exception e) {
			con.RollBack();
			if (shouldCloseConnection) {
				con.Close(true);
			}
			throw e;
		}
		if (shouldCloseConnection) {
			con.Close(false);
		}
    }
	
}
