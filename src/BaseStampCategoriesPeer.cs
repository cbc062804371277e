/*
 * Reads and writes rows of the stamp_categories table for StampCategories entities over SQLite,
 * with an entity cache in front of the primary-key reads. Each method accepts an optional
 * connection. With none, it takes one from DataBaseManager and closes it before returning. With
 * one, it leaves that connection open so several calls can share a single transaction. Key lookups
 * check EntityCache first and store whatever the database returns, and RetrieveAll also caches the
 * full list of ids. Write methods wrap their statement in BeginTransaction/Commit, roll back and
 * rethrow on any exception, and leave the cache unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class BaseStampCategoriesPeer : EntityPeerBase<StampCategories>
{
    public BaseStampCategoriesPeer () : base ()
    {
    }

    /// <summary>
    /// Cache-first single lookup. A hit returns the cached instance without touching con. A miss
    /// queries the table and stores a non-null result under pk. A missing row is not cached, so
    /// asking again for an absent id queries the database again.
    /// </summary>
    public static StampCategories RetrieveByPK (ulong pk, SQLiteConnection con = null)
    {
        StampCategories obj = EntityCache.EntityForKey<StampCategories> (pk);
        if (obj == null) {
            obj = RetrieveByPKWithoutCache (pk, con);
            if (obj != null) {
                EntityCache.SetEntityForKey<StampCategories> (obj, pk);
            }
        }
        return obj;
    }

    /// <summary>
    /// Always queries the table and never reads or writes EntityCache.
    /// </summary>
    public static StampCategories RetrieveByPKWithoutCache (ulong pk, SQLiteConnection con = null)
    {
        // is_open records that this method obtained the connection itself and therefore must close
        // it; a connection passed by the caller is left open.
        bool is_open = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            is_open = true;
        }
        StampCategories obj = null;
        // The id is bound as a parameter and LIMIT 1 limits Fetch to at most one row; RetrieveByPK
        // treats a null result as no matching row.
        SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM stamp_categories WHERE id = ? LIMIT 1 ;");
        qr.Bind (pk);
        obj = Fetch (qr);
        qr.Release ();
        if (is_open) {
            con.Close ();
        }
        return obj;
    }

    public static List<StampCategories> RetrieveByPKs (ulong[] pks, SQLiteConnection con = null)
    {
        // Null or empty input returns an empty list without opening a connection.
        if (pks == null || pks.Length <= 0)
            return new List<StampCategories> ();
        List<StampCategories> ret = new List<StampCategories> ();
        List<ulong> no_cache_pks = new List<ulong> ();
        // Splits the keys into cache hits, added to ret in input order, and misses, collected for
        // one batched query.
        foreach (ulong pk in pks) {
            StampCategories itm = EntityCache.EntityForKey<StampCategories> (pk);
            if (itm != null)
                ret.Add (itm);
            else
                no_cache_pks.Add (pk);
        }
        // Misses are appended after all hits, so the result is not in pks order. For pks {5, 2, 9}
        // with only 9 cached, ret starts with 9, followed by whatever rows 5 and 2 produce. If
        // every key was cached, no_cache_pks is empty and the call returns without querying.
        List<StampCategories> retNoCached = RetrieveByPKsWithoutCache (no_cache_pks.ToArray (), con);
        ret.AddRange (retNoCached);
        // Fetched rows are cached by their own Id, so a key that matched no row is absent from
        // both the result and the cache.
        foreach (StampCategories v in retNoCached) {
            EntityCache.SetEntityForKey<StampCategories> (v, v.Id ());
        }
        return ret;
    }

    /// <summary>
    /// Builds a single IN query for all keys and bypasses EntityCache.
    /// </summary>
    public static List<StampCategories> RetrieveByPKsWithoutCache (ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0)
            return new List<StampCategories> ();
        bool is_open = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            is_open = true;
        }
    
        string[] strPks;
        // Keys are ulong, so each string holds only decimal digits and the joined list can go
        // straight into the SQL text; for {3, 7} the clause becomes id IN (3,7).
        strPks = Array.ConvertAll<ulong, string> (pks, i => {
            return i.ToString ();
        });
    
        // A key repeated in pks still matches its row once, so the result can be shorter than pks.
        SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM stamp_categories WHERE " + "id IN (" + string.Join (",", strPks) + ") ;");
        List<StampCategories> ret = FetchAll (qr);
        qr.Release ();
        qr = null;
    
        if (is_open)
            con.Close ();
        return ret;
    }

    /// <summary>
    /// Returns every row sorted by id. The id list is cached under RETRIEVE_ALL_CACHE_KEY, so later
    /// calls only go through RetrieveByPKs.
    /// </summary>
    public static List<StampCategories> RetrieveAll (SQLiteConnection con = null)
    {
        ulong[] pks = EntityCache.PrimaryKeyArrayForKey<StampCategories> (RETRIEVE_ALL_CACHE_KEY);
        // A null array means no list is cached yet. An empty table stores an empty array, which
        // counts as cached and makes later calls return an empty list.
        if (pks == null) {
            bool is_open = false;
            if (con == null) {
                con = DataBaseManager.Instance.GetConnection ();
                is_open = true;
            }
            List<ulong> arrPk = new List<ulong> ();
            SQLiteQuery qrPk = new SQLiteQuery (con, "SELECT id FROM stamp_categories ;");
            while (qrPk.Step ()) {
                arrPk.Add ((ulong)qrPk.GetLongInteger ("id"));
            }
            qrPk.Release ();
            qrPk = null;
            pks = arrPk.ToArray ();
            // The cached id list is a snapshot; rows written afterwards through this class's write
            // methods do not change it.
            EntityCache.SetPrimaryKeyArrayForKey<StampCategories> (pks, RETRIEVE_ALL_CACHE_KEY);
            if (is_open) {
                con.Close ();
                // Setting con to null after closing it makes RetrieveByPKs open its own connection
                // instead of reusing the closed one.
                con = null;
            }
        }
        List<StampCategories> ret = RetrieveByPKs (pks, con);
        // Sorting restores id order, since RetrieveByPKs puts cached entities ahead of freshly
        // fetched ones.
        ret.Sort ((a, b) => {
            return a.Id ().CompareTo (b.Id ());
        });
        return ret;
    }

    /// <summary>
    /// Lets SQL order the rows by id, and neither reads nor fills EntityCache.
    /// </summary>
    public static List<StampCategories> RetrieveAllWithoutCache (SQLiteConnection con = null)
    {
        bool is_open = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            is_open = true;
        }
        SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM stamp_categories " + "ORDER BY id ;");
        List<StampCategories> ret = FetchAll (qr);
        qr.Release ();
        qr = null;
        if (is_open)
            con.Close ();
        return ret;
    }

    /// <summary>
    /// Adds one row with a plain INSERT and leaves EntityCache as it was.
    /// </summary>
    public static void DoInsert (BaseStampCategories obj, SQLiteConnection con = null)
    {
        bool is_open = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            is_open = true;
        }
        con.BeginTransaction ();
        try {
            SQLiteQuery qr = new SQLiteQuery (con, "INSERT INTO stamp_categories (" + "id, " + "name, " + "count, " + "created_at, " + "updated_at) " + "VALUES (?, ?, ?, ?, ?)");
            // Bind calls fill the ? placeholders in sequence, so their order must follow the
            // column list id, name, count, created_at, updated_at.
            qr.Bind (obj.Id ());
            qr.Bind (obj.Name ());
            qr.Bind (obj.Count ());
            qr.Bind (obj.CreatedAt ());
            qr.Bind (obj.UpdatedAt ());
            qr.Step ();
            qr.Release ();
            con.Commit ();
        } catch (Exception e) {
            // Any failure rolls back, closes an owned connection with Close(true) rather than
            // Close(), and rethrows the same exception object to the caller.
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

    public static void DoUpdate (BaseStampCategories obj, SQLiteConnection con = null)
    {
        bool is_open = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            is_open = true;
        }
        con.BeginTransaction ();
        try {
            SQLiteQuery qr = new SQLiteQuery (con, "UPDATE stamp_categories SET " + "name = ?, " + "count = ?, " + "created_at = ?, " + "updated_at = ? " + "WHERE id = ?");
            qr.Bind (obj.Name ());
            qr.Bind (obj.Count ());
            qr.Bind (obj.CreatedAt ());
            qr.Bind (obj.UpdatedAt ());
            // id is bound last because it fills the WHERE placeholder after the four SET values.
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

    public static void DoUpsert (BaseStampCategories obj, SQLiteConnection con = null)
    {
        bool is_open = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            is_open = true;
        }
        con.BeginTransaction ();
        try {
            // With INSERT OR REPLACE, SQLite removes a row that conflicts on a uniqueness
            // constraint before inserting, so an existing row is overwritten whole.
            SQLiteQuery qr = new SQLiteQuery (con, "INSERT OR REPLACE INTO stamp_categories (" + "id, " + "name, " + "count, " + "created_at, " + "updated_at) " + "VALUES (?, ?, ?, ?, ?)");
            qr.Bind (obj.Id ());
            qr.Bind (obj.Name ());
            qr.Bind (obj.Count ());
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
    /// Writes many entities in one transaction, so on an exception none of them are committed.
    /// </summary>
    public static void DoUpsert (BaseStampCategories[] objs, SQLiteConnection con = null, Action progless = null)
    {
        // A null or empty array returns before any connection is opened.
        if (objs == null || objs.Length <= 0)
            return;
        bool is_open = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            is_open = true;
        }
        con.BeginTransaction ();
        try {
            // Both statements are built once and reused for every element; Reset and ClearBindings
            // after each Step prepare them for the next one.
            SQLiteQuery qrDel = new SQLiteQuery (con, "DELETE FROM stamp_categories " + "WHERE id = ?");
            SQLiteQuery qr = new SQLiteQuery (con, "INSERT INTO stamp_categories (" + "id, " + "name, " + "count, " + "created_at, " + "updated_at) " + "VALUES (?, ?, ?, ?, ?)");
            int cnt = objs.Length;
            for (int i = 0; i < cnt; i++) {
                BaseStampCategories obj = objs [i];
                // Each id is deleted first and then inserted, so an existing row is replaced and a
                // new id is added. If the array holds the same id twice, the later element's
                // values are what remain.
                qrDel.Bind (obj.Id ());
                qrDel.Step ();
                qrDel.Reset ();
                qrDel.ClearBindings ();
                qr.Bind (obj.Id ());
                qr.Bind (obj.Name ());
                qr.Bind (obj.Count ());
                qr.Bind (obj.CreatedAt ());
                qr.Bind (obj.UpdatedAt ());
                qr.Step ();
                qr.Reset ();
                qr.ClearBindings ();
                // progless runs once per element after its insert; for example, three elements
                // give three calls.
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
    /// Deletes by id only; removing the entity from EntityCache is left to the caller.
    /// </summary>
    public static void DoDelete (BaseStampCategories obj, SQLiteConnection con = null)
    {
        bool is_open = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            is_open = true;
        }
        con.BeginTransaction ();
        try {
            SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM stamp_categories WHERE id = ?");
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
    /// Empties the table; cached entities and the RetrieveAll id list are not cleared here.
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
            SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM stamp_categories");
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
