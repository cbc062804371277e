/*
 * Reads and writes rows of the item_gachas table as ItemGachas entities over SQLite. Lookups by id
 * check EntityCache first and fall back to the WithoutCache methods. Those run the SQL and pass
 * the query to the inherited Fetch or FetchAll, and rows loaded from the database are then put
 * into the cache. Each write binds the six columns by position inside a transaction; any exception
 * rolls the transaction back and is rethrown. A method given no connection takes one from
 * DataBaseManager and closes it itself, while a connection passed in is left open for the caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseItemGachasPeer : EntityPeerBase<ItemGachas>
{
    /// <summary>
    /// Turns each id into decimal text so the ids can be joined into an IN list; for example, ids 3
    /// and 17 become "3" and "17", which are joined as "3,17".
    /// </summary>
    static Converter<ulong, string> CONVERT_PK = delegate (ulong i) { return i.ToString(); };
    /// <summary>
    /// Sorts by ascending id. RetrieveAll needs this because it mixes cache hits and freshly
    /// queried rows in one list.
    /// </summary>
    static Comparison<ItemGachas> SORT_BY_PK = delegate (ItemGachas a, ItemGachas b) { return a.Id().CompareTo(b.Id()); };
    /// <summary>
    /// On a cache hit the cached instance is returned and the database is not touched, so con is
    /// only used on a miss.
    /// </summary>
    public static ItemGachas RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        ItemGachas obj = EntityCache.EntityForKey<ItemGachas>(pk);

        if (obj == null)
        {
            obj = RetrieveByPKWithoutCache(pk, con);
            // Only a found row is cached, so an id with no row goes back to the database on every
            // call.
            if (obj != null)
            {
                EntityCache.SetEntityForKey<ItemGachas>(obj, pk);
            }
        }

        return obj;
    }

    public static ItemGachas RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
    {
        // fromPool records whether this method opened the connection, so that only a connection it
        // opened is closed at the end.
        bool fromPool = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            fromPool = true;
        }

        ItemGachas obj = null;

        // The id fills the single ? placeholder, and LIMIT 1 keeps at most one row for the
        // inherited Fetch to read.
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM item_gachas WHERE id = ? LIMIT 1 ;");
        qr.Bind(pk);
        obj = EntityPeerBase<ItemGachas>.Fetch(qr);
        qr.Release();

        if (fromPool)
        {
            con.Close();
        }

        return obj;
    }

    /// <summary>
    /// In the result, cache hits come first in the order of pks, followed by the rows loaded for
    /// the misses in the order the query returns them. Ids with no row are simply absent. A
    /// repeated id that is cached appears once per repetition, but a repeated missing id is loaded
    /// only once.
    /// </summary>
    public static List<ItemGachas> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0)
        {
            return new List<ItemGachas>();
        }

        List<ItemGachas> ret = new List<ItemGachas>();
        List<ulong> missedPks = new List<ulong>();

        // Grab as many as possible out of the cache
        foreach (ulong i in pks)
        {
            ItemGachas obj = EntityCache.EntityForKey<ItemGachas>(i);

            if (obj != null)
            {
                ret.Add(obj);
            }
            else
            {
                missedPks.Add(i);
            }
        }

        // All misses are loaded in one query. When every id was cached, the empty miss array makes
        // this call return an empty list without taking a connection.
        List<ItemGachas> missingObjs = BaseItemGachasPeer.RetrieveByPKsWithoutCache(missedPks.ToArray(), con);
        ret.AddRange(missingObjs);

        // Add the missing objects to the cache
        foreach (ItemGachas i in missingObjs)
        {
            // Each loaded entity is cached under the id read from its row.
            EntityCache.SetEntityForKey<ItemGachas>(i, i.Id());
        }

        return ret;
    }

    public static List<ItemGachas> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
    {
        // Null or empty input returns a new empty list before any connection is taken.
        if (pks == null || pks.Length <= 0)
        {
            return new List<ItemGachas>();
        }

        bool fromPool = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            fromPool = true;
        }

        // The ids become the text of one IN list covering the whole array; for ids 3 and 17 the
        // statement reads "... WHERE id IN (3,17) ;".
        string[] query_pks = Array.ConvertAll(pks, CONVERT_PK);
        string joinedPKs = string.Join(",", query_pks);
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM item_gachas WHERE id IN (" + joinedPKs + ") ;");
        List<ItemGachas> ret = EntityPeerBase<ItemGachas>.FetchAll(qr);
        qr.Release();
        qr = null;

        if (fromPool)
        {
            con.Close();
        }

        return ret;
    }

    /// <summary>
    /// The id list for the whole table is cached under RETRIEVE_ALL_CACHE_KEY, so rows added
    /// afterwards are not seen until that cached entry is replaced.
    /// </summary>
    public static List<ItemGachas> RetrieveAll(SQLiteConnection con = null)
    {
        // A null array means the full id list has not been cached yet. An empty table gives an
        // empty, non-null array, which is cached and reused like any other.
        ulong[] pks = EntityCache.PrimaryKeyArrayForKey<ItemGachas>(RETRIEVE_ALL_CACHE_KEY);

        if (pks == null)
        {
            bool fromPool = false;
            if (con == null)
            {
                con = DataBaseManager.Instance.GetConnection();
                fromPool = true;
            }

            List<ulong> pkList = new List<ulong>();
            SQLiteQuery pkQuery = new SQLiteQuery(con, "SELECT id FROM item_gachas ;");
            while (pkQuery.Step())
            {
                // SQLite returns the id as a long, so it is cast to ulong to match the key type.
                pkList.Add((ulong)pkQuery.GetLongInteger("id"));
            }
            pkQuery.Release();
            pkQuery = null;

            pks = pkList.ToArray();

            EntityCache.SetPrimaryKeyArrayForKey<ItemGachas>(pks, RETRIEVE_ALL_CACHE_KEY);

            if (fromPool) {
                con.Close();
                // Clearing con makes RetrieveByPKs below take and close its own connection instead
                // of receiving one that is already closed.
                con = null;
            }
        }

        // When the id list came from the cache, con is still whatever the caller passed, possibly
        // null.
        List<ItemGachas> ret = BaseItemGachasPeer.RetrieveByPKs(pks, con);

        // Don't trust the order of the pk query.  Want it in PK order.
        ret.Sort(SORT_BY_PK);

        return ret;
    }

    /// <summary>
    /// Skips the cache in both directions: nothing is read from it and nothing is stored in it.
    /// ORDER BY id gives the same order that RetrieveAll reaches by sorting.
    /// </summary>
    public static List<ItemGachas> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        bool fromPool = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            fromPool = true;
        }

        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM item_gachas ORDER BY id ;");
        List<ItemGachas> ret = EntityPeerBase<ItemGachas>.FetchAll(qr);
        qr.Release();
        qr = null;

        if (fromPool)
        {
            con.Close();
        }
        return ret;
    }

    public static void DoInsert(BaseItemGachas obj, SQLiteConnection con = null)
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
            // The Bind calls fill the ? placeholders in sequence, so their order must match the
            // column list. On any exception the transaction is rolled back, a pooled connection is
            // closed with Close(true), and the exception is rethrown.
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO item_gachas (id, gacha_id, gacha_group, item_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");
            qr.Bind(obj.Id());
            qr.Bind(obj.GachaId());
            qr.Bind(obj.GachaGroup());
            qr.Bind(obj.ItemId());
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
    public static void DoUpdate(BaseItemGachas obj, SQLiteConnection con = null)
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
            // id is bound last because it fills the WHERE placeholder that comes after the five
            // SET values.
            SQLiteQuery qr = new SQLiteQuery(con, "UPDATE item_gachas SET gacha_id = ?, gacha_group = ?, item_id = ?, created_at = ?, updated_at = ? WHERE id = ?");
            qr.Bind(obj.GachaId());
            qr.Bind(obj.GachaGroup());
            qr.Bind(obj.ItemId());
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
    public static void DoUpsert(BaseItemGachas obj, SQLiteConnection con = null)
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
            // INSERT OR REPLACE writes the row whether or not a conflicting row already exists,
            // replacing the conflicting one.
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT OR REPLACE INTO item_gachas (id, gacha_id, gacha_group, item_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");
            qr.Bind(obj.Id());
            qr.Bind(obj.GachaId());
            qr.Bind(obj.GachaGroup());
            qr.Bind(obj.ItemId());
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
    public static void DoUpsert(BaseItemGachas[] objs, SQLiteConnection con = null, Action progless = null)
    {
        // Null or empty input returns before a connection is taken. Otherwise every object is
        // written in one transaction, so an exception on any object rolls back all rows written
        // before it.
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
            // Both statements are prepared once and reused for every object. Each object's row is
            // first deleted by id and then inserted fresh.
            SQLiteQuery deleteQr = new SQLiteQuery(con, "DELETE FROM item_gachas WHERE id = ?");

            SQLiteQuery insertQr = new SQLiteQuery(con, "INSERT INTO item_gachas (id, gacha_id, gacha_group, item_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");

            for (int i = 0; i < objs.Length; ++i)
            {
                BaseItemGachas obj = objs[i];

                deleteQr.Bind(obj.Id());
                deleteQr.Step();
                // Reset and ClearBindings return the statement to its unbound start, so the next
                // object's Bind calls begin again at the first placeholder.
                deleteQr.Reset();
                deleteQr.ClearBindings();

                insertQr.Bind(obj.Id());
                insertQr.Bind(obj.GachaId());
                insertQr.Bind(obj.GachaGroup());
                insertQr.Bind(obj.ItemId());
                insertQr.Bind(obj.CreatedAt());
                insertQr.Bind(obj.UpdatedAt());
                insertQr.Step();
                insertQr.Reset();
                insertQr.ClearBindings();

                // progless is called once per object after its row is written, so five objects
                // give five calls, all before the commit.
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
    }    public static void DoDelete(BaseItemGachas obj, SQLiteConnection con = null)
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
            // Deletes by id only; the other fields of obj are ignored, and EntityCache is not
            // touched here.
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM item_gachas WHERE id = ?");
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
            // Empties the whole table but leaves EntityCache as it was, including the id list that
            // RetrieveAll caches.
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM item_gachas");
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
