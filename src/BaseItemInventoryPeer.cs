/*
 * Maps ItemInventory entities to and from the item_inventory table. Single and batch lookups try
 * EntityCache first, load only the ids they missed, and cache what they load. RetrieveAll also
 * caches the table's full id list and rebuilds the entities from it. Inserts, updates, upserts and
 * deletes each run in their own transaction, which is rolled back and rethrown on failure. A
 * connection is closed only by the method that took it from DataBaseManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseItemInventoryPeer : EntityPeerBase<ItemInventory>
{
    /// <summary>
    /// Gives the decimal text of an id for the IN list; for example, ids 5 and 9 are joined as
    /// "5,9".
    /// </summary>
    static Converter<ulong, string> CONVERT_PK = delegate (ulong i) { return i.ToString(); };
    /// <summary>
    /// Compares ids in ascending order so that RetrieveAll returns a stable order however its rows
    /// were gathered.
    /// </summary>
    static Comparison<ItemInventory> SORT_BY_PK = delegate (ItemInventory a, ItemInventory b) { return a.Id().CompareTo(b.Id()); };
    /// <summary>
    /// Returns the cached instance whenever there is one, so later calls share that object; con is
    /// only used when the cache misses.
    /// </summary>
    public static ItemInventory RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        ItemInventory obj = EntityCache.EntityForKey<ItemInventory>(pk);

        if (obj == null)
        {
            obj = RetrieveByPKWithoutCache(pk, con);
            // A null result, meaning no row was found, is not cached, so each later call for that
            // id queries again.
            if (obj != null)
            {
                EntityCache.SetEntityForKey<ItemInventory>(obj, pk);
            }
        }

        return obj;
    }

    public static ItemInventory RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
    {
        // fromPool marks a connection this method opened; only such a connection is closed here,
        // and one passed in by the caller is left open.
        bool fromPool = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            fromPool = true;
        }

        ItemInventory obj = null;

        // The single placeholder takes the id, and LIMIT 1 leaves at most one row for Fetch to
        // read.
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM item_inventory WHERE id = ? LIMIT 1 ;");
        qr.Bind(pk);
        obj = EntityPeerBase<ItemInventory>.Fetch(qr);
        qr.Release();

        if (fromPool)
        {
            con.Close();
        }

        return obj;
    }

    /// <summary>
    /// Cache hits keep the order of pks, and rows loaded for the misses follow them in query order.
    /// An id with no row is dropped silently. A cached id listed twice is returned twice, but a
    /// missed id listed twice is loaded once.
    /// </summary>
    public static List<ItemInventory> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0)
        {
            return new List<ItemInventory>();
        }

        List<ItemInventory> ret = new List<ItemInventory>();
        List<ulong> missedPks = new List<ulong>();

        // Grab as many as possible out of the cache
        foreach (ulong i in pks)
        {
            ItemInventory obj = EntityCache.EntityForKey<ItemInventory>(i);

            if (obj != null)
            {
                ret.Add(obj);
            }
            else
            {
                missedPks.Add(i);
            }
        }

        // One query loads every miss. An empty miss list comes back empty without a connection
        // ever being taken.
        List<ItemInventory> missingObjs = BaseItemInventoryPeer.RetrieveByPKsWithoutCache(missedPks.ToArray(), con);
        ret.AddRange(missingObjs);

        // Add the missing objects to the cache
        foreach (ItemInventory i in missingObjs)
        {
            // Later calls for these ids are then answered from the cache.
            EntityCache.SetEntityForKey<ItemInventory>(i, i.Id());
        }

        return ret;
    }

    public static List<ItemInventory> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
    {
        // Null or empty input returns an empty list before any connection is taken.
        if (pks == null || pks.Length <= 0)
        {
            return new List<ItemInventory>();
        }

        bool fromPool = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            fromPool = true;
        }

        // The ids are written into the statement as text, so for ids 5 and 9 it becomes "... WHERE
        // id IN (5,9) ;".
        string[] query_pks = Array.ConvertAll(pks, CONVERT_PK);
        string joinedPKs = string.Join(",", query_pks);
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM item_inventory WHERE id IN (" + joinedPKs + ") ;");
        List<ItemInventory> ret = EntityPeerBase<ItemInventory>.FetchAll(qr);
        qr.Release();
        qr = null;

        if (fromPool)
        {
            con.Close();
        }

        return ret;
    }

    /// <summary>
    /// After the first call the cached id list is reused, so later inserts are not
    /// reflected until that key is reset.
    /// </summary>
    public static List<ItemInventory> RetrieveAll(SQLiteConnection con = null)
    {
        // Null means no id list has been cached yet. An empty table produces an empty array, which
        // is cached, so the table is not queried again.
        ulong[] pks = EntityCache.PrimaryKeyArrayForKey<ItemInventory>(RETRIEVE_ALL_CACHE_KEY);

        if (pks == null)
        {
            bool fromPool = false;
            if (con == null)
            {
                con = DataBaseManager.Instance.GetConnection();
                fromPool = true;
            }

            List<ulong> pkList = new List<ulong>();
            SQLiteQuery pkQuery = new SQLiteQuery(con, "SELECT id FROM item_inventory ;");
            while (pkQuery.Step())
            {
                // The id is read as a long and cast to ulong, the type of the cache keys.
                pkList.Add((ulong)pkQuery.GetLongInteger("id"));
            }
            pkQuery.Release();
            pkQuery = null;

            pks = pkList.ToArray();

            EntityCache.SetPrimaryKeyArrayForKey<ItemInventory>(pks, RETRIEVE_ALL_CACHE_KEY);

            if (fromPool) {
                con.Close();
                // Setting con to null makes RetrieveByPKs take its own connection rather than
                // using this closed one.
                con = null;
            }
        }

        // On the cached path, con is still the caller's argument and may be null.
        List<ItemInventory> ret = BaseItemInventoryPeer.RetrieveByPKs(pks, con);

        // Don't trust the order of the pk query.  Want it in PK order.
        ret.Sort(SORT_BY_PK);

        return ret;
    }

    /// <summary>
    /// Neither reads from nor writes to the cache. ORDER BY id gives the same order that
    /// RetrieveAll produces by sorting.
    /// </summary>
    public static List<ItemInventory> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        bool fromPool = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            fromPool = true;
        }

        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM item_inventory ORDER BY id ;");
        List<ItemInventory> ret = EntityPeerBase<ItemInventory>.FetchAll(qr);
        qr.Release();
        qr = null;

        if (fromPool)
        {
            con.Close();
        }
        return ret;
    }

    public static void DoInsert(BaseItemInventory obj, SQLiteConnection con = null)
    {
        bool fromPool = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            fromPool = true;
        }

        con.BeginTransaction();

        try
        {
            // Placeholders are filled in the order of the Bind calls, so that order must match the
            // column list. On failure the transaction is rolled back, a pooled connection is
            // closed with Close(true), and the exception is rethrown.
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO item_inventory (id, player_id, item_id, count, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");
            qr.Bind(obj.Id());
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.ItemId());
            qr.Bind(obj.Count());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            qr.Step();
            qr.Release();

            con.Commit();
        } catch (Exception insert_ex) {
            con.RollBack();
            if (fromPool) {
                con.Close(true);
            }
            throw insert_ex;
        }

        if (fromPool) {
            con.Close();
        }
    }
    public static void DoUpdate(BaseItemInventory obj, SQLiteConnection con = null)
    {
        bool fromPool = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            fromPool = true;
        }

        con.BeginTransaction();

        try
        {
            // The five SET values are bound first and id last, matching the placeholder order of
            // the statement.
            SQLiteQuery qr = new SQLiteQuery(con, "UPDATE item_inventory SET player_id = ?, item_id = ?, count = ?, created_at = ?, updated_at = ? WHERE id = ?");
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.ItemId());
            qr.Bind(obj.Count());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            qr.Bind(obj.Id());
            qr.Step();
            qr.Release();

            con.Commit();
        } catch (Exception insert_ex) {
            con.RollBack();
            if (fromPool) {
                con.Close(true);
            }
            throw insert_ex;
        }

        if (fromPool) {
            con.Close();
        }
    }
    public static void DoUpsert(BaseItemInventory obj, SQLiteConnection con = null)
    {
        bool fromPool = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            fromPool = true;
        }

        con.BeginTransaction();

        try
        {
            // INSERT OR REPLACE stores the row even when a conflicting row exists, by replacing
            // that row.
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT OR REPLACE INTO item_inventory (id, player_id, item_id, count, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");
            qr.Bind(obj.Id());
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.ItemId());
            qr.Bind(obj.Count());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            qr.Step();
            qr.Release();

            con.Commit();
        } catch (Exception insert_ex) {
            con.RollBack();
            if (fromPool) {
                con.Close(true);
            }
            throw insert_ex;
        }

        if (fromPool) {
            con.Close();
        }
    }
    public static void DoUpsert(BaseItemInventory[] objs, SQLiteConnection con = null, Action progless = null)
    {
        // An empty or null array returns before a connection is taken. All other rows share one
        // transaction, so any exception undoes the whole batch.
        if (objs == null || objs.Length <= 0) {
            return;
        }

        bool fromPool = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            fromPool = true;
        }

        con.BeginTransaction();

        try
        {
            // Each statement is prepared once for the whole batch. Each object's row is deleted by
            // id and then inserted again.
            SQLiteQuery deleteQr = new SQLiteQuery(con, "DELETE FROM item_inventory WHERE id = ?");

            SQLiteQuery insertQr = new SQLiteQuery(con, "INSERT INTO item_inventory (id, player_id, item_id, count, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");

            for (int i = 0; i < objs.Length; ++i)
            {
                BaseItemInventory obj = objs[i];

                deleteQr.Bind(obj.Id());
                deleteQr.Step();
                // Reset and ClearBindings clear the previous object's values, so the next Bind
                // calls start again at the first placeholder.
                deleteQr.Reset();
                deleteQr.ClearBindings();

                insertQr.Bind(obj.Id());
                insertQr.Bind(obj.PlayerId());
                insertQr.Bind(obj.ItemId());
                insertQr.Bind(obj.Count());
                insertQr.Bind(obj.CreatedAt());
                insertQr.Bind(obj.UpdatedAt());
                insertQr.Step();
                insertQr.Reset();
                insertQr.ClearBindings();

                // progless runs once per object after its insert, for example three times for
                // three objects, and always before the commit.
                if(progless != null)
                {
                    progless();
                }
            }

            deleteQr.Release();
            insertQr.Release();

            con.Commit();
        } catch (Exception insert_ex) {
            con.RollBack();
            if (fromPool) {
                con.Close(true);
            }
            throw insert_ex;
        }

        if (fromPool) {
            con.Close();
        }
    }    public static void DoDelete(BaseItemInventory obj, SQLiteConnection con = null)
    {
        bool fromPool = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            fromPool = true;
        }

        con.BeginTransaction();

        try
        {
            // Only obj.Id() is used. The cached entity is removed by the caller, as Delete on the
            // entity does.
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM item_inventory WHERE id = ?");
            qr.Bind(obj.Id());
            qr.Step();
            qr.Release();

            con.Commit();
        } catch (Exception insert_ex) {
            con.RollBack();
            if (fromPool) {
                con.Close(true);
            }
            throw insert_ex;
        }

        if (fromPool) {
            con.Close();
        }
    }

    public static void DoDeleteAll(SQLiteConnection con = null)
    {
        bool fromPool = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            fromPool = true;
        }

        con.BeginTransaction();

        try
        {
            // Removes every row but leaves EntityCache unchanged, including the id list that
            // RetrieveAll caches.
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM item_inventory");
            qr.Step();
            qr.Release();

            con.Commit();
        } catch (Exception insert_ex) {
            con.RollBack();
            if (fromPool) {
                con.Close(true);
            }
            throw insert_ex;
        }

        if (fromPool) {
            con.Close();
        }
    }
}
