/*
 * Reads and writes gacha_features rows for GachaFeatures entities, fronting the table with
 * EntityCache by id. Lookups try the cache, hand the remaining ids to the WithoutCache readers
 * that query SQLite, and cache what they return; RetrieveAll also keeps the full id list under
 * RETRIEVE_ALL_CACHE_KEY from the base class. Inserts, updates and upserts bind all seven columns
 * in statement order inside a transaction, and no write touches the cache, which
 * BaseGachaFeatures.Delete clears itself. A connection passed in stays open for the caller; one
 * opened here from DataBaseManager is closed on both the normal and the failure path.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Base gacha features peer.
/// WARNING: THIS IS AN AUTO-GENERATED FILE.
/// If change is needed, please modify the Peer file corresponding to this instead.
/// Never ever modify this file directly as you will lose all your changes in the
/// next code generation.
/// </summary>
public class BaseGachaFeaturesPeer : EntityPeerBase<GachaFeatures>
{
    /// <summary>
    /// Cache first; on a miss the row is read and, when found, cached under pk. A miss that finds
    /// no row caches nothing, so each later call for that id queries again.
    /// </summary>
    public static GachaFeatures RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        GachaFeatures obj = EntityCache.EntityForKey<GachaFeatures>(pk);
        if (obj == null)
        {
            obj = RetrieveByPKWithoutCache(pk, con);
            if (obj != null)
            {
                EntityCache.SetEntityForKey<GachaFeatures>(obj, pk);
            }
        }
        return obj;
    }

    /// <summary>
    /// Always queries, using the base class Fetch on a single-row SELECT, and leaves EntityCache as
    /// it was.
    /// </summary>
    public static GachaFeatures RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
    {
        // The connection is closed at the end only if it was opened here, so a connection carrying
        // the caller's transaction is never closed under it.
        bool wasNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasNull = true;
        }

        GachaFeatures obj = null;
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM gacha_features WHERE id = ? LIMIT 1 ;");
        qr.Bind(pk);
        obj = Fetch(qr);
        qr.Release();

        if (wasNull)
        {
            con.Close();
        }

        return obj;
    }

    /// <summary>
    /// Result order: cache hits in pks order, then the queried rows in SQLite's order. Ids without
    /// a row are dropped silently. Example: pks {8, 2}, with 8 not cached and 2 cached, returns [2,
    /// 8] because hits go first.
    /// </summary>
    public static List<GachaFeatures> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0)
        {
            return new List<GachaFeatures>();
        }

        List<GachaFeatures> objList = new List<GachaFeatures>();
        List<ulong> nonExist = new List<ulong>();
        foreach (ulong pk in pks)
        {
            GachaFeatures obj = EntityCache.EntityForKey<GachaFeatures>(pk);
            if (obj != null)
            {
                objList.Add(obj);
            }
            else
            {
                nonExist.Add(pk);
            }
        }

        // When every id was cached, nonExist is empty and the callee returns at once without a
        // connection.
        List<GachaFeatures> list = RetrieveByPKsWithoutCache(nonExist.ToArray(), con);
        objList.AddRange(list);
        foreach (GachaFeatures obj in list)
        {
            // Cached by each row's own Id, since the query result need not match nonExist position
            // for position.
            EntityCache.SetEntityForKey<GachaFeatures>(obj, obj.Id());
        }

        return objList;
    }

    /// <summary>
    /// The ids become a comma-separated IN list, e.g. {12, 30, 12} gives IN (12,30,12), which
    /// matches rows 12 and 30 once each. Being ulong values, they print as digits only.
    /// </summary>
    public static List<GachaFeatures> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0)
        {
            return new List<GachaFeatures>();
        }

        bool wasNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasNull = true;
        }

        string[] strPks = Array.ConvertAll(pks, (i) => (i.ToString()));
        string where = String.Join(",", strPks);
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM gacha_features WHERE id IN (" +  where + ") ;");
        List<GachaFeatures> list = FetchAll(qr);
        qr.Release();
        qr = null;

        if (wasNull)
        {
            con.Close();
        }

        return list;
    }

    /// <summary>
    /// The id list is cached once under RETRIEVE_ALL_CACHE_KEY, and nothing in these write methods
    /// refreshes it, so rows added later are not reflected here.
    /// </summary>
    public static List<GachaFeatures> RetrieveAll(SQLiteConnection con = null)
    {
        ulong[] pks = EntityCache.PrimaryKeyArrayForKey<GachaFeatures>(RETRIEVE_ALL_CACHE_KEY);

        // pks is null only when nothing is stored under the key; an empty table stores an empty
        // array, which skips the scan on later calls and makes RetrieveByPKs return an empty list.
        if (pks == null)
        {
            bool wasNull = false;
            if (con == null)
            {
                con = DataBaseManager.Instance.GetConnection();
                wasNull = true;
            }

            List<ulong> pkList = new List<ulong>();
            SQLiteQuery qry = new SQLiteQuery(con, "SELECT id FROM gacha_features ;");
            // Only the id column is read here; full rows are loaded below, and only for ids not
            // already cached.
            while (qry.Step())
            {
                pkList.Add((ulong)qry.GetLongInteger("id"));
            }
            qry.Release();
            qry = null;
            pks = pkList.ToArray();
            EntityCache.SetPrimaryKeyArrayForKey<GachaFeatures>(pks, RETRIEVE_ALL_CACHE_KEY);

            if (wasNull)
            {
                con.Close();
                // Reset to null so RetrieveByPKs opens a fresh connection instead of receiving the
                // one just closed.
                con = null;
            }
        }

        List<GachaFeatures> objList = RetrieveByPKs(pks, con);
        // Sorted by id because the merged list puts cache hits before newly loaded rows.
        objList.Sort((a, b) =>
        {
            return a.Id().CompareTo(b.Id());
        });

        return objList;
    }

    /// <summary>
    /// Reads all rows ordered by id, neither consulting nor filling the cache.
    /// </summary>
    public static List<GachaFeatures> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        bool wasNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasNull = true;
        }

        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM gacha_features ORDER BY id ;");
        List<GachaFeatures> list = FetchAll(qr);
        qr.Release();
        qr = null;

        if (wasNull)
        {
            con.Close();
        }

        return list;
    }
    
    /// <summary>
    /// Adds a row for obj with all seven columns; the Bind calls must stay in the column list's
    /// order, as each fills the next placeholder. A failing statement rolls this transaction back
    /// and the exception reaches the caller.
    /// </summary>
    public static void DoInsert(BaseGachaFeatures obj, SQLiteConnection con = null)
    {
        bool wasNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasNull = true;
        }

        con.BeginTransaction();
        try
        {
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO gacha_features (id, gacha_id, feature_id, starts_at, ends_at, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
            qr.Bind(obj.Id());
            qr.Bind(obj.GachaId());
            qr.Bind(obj.FeatureId());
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
            if (wasNull)
            {
                con.Close(true);
            }
            throw e;
        }

        if (wasNull)
        {
            con.Close();
        }
    }

    /// <summary>
    /// Rewrites all non-key columns of the row whose id is obj.Id(); the id is bound last to fill
    /// the WHERE placeholder. An id with no row updates nothing, and no error is raised here.
    /// </summary>
    public static void DoUpdate(BaseGachaFeatures obj, SQLiteConnection con = null)
    {
        bool wasNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasNull = true;
        }

        con.BeginTransaction();
        try
        {
            SQLiteQuery qr = new SQLiteQuery(con, "UPDATE gacha_features SET gacha_id = ?, feature_id = ?, starts_at = ?, ends_at = ?, created_at = ?, updated_at = ? WHERE id = ?");
            qr.Bind(obj.GachaId());
            qr.Bind(obj.FeatureId());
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
            if (wasNull)
            {
                con.Close(true);
            }
            throw e;
        }

        if (wasNull)
        {
            con.Close();
        }
    }

    /// <summary>
    /// INSERT OR REPLACE inserts when the id is new and otherwise replaces the existing row with
    /// obj's values; BaseGachaFeatures.Replace relies on this.
    /// </summary>
    public static void DoUpsert(BaseGachaFeatures obj, SQLiteConnection con = null)
    {
        bool wasNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasNull = true;
        }

        con.BeginTransaction();
        try
        {
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT OR REPLACE INTO gacha_features (id, gacha_id, feature_id, starts_at, ends_at, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
            qr.Bind(obj.Id());
            qr.Bind(obj.GachaId());
            qr.Bind(obj.FeatureId());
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
            if (wasNull)
            {
                con.Close(true);
            }
            throw e;
        }

        if (wasNull)
        {
            con.Close();
        }
    }
    
    /// <summary>
    /// Writes a batch in one transaction by deleting and then inserting each id, so any failure
    /// undoes the whole batch. A null or empty array returns before a connection is sought. With
    /// two elements sharing an id, the later one's values remain, because its delete removes the
    /// earlier insert.
    /// </summary>
    public static void DoUpsert(BaseGachaFeatures[] objs, SQLiteConnection con = null, Action progless = null)
    {
        if (objs == null || objs.Length <= 0)
        {
            return;
        }
        
        bool wasNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasNull = true;
        }
        
        con.BeginTransaction();
        try
        {
            // Each statement is prepared once for the loop; after every Step, Reset and
            // ClearBindings ready it for the next element's Bind calls, which begin again at the
            // first placeholder.
            SQLiteQuery qr_del = new SQLiteQuery(con, "DELETE FROM gacha_features WHERE id = ?");
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO gacha_features (id, gacha_id, feature_id, starts_at, ends_at, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
            for (int i = 0; i < objs.Length; ++i)
            {
                BaseGachaFeatures obj = objs[i];
                qr_del.Bind(obj.Id());
                qr_del.Step();
                qr_del.Reset();
                qr_del.ClearBindings();
                
                qr.Bind(obj.Id());
                qr.Bind(obj.GachaId());
                qr.Bind(obj.FeatureId());
                qr.Bind(obj.StartsAt());
                qr.Bind(obj.EndsAt());
                qr.Bind(obj.CreatedAt());
                qr.Bind(obj.UpdatedAt());
                qr.Step();
                qr.Reset();
                qr.ClearBindings();
                
                // Called once per element after its delete and insert, e.g. three calls for three
                // objects, all before the commit.
                if (progless != null)
                {
                    progless();
                }
            }
            qr_del.Release();
            qr.Release();
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (wasNull)
            {
                con.Close(true);
            }
            throw e;
        }
        
        if (wasNull)
        {
            con.Close();
        }
    }

    /// <summary>
    /// Only obj.Id() is used; removing the cache entry is left to the caller, as
    /// BaseGachaFeatures.Delete does.
    /// </summary>
    public static void DoDelete(BaseGachaFeatures obj, SQLiteConnection con = null)
    {
        bool wasNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasNull = true;
        }
        
        con.BeginTransaction();
        try
        {
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM gacha_features WHERE id = ?");
            qr.Bind(obj.Id());
            qr.Step();
            qr.Release();
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (wasNull)
            {
                con.Close(true);
            }
            throw e;
        }
        
        if (wasNull)
        {
            con.Close();
        }
    }
    
    /// <summary>
    /// Deletes every row in one statement; cached entities and the cached id array stay as they
    /// were.
    /// </summary>
    public static void DoDeleteAll(SQLiteConnection con = null)
    {
        bool wasNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasNull = true;
        }
        
        con.BeginTransaction();
        try
        {
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM gacha_features");
            qr.Step();
            qr.Release();
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (wasNull)
            {
                con.Close(true);
            }
            throw e;
        }
        
        if (wasNull)
        {
            con.Close();
        }
    }
}
