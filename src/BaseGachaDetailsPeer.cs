/*
 * Loads and writes rows of the gacha_details table for GachaDetails entities, pairing each read
 * with EntityCache so repeat lookups by id skip the database. The cached readers check the cache
 * first, send only the missing ids to their WithoutCache counterparts, and store what comes back;
 * RetrieveAll also caches the full id list. The write methods run one statement, or one batch,
 * inside a transaction and leave the cache untouched. Every method takes an optional connection:
 * one passed in is left open for the caller, while one fetched from DataBaseManager here is closed
 * before returning or rethrowing.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Base gacha details peer.
/// WARNING: THIS IS AN AUTO-GENERATED FILE.
/// If change is needed, please modify the Peer file corresponding to this instead.
/// Never ever modify this file directly as you will lose all your changes in the
/// next code generation.
/// </summary>
public class BaseGachaDetailsPeer : EntityPeerBase<GachaDetails>
{
    /// <summary>
    /// Returns the cached entity for pk, or reads it and caches it when a row is found. A null
    /// result is not cached, so an id with no row is queried again on each call.
    /// </summary>
    public static GachaDetails RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        GachaDetails obj = EntityCache.EntityForKey<GachaDetails>(pk);
        if (obj == null)
        {
            obj = RetrieveByPKWithoutCache(pk, con);
            if (obj != null)
            {
                EntityCache.SetEntityForKey<GachaDetails>(obj, pk);
            }
        }
        return obj;
    }

    /// <summary>
    /// Reads at most one row by id through the base class Fetch, whatever the cache holds, and does
    /// not store the result in EntityCache.
    /// </summary>
    public static GachaDetails RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
    {
        // wasNull records that the connection is owned here; only then is it closed at the end, so
        // a caller's connection and any transaction open on it stay usable.
        bool wasNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasNull = true;
        }

        GachaDetails obj = null;
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM gacha_details WHERE id = ? LIMIT 1 ;");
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
    /// Returns cached entities first, in the order of pks, followed by the rows read for the rest
    /// in whatever order SQLite returns them, so callers needing id order must sort, as RetrieveAll
    /// does. Ids with no row are simply absent. Example: pks {5, 3, 5} with only 3 cached gives [3]
    /// plus one row for 5, since the IN list (5,5) matches that row once; a cached id listed twice,
    /// however, is added twice.
    /// </summary>
    public static List<GachaDetails> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0)
        {
            return new List<GachaDetails>();
        }

        List<GachaDetails> objList = new List<GachaDetails>();
        List<ulong> nonExist = new List<ulong>();
        foreach (ulong pk in pks)
        {
            GachaDetails obj = EntityCache.EntityForKey<GachaDetails>(pk);
            if (obj != null)
            {
                objList.Add(obj);
            }
            else
            {
                nonExist.Add(pk);
            }
        }

        // An empty nonExist array makes the callee return an empty list before opening a
        // connection, so a fully cached request never touches the database.
        List<GachaDetails> list = RetrieveByPKsWithoutCache(nonExist.ToArray(), con);
        objList.AddRange(list);
        foreach (GachaDetails obj in list)
        {
            // Keyed by the loaded row's Id rather than the requested pk, since FetchAll results do
            // not line up with nonExist by position.
            EntityCache.SetEntityForKey<GachaDetails>(obj, obj.Id());
        }

        return objList;
    }

    /// <summary>
    /// Builds one IN query for all ids from their decimal text, e.g. {4, 9} gives WHERE id IN
    /// (4,9). Returned rows follow SQLite's order, and an id listed twice still yields one row.
    /// </summary>
    public static List<GachaDetails> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0)
        {
            return new List<GachaDetails>();
        }

        bool wasNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasNull = true;
        }

        string[] strPks = Array.ConvertAll(pks, (i) => (i.ToString()));
        string where = String.Join(",", strPks);
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM gacha_details WHERE id IN (" +  where + ") ;");
        List<GachaDetails> list = FetchAll(qr);
        qr.Release();
        qr = null;

        if (wasNull)
        {
            con.Close();
        }

        return list;
    }

    /// <summary>
    /// The id list is cached under RETRIEVE_ALL_CACHE_KEY on the first call, and later calls
    /// rebuild the list from that cached id array. Rows inserted after that call are not
    /// seen here.
    /// </summary>
    public static List<GachaDetails> RetrieveAll(SQLiteConnection con = null)
    {
        ulong[] pks = EntityCache.PrimaryKeyArrayForKey<GachaDetails>(RETRIEVE_ALL_CACHE_KEY);

        // Only on a cache miss is the id column scanned; later calls reuse the stored array and
        // take every entity through RetrieveByPKs.
        if (pks == null)
        {
            bool wasNull = false;
            if (con == null)
            {
                con = DataBaseManager.Instance.GetConnection();
                wasNull = true;
            }

            List<ulong> pkList = new List<ulong>();
            SQLiteQuery qry = new SQLiteQuery(con, "SELECT id FROM gacha_details ;");
            while (qry.Step())
            {
                pkList.Add((ulong)qry.GetLongInteger("id"));
            }
            qry.Release();
            qry = null;
            pks = pkList.ToArray();
            EntityCache.SetPrimaryKeyArrayForKey<GachaDetails>(pks, RETRIEVE_ALL_CACHE_KEY);

            if (wasNull)
            {
                con.Close();
                // Cleared so RetrieveByPKs below is not handed the closed connection and opens its
                // own when some entities are not cached.
                con = null;
            }
        }

        List<GachaDetails> objList = RetrieveByPKs(pks, con);
        // Restores ascending id order, since RetrieveByPKs puts cached entities ahead of freshly
        // read ones.
        objList.Sort((a, b) =>
        {
            return a.Id().CompareTo(b.Id());
        });

        return objList;
    }

    /// <summary>
    /// Reads every row in id order straight from the table, bypassing EntityCache for both the id
    /// list and the entities, and caches nothing.
    /// </summary>
    public static List<GachaDetails> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        bool wasNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasNull = true;
        }

        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM gacha_details ORDER BY id ;");
        List<GachaDetails> list = FetchAll(qr);
        qr.Release();
        qr = null;

        if (wasNull)
        {
            con.Close();
        }

        return list;
    }
    
    /// <summary>
    /// Inserts obj as a new row; the Bind calls must follow the column list, as each fills the next
    /// placeholder. An exception from the statement rolls the transaction back and is rethrown to
    /// the caller.
    /// </summary>
    public static void DoInsert(BaseGachaDetails obj, SQLiteConnection con = null)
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
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO gacha_details (id, gacha_id, count, created_at, updated_at) VALUES (?, ?, ?, ?, ?)");
            qr.Bind(obj.Id());
            qr.Bind(obj.GachaId());
            qr.Bind(obj.Count());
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
    /// Writes every non-key column of the row matching obj.Id(); the id is bound last because its
    /// placeholder comes last, in the WHERE clause. If no row has that id the statement changes
    /// nothing and no error is raised here.
    /// </summary>
    public static void DoUpdate(BaseGachaDetails obj, SQLiteConnection con = null)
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
            SQLiteQuery qr = new SQLiteQuery(con, "UPDATE gacha_details SET gacha_id = ?, count = ?, created_at = ?, updated_at = ? WHERE id = ?");
            qr.Bind(obj.GachaId());
            qr.Bind(obj.Count());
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
    /// INSERT OR REPLACE inserts obj when its id is new and otherwise replaces the existing row
    /// with obj's values.
    /// </summary>
    public static void DoUpsert(BaseGachaDetails obj, SQLiteConnection con = null)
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
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT OR REPLACE INTO gacha_details (id, gacha_id, count, created_at, updated_at) VALUES (?, ?, ?, ?, ?)");
            qr.Bind(obj.Id());
            qr.Bind(obj.GachaId());
            qr.Bind(obj.Count());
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
    /// Writes a batch in one transaction: for each object the row with its id is deleted and a
    /// fresh row inserted, giving the same end state as a replace. A failure on any element rolls
    /// back all of them. A null or empty array returns before a connection is opened.
    /// </summary>
    public static void DoUpsert(BaseGachaDetails[] objs, SQLiteConnection con = null, Action progless = null)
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
            // Both statements are prepared once and reused for every element; Reset and
            // ClearBindings after each Step rewind them and drop the old values so the next Bind
            // calls start again at the first placeholder.
            SQLiteQuery qr_del = new SQLiteQuery(con, "DELETE FROM gacha_details WHERE id = ?");
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO gacha_details (id, gacha_id, count, created_at, updated_at) VALUES (?, ?, ?, ?, ?)");
            for (int i = 0; i < objs.Length; ++i)
            {
                // If two elements share an id, the later one's values remain, because its delete
                // removes the earlier insert.
                BaseGachaDetails obj = objs[i];
                qr_del.Bind(obj.Id());
                qr_del.Step();
                qr_del.Reset();
                qr_del.ClearBindings();
                
                qr.Bind(obj.Id());
                qr.Bind(obj.GachaId());
                qr.Bind(obj.Count());
                qr.Bind(obj.CreatedAt());
                qr.Bind(obj.UpdatedAt());
                qr.Step();
                qr.Reset();
                qr.ClearBindings();
                
                // progless runs once per element after its row is written, e.g. five calls for
                // five objects, all before the commit.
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
    /// Deletes by obj.Id() only; the other fields are ignored and the cache entry for that id is
    /// left in place.
    /// </summary>
    public static void DoDelete(BaseGachaDetails obj, SQLiteConnection con = null)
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
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM gacha_details WHERE id = ?");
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
    /// Empties the table in one statement; neither the cached entities nor the RetrieveAll id array
    /// are cleared here.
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
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM gacha_details");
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
