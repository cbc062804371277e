/*
 * Reads and writes store_coin_products rows for StoreCoinProducts entities over SQLite, keeping an
 * EntityCache in front of primary-key reads. Every method takes an optional connection. Without
 * one, it borrows a connection from DataBaseManager and closes it again. With one, it leaves
 * closing to the caller so several operations can share a transaction. Key lookups check the cache
 * first and store what the database returns, RetrieveAll also caches the full id list, and the
 * WithoutCache variants go straight to the table. Write methods run inside
 * BeginTransaction/Commit, roll back and rethrow on any exception, and leave the cache unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class BaseStoreCoinProductsPeer : EntityPeerBase<StoreCoinProducts>
{
    public BaseStoreCoinProductsPeer () : base ()
    {
    }

    /// <summary>
    /// A cached instance is returned without any query. On a miss the row is loaded and cached
    /// under pk, but an id with no row is not cached and is queried again next time.
    /// </summary>
    public static StoreCoinProducts RetrieveByPK (ulong pk, SQLiteConnection con = null)
    {
        StoreCoinProducts obj = EntityCache.EntityForKey<StoreCoinProducts> (pk);
        if (obj == null) {
            obj = RetrieveByPKWithoutCache (pk, con);
            if (obj != null) {
                EntityCache.SetEntityForKey<StoreCoinProducts> (obj, pk);
            }
        }
        return obj;
    }

    public static StoreCoinProducts RetrieveByPKWithoutCache (ulong pk, SQLiteConnection con = null)
    {
        // is_open marks a connection this method obtained and so must close; a passed-in
        // connection stays open.
        bool is_open = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            is_open = true;
        }
        StoreCoinProducts obj = null;
        // LIMIT 1 with the bound id selects at most one row; RetrieveByPK reads a null result as
        // no row.
        SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM store_coin_products WHERE id = ? LIMIT 1 ;");
        qr.Bind (pk);
        obj = Fetch (qr);
        qr.Release ();
        if (is_open) {
            con.Close ();
        }
        return obj;
    }

    public static List<StoreCoinProducts> RetrieveByPKs (ulong[] pks, SQLiteConnection con = null)
    {
        // Null or empty input returns an empty list with no connection used.
        if (pks == null || pks.Length <= 0)
            return new List<StoreCoinProducts> ();
        List<StoreCoinProducts> ret = new List<StoreCoinProducts> ();
        List<ulong> no_cache_pks = new List<ulong> ();
        // Hits go into ret in the order of pks; misses are gathered for one batched query.
        foreach (ulong pk in pks) {
            StoreCoinProducts itm = EntityCache.EntityForKey<StoreCoinProducts> (pk);
            if (itm != null)
                ret.Add (itm);
            else
                no_cache_pks.Add (pk);
        }
        // Database results follow all cache hits, so the list is not in pks order. When every key
        // was a hit, the empty miss array makes the call return at once without a query.
        List<StoreCoinProducts> retNoCached = RetrieveByPKsWithoutCache (no_cache_pks.ToArray (), con);
        ret.AddRange (retNoCached);
        // Fetched rows are cached under their own Id; a requested id with no row is left out of
        // both the result and the cache.
        foreach (StoreCoinProducts v in retNoCached) {
            EntityCache.SetEntityForKey<StoreCoinProducts> (v, v.Id ());
        }
        return ret;
    }

    public static List<StoreCoinProducts> RetrieveByPKsWithoutCache (ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0)
            return new List<StoreCoinProducts> ();
        bool is_open = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            is_open = true;
        }
    
        string[] strPks;
        // Each ulong becomes decimal digits only, so joining with commas forms a valid IN list;
        // for example, {12, 40, 41} gives id IN (12,40,41).
        strPks = Array.ConvertAll<ulong, string> (pks, i => {
            return i.ToString ();
        });
    
        // A key repeated in pks matches its row once, so the result can hold fewer items than pks.
        SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM store_coin_products WHERE " + "id IN (" + string.Join (",", strPks) + ") ;");
        List<StoreCoinProducts> ret = FetchAll (qr);
        qr.Release ();
        qr = null;
    
        if (is_open)
            con.Close ();
        return ret;
    }

    /// <summary>
    /// Returns all rows sorted by id. The id list is read once and cached under
    /// RETRIEVE_ALL_CACHE_KEY, after which only RetrieveByPKs is used.
    /// </summary>
    public static List<StoreCoinProducts> RetrieveAll (SQLiteConnection con = null)
    {
        ulong[] pks = EntityCache.PrimaryKeyArrayForKey<StoreCoinProducts> (RETRIEVE_ALL_CACHE_KEY);
        // Null means nothing is cached. An empty table caches an empty array, which is not null,
        // so later calls skip the id query and return an empty list.
        if (pks == null) {
            bool is_open = false;
            if (con == null) {
                con = DataBaseManager.Instance.GetConnection ();
                is_open = true;
            }
            List<ulong> arrPk = new List<ulong> ();
            SQLiteQuery qrPk = new SQLiteQuery (con, "SELECT id FROM store_coin_products ;");
            while (qrPk.Step ()) {
                arrPk.Add ((ulong)qrPk.GetLongInteger ("id"));
            }
            qrPk.Release ();
            qrPk = null;
            pks = arrPk.ToArray ();
            // The cached list is a snapshot and is not extended by the insert or upsert methods
            // below.
            EntityCache.SetPrimaryKeyArrayForKey<StoreCoinProducts> (pks, RETRIEVE_ALL_CACHE_KEY);
            if (is_open) {
                con.Close ();
                // con is set to null once closed so that RetrieveByPKs obtains a fresh connection
                // rather than the closed one.
                con = null;
            }
        }
        List<StoreCoinProducts> ret = RetrieveByPKs (pks, con);
        // Needed because RetrieveByPKs returns cached entities ahead of newly fetched ones.
        ret.Sort ((a, b) => {
            return a.Id ().CompareTo (b.Id ());
        });
        return ret;
    }

    /// <summary>
    /// Orders by id in SQL and neither reads nor writes EntityCache.
    /// </summary>
    public static List<StoreCoinProducts> RetrieveAllWithoutCache (SQLiteConnection con = null)
    {
        bool is_open = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            is_open = true;
        }
        SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM store_coin_products " + "ORDER BY id ;");
        List<StoreCoinProducts> ret = FetchAll (qr);
        qr.Release ();
        qr = null;
        if (is_open)
            con.Close ();
        return ret;
    }

    public static void DoInsert (BaseStoreCoinProducts obj, SQLiteConnection con = null)
    {
        bool is_open = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            is_open = true;
        }
        con.BeginTransaction ();
        try {
            // A plain INSERT adds the row and leaves EntityCache as it was.
            SQLiteQuery qr = new SQLiteQuery (con, "INSERT INTO store_coin_products (" + "id, " + "product_id, " + "platform, " + "quantity, " + "service_quantity, " + "name, " + "description, " + "limited_number, " + "starts_at, " + "ends_at, " + "deleted, " + "created_at, " + "updated_at) " + "VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
            // Bind order must match the thirteen listed columns. ProductId, Name and Description
            // give an empty string in place of null, StartsAt and EndsAt pass a nullable long, and
            // Deleted passes a bool.
            qr.Bind (obj.Id ());
            qr.Bind (obj.ProductId ());
            qr.Bind (obj.Platform ());
            qr.Bind (obj.Quantity ());
            qr.Bind (obj.ServiceQuantity ());
            qr.Bind (obj.Name ());
            qr.Bind (obj.Description ());
            qr.Bind (obj.LimitedNumber ());
            qr.Bind (obj.StartsAt ());
            qr.Bind (obj.EndsAt ());
            qr.Bind (obj.Deleted ());
            qr.Bind (obj.CreatedAt ());
            qr.Bind (obj.UpdatedAt ());
            qr.Step ();
            qr.Release ();
            con.Commit ();
        } catch (Exception e) {
            // On any exception the transaction is rolled back, an owned connection is closed with
            // Close(true), and the same exception object is rethrown.
            con.RollBack ();
            if (is_open) {
                con.Close (true);
            }
            throw e;
        }
        if (is_open) {
            con.Close ();
        }
    }

    public static void DoUpdate (BaseStoreCoinProducts obj, SQLiteConnection con = null)
    {
        bool is_open = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            is_open = true;
        }
        con.BeginTransaction ();
        try {
            SQLiteQuery qr = new SQLiteQuery (con, "UPDATE store_coin_products SET " + "product_id = ?, " + "platform = ?, " + "quantity = ?, " + "service_quantity = ?, " + "name = ?, " + "description = ?, " + "limited_number = ?, " + "starts_at = ?, " + "ends_at = ?, " + "deleted = ?, " + "created_at = ?, " + "updated_at = ? " + "WHERE id = ?");
            qr.Bind (obj.ProductId ());
            qr.Bind (obj.Platform ());
            qr.Bind (obj.Quantity ());
            qr.Bind (obj.ServiceQuantity ());
            qr.Bind (obj.Name ());
            qr.Bind (obj.Description ());
            qr.Bind (obj.LimitedNumber ());
            qr.Bind (obj.StartsAt ());
            qr.Bind (obj.EndsAt ());
            qr.Bind (obj.Deleted ());
            qr.Bind (obj.CreatedAt ());
            qr.Bind (obj.UpdatedAt ());
            // id is bound last because its placeholder sits in the WHERE clause after the twelve
            // SET values, so a changed id on the object targets the row with the new id.
            qr.Bind (obj.Id ());
            qr.Step ();
            qr.Release ();
            con.Commit ();
        } catch (Exception e) {
            con.RollBack ();
            if (is_open) {
                con.Close (true);
            }
            throw e;
        }
        if (is_open) {
            con.Close ();
        }
    }

    public static void DoUpsert (BaseStoreCoinProducts obj, SQLiteConnection con = null)
    {
        bool is_open = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            is_open = true;
        }
        con.BeginTransaction ();
        try {
            // With INSERT OR REPLACE, SQLite deletes a row that violates a uniqueness constraint
            // and inserts the new one, so every column is overwritten.
            SQLiteQuery qr = new SQLiteQuery (con, "INSERT OR REPLACE INTO store_coin_products (" + "id, " + "product_id, " + "platform, " + "quantity, " + "service_quantity, " + "name, " + "description, " + "limited_number, " + "starts_at, " + "ends_at, " + "deleted, " + "created_at, " + "updated_at) " + "VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
            qr.Bind (obj.Id ());
            qr.Bind (obj.ProductId ());
            qr.Bind (obj.Platform ());
            qr.Bind (obj.Quantity ());
            qr.Bind (obj.ServiceQuantity ());
            qr.Bind (obj.Name ());
            qr.Bind (obj.Description ());
            qr.Bind (obj.LimitedNumber ());
            qr.Bind (obj.StartsAt ());
            qr.Bind (obj.EndsAt ());
            qr.Bind (obj.Deleted ());
            qr.Bind (obj.CreatedAt ());
            qr.Bind (obj.UpdatedAt ());
            qr.Step ();
            qr.Release ();
            con.Commit ();
        } catch (Exception e) {
            con.RollBack ();
            if (is_open) {
                con.Close (true);
            }
            throw e;
        }
        if (is_open) {
            con.Close ();
        }
    }

    /// <summary>
    /// Upserts an array inside a single transaction, so an exception leaves none of the elements
    /// written.
    /// </summary>
    public static void DoUpsert (BaseStoreCoinProducts[] objs, SQLiteConnection con = null, Action progless = null)
    {
        // Returns before opening a connection when there is nothing to write.
        if (objs == null || objs.Length <= 0)
            return;
        bool is_open = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            is_open = true;
        }
        con.BeginTransaction ();
        try {
            // Both statements are prepared once; Reset and ClearBindings after each Step make them
            // ready for the next element.
            SQLiteQuery qrDel = new SQLiteQuery (con, "DELETE FROM store_coin_products " + "WHERE id = ?");
            SQLiteQuery qr = new SQLiteQuery (con, "INSERT INTO store_coin_products (" + "id, " + "product_id, " + "platform, " + "quantity, " + "service_quantity, " + "name, " + "description, " + "limited_number, " + "starts_at, " + "ends_at, " + "deleted, " + "created_at, " + "updated_at) " + "VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
            int cnt = objs.Length;
            for (int i = 0; i < cnt; i++) {
                BaseStoreCoinProducts obj = objs [i];
                // Deleting the id before inserting it replaces an existing row and adds a missing
                // one. With the same id twice in objs, the second element's values remain.
                qrDel.Bind (obj.Id ());
                qrDel.Step ();
                qrDel.Reset ();
                qrDel.ClearBindings ();
                qr.Bind (obj.Id ());
                qr.Bind (obj.ProductId ());
                qr.Bind (obj.Platform ());
                qr.Bind (obj.Quantity ());
                qr.Bind (obj.ServiceQuantity ());
                qr.Bind (obj.Name ());
                qr.Bind (obj.Description ());
                qr.Bind (obj.LimitedNumber ());
                qr.Bind (obj.StartsAt ());
                qr.Bind (obj.EndsAt ());
                qr.Bind (obj.Deleted ());
                qr.Bind (obj.CreatedAt ());
                qr.Bind (obj.UpdatedAt ());
                qr.Step ();
                qr.Reset ();
                qr.ClearBindings ();
                // progless is invoked once per element after its insert, so a caller can count the
                // calls against objs.Length to show progress.
                if (progless != null) {
                    progless ();
                }
            }
            qrDel.Release ();
            qr.Release ();
            con.Commit ();
        } catch (Exception e) {
            con.RollBack ();
            if (is_open) {
                con.Close (true);
            }
            throw e;
        }
        if (is_open) {
            con.Close ();
        }
    }

    /// <summary>
    /// Removes the row by id only. BaseStoreCoinProducts.Delete also drops the cached entity; this
    /// method does not.
    /// </summary>
    public static void DoDelete (BaseStoreCoinProducts obj, SQLiteConnection con = null)
    {
        bool is_open = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            is_open = true;
        }
        con.BeginTransaction ();
        try {
            SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM store_coin_products WHERE id = ?");
            qr.Bind (obj.Id ());
            qr.Step ();
            qr.Release ();
            con.Commit ();
        } catch (Exception e) {
            con.RollBack ();
            if (is_open) {
                con.Close (true);
            }
            throw e;
        }
        if (is_open) {
            con.Close ();
        }
    }

    /// <summary>
    /// Deletes every row in one statement; cached entities and the RetrieveAll id list are left in
    /// place.
    /// </summary>
    public static void DoDeleteAll (SQLiteConnection con = null)
    {
        bool is_open = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            is_open = true;
        }
        con.BeginTransaction ();
        try {
            SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM store_coin_products");
            qr.Step ();
            qr.Release ();
            con.Commit ();
        } catch (Exception e) {
            con.RollBack ();
            if (is_open) {
                con.Close (true);
            }
            throw e;
        }
        if (is_open) {
            con.Close ();
        }
    }

}
