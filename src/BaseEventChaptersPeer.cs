/*
 * Reads and writes event_chapters rows for EventChapters entities, with EntityCache as an optional
 * layer in front of SQLite. Lookups by id check the cache first and store what they load, while
 * the WithoutCache variants query the table directly. RetrieveAll caches the list of all ids under
 * one key, then resolves those ids through RetrieveByPKs. Methods that run SQL without a caller's
 * connection get one from DataBaseManager and close it when done, leaving a caller's connection
 * open. Each write runs between BeginTransaction and Commit, with RollBack on an exception.
 */
using System;
using System.Collections.Generic;

public class BaseEventChaptersPeer : EntityPeerBase<EventChapters>
{
    public BaseEventChaptersPeer(){}
    public static EventChapters RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        // A cache hit returns without touching the database, so it reflects the cached entity
        // rather than the current row.
        EventChapters obj = EntityCache.EntityForKey<EventChapters>(pk);
        if(obj == null)
        {
            obj = RetrieveByPKWithoutCache(pk, con);
            // Only found rows are cached. An id with no row queries the database again on every
            // call.
            if (obj != null)
            {
             EntityCache.SetEntityForKey<EventChapters>(obj, pk);
            }
        }
       return obj;
    }
    public static EventChapters RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
    {
        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }
        
        EventChapters r = null;
        // LIMIT 1 stops after the first matching row, and the prepared query is handed to Fetch
        // for the result.
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM event_chapters WHERE id = ? LIMIT 1 ;");
        qr.Bind(pk);
        r = Fetch(qr);
        qr.Release();
        if (doClose)
        {
            con.Close();
        }
        return r;
    }
    public static List<EventChapters> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length == 0)
        {
            return new List<EventChapters>();
        }

        List<EventChapters> objList = new List<EventChapters>();
        List<ulong> notInCachedPks = new List<ulong>();
        // Cached entities enter the result first, in input order, and the rest are loaded in one
        // query and appended, so the output is not in pks order. For pks [5, 3, 9] with only 3
        // cached, the list starts with 3 and then holds 5 and 9 in query order. A cached id
        // repeated in pks appears once per occurrence. Ids with no row are simply absent.
        for (int i = 0; i < pks.Length; i++)
        {
            ulong pk = pks[i];
            EventChapters obj = EntityCache.EntityForKey<EventChapters>(pk);
            if (obj != null)
            {
                objList.Add(obj);
            }
            else
            {
                notInCachedPks.Add(pk);
            }
        }
        // If every id was cached, this array is empty and RetrieveByPKsWithoutCache returns an
        // empty list without opening a connection.
        List<EventChapters> remainObjList = RetrieveByPKsWithoutCache(notInCachedPks.ToArray(), con);
        objList.AddRange(remainObjList);

        foreach (EventChapters entity in remainObjList)
        {
            // Entries are keyed by each loaded entity's own Id(), not by the requested value.
            EntityCache.SetEntityForKey<EventChapters>(entity, entity.Id());
        }

        return objList;
    }
    public static List<EventChapters> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
    {
        // The early return also avoids building the invalid SQL "id IN ()".
        if (pks == null || pks.Length == 0)
        {
            return new List<EventChapters>();
        }

        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        // Ids are ulong, so their decimal text is digits only and goes straight into the IN list.
        // For example, [1, 2, 3] yields WHERE id IN (1,2,3).
        string[] pkStrArray = Array.ConvertAll(pks, new Converter<ulong, string>(delegate(ulong i){
           return i.ToString(); 
        }));

        // With no ORDER BY, rows come back in whatever order SQLite produces. An id repeated in
        // pks still matches its row once.
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM event_chapters WHERE id IN (" + string.Join(",", pkStrArray) + ") ;");
        List<EventChapters> l = FetchAll(qr);
        qr.Release();
        qr = null;

        if (doClose)
        {
            con.Close();
        }

        return l;
    }
    public static List<EventChapters> RetrieveAll(SQLiteConnection con = null)
    {
        // The id list is cached under a shared key. Rows inserted after that are not
        // reflected until that cache entry changes.
        ulong[] pks = EntityCache.PrimaryKeyArrayForKey<EventChapters>(RETRIEVE_ALL_CACHE_KEY);
        // On a cache miss, only the ids are queried here. Full rows are loaded below through
        // RetrieveByPKs, which also fills the per-entity cache.
        if (pks == null)
        {
            bool doClose = false;
            if (con == null)
            {
                con = DataBaseManager.Instance.GetConnection();
                doClose = true;
            }

            List<ulong> pkList = new List<ulong>();
            SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM event_chapters ;");
            while (qr.Step())
            {
              pkList.Add((ulong)qr.GetLongInteger("id"));
            }
            qr.Release();
            qr = null;

            pks = pkList.ToArray();
            EntityCache.SetPrimaryKeyArrayForKey<EventChapters>(pks, RETRIEVE_ALL_CACHE_KEY);
            if (doClose)
            {
                con.Close();
                // Resetting con after closing it makes RetrieveByPKs obtain a fresh connection
                // instead of the closed one. A caller's connection is kept and reused.
                con = null;
            }
        }
        List<EventChapters> objList = RetrieveByPKs(pks, con);
        // Sorting by Id undoes the cached-first ordering of RetrieveByPKs, giving the same
        // ascending order as RetrieveAllWithoutCache.
        objList.Sort(delegate(EventChapters a, EventChapters b)
        {
            return a.Id().CompareTo(b.Id());
        });
        return objList;
    }
    public static List<EventChapters> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        // EntityCache is neither read nor written here. ORDER BY id gives ascending order
        // directly.
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM event_chapters ORDER BY id ;");
        List<EventChapters> objList = FetchAll(qr);
        qr.Release();
        qr = null;
        if (doClose)
        {
            con.Close();
        }
        return objList;
    }
    public static void DoInsert(BaseEventChapters obj, SQLiteConnection con = null)
    {
        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        con.BeginTransaction();
        try
        {
            // Placeholders are bound in the column order of the statement, so adding a column
            // means adding a Bind at the same position.
            SQLiteQuery qr = new SQLiteQuery(
             con,
            "INSERT INTO event_chapters (id, chapter_id, starts_at, ends_at, publish_ends_at, event_type, priority, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)"
            );
            qr.Bind(obj.Id());
            qr.Bind(obj.ChapterId());
            qr.Bind(obj.StartsAt());
            qr.Bind(obj.EndsAt());
            qr.Bind(obj.PublishEndsAt());
            qr.Bind(obj.EventType());
            qr.Bind(obj.Priority());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            // One Step executes the statement, and no result rows are read.
            qr.Step();
            qr.Release();
            con.Commit();
        }
        catch (Exception e)
        {
            // rollback
            con.RollBack();
            if (doClose)
            {
             con.Close(true);
            }
            throw e;
        }
        if (doClose)
        {
         con.Close();
        }
    }
    public static void DoUpdate(BaseEventChapters obj, SQLiteConnection con = null)
    {
        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }
        con.BeginTransaction();
        try
        {
            SQLiteQuery qr = new SQLiteQuery(
             con,
             "UPDATE event_chapters SET chapter_id = ?, starts_at = ?, ends_at = ?, publish_ends_at = ?, event_type = ?, priority = ?, created_at = ?, updated_at = ? WHERE id = ?"
            );
            qr.Bind(obj.ChapterId());
            qr.Bind(obj.StartsAt());
            qr.Bind(obj.EndsAt());
            qr.Bind(obj.PublishEndsAt());
            qr.Bind(obj.EventType());
            qr.Bind(obj.Priority());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            // Id is bound last because WHERE id = ? is the final placeholder. The id itself is
            // never changed, and an id with no row simply updates nothing.
            qr.Bind(obj.Id());
            qr.Step();
            qr.Release();
            con.Commit();
        }
        catch (Exception e)
        {
            // rollback
            con.RollBack();
            if (doClose)
            {
             con.Close(true);
            }
            throw e;
        }
        if (doClose)
        {
         con.Close();
        }
    }
    public static void DoUpsert(BaseEventChapters obj, SQLiteConnection con = null)
    {
        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        con.BeginTransaction();
        try
        {
            // INSERT OR REPLACE writes the row whether or not one with a conflicting key already
            // exists. This is what lets Replace skip the isInDB check.
            SQLiteQuery qr = new SQLiteQuery(
            con,
            "INSERT OR REPLACE INTO event_chapters (id, chapter_id, starts_at, ends_at, publish_ends_at, event_type, priority, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)"
            );
            qr.Bind(obj.Id());
            qr.Bind(obj.ChapterId());
            qr.Bind(obj.StartsAt());
            qr.Bind(obj.EndsAt());
            qr.Bind(obj.PublishEndsAt());
            qr.Bind(obj.EventType());
            qr.Bind(obj.Priority());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            qr.Step();
            qr.Release();
            con.Commit();
        }
        catch (Exception e)
        {
            // rollback
            con.RollBack();
            if (doClose)
            {
             con.Close(true);
            }
            throw e;
        }
        if (doClose)
        {
         con.Close();
        }
    }
    public static void DoUpsert(BaseEventChapters[] objs, SQLiteConnection con = null, Action progless = null)
    {
        if (objs == null || objs.Length == 0)
        {
            // Returning here comes before any connection is obtained, so an empty batch opens no
            // transaction.
            return;
        }
        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        con.BeginTransaction();
        try
        {
            // Both statements are prepared once and reused for every row. Reset and ClearBindings
            // after each Step ready them for the next row's values.
            SQLiteQuery qr_delete = new SQLiteQuery(
             con,
             "DELETE FROM event_chapters WHERE id = ?"
            );
            SQLiteQuery qr_upsert = new SQLiteQuery(
             con,
             "INSERT INTO event_chapters (id, chapter_id, starts_at, ends_at, publish_ends_at, event_type, priority, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)"
            );
            
            for (int i = 0; i < objs.Length; i++)
            {
                BaseEventChapters obj = objs[i];
                // Each row is deleted by id and then inserted, giving replace behaviour with a
                // plain INSERT. If objs holds the same id twice, the later entry's delete removes
                // the earlier insert, so the last one wins.
                qr_delete.Bind(obj.Id());
                qr_delete.Step();
                qr_delete.Reset();
                qr_delete.ClearBindings();
                qr_upsert.Bind(obj.Id());
                qr_upsert.Bind(obj.ChapterId());
                qr_upsert.Bind(obj.StartsAt());
                qr_upsert.Bind(obj.EndsAt());
                qr_upsert.Bind(obj.PublishEndsAt());
                qr_upsert.Bind(obj.EventType());
                qr_upsert.Bind(obj.Priority());
                qr_upsert.Bind(obj.CreatedAt());
                qr_upsert.Bind(obj.UpdatedAt());
                qr_upsert.Step();
                qr_upsert.Reset();
                qr_upsert.ClearBindings();
                if (progless != null)
                {
                    // progless runs once per row after its insert, so it is called objs.Length
                    // times on success. Calls already made are not reversed by a later rollback.
                    progless();
                }
            }
            qr_delete.Release();
            qr_upsert.Release();
            // All rows commit together. An exception on any row rolls back every delete and insert
            // of the batch.
            con.Commit();
        }
        catch (Exception e)
        {
            // rollback
            con.RollBack();
            if (doClose)
            {
             con.Close(true);
            }
            throw e;
        }
        if (doClose)
        {
         con.Close();
        }
    }
    public static void DoDelete(BaseEventChapters obj, SQLiteConnection con = null)
    {
        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        con.BeginTransaction();
        try
        {
            SQLiteQuery qr = new SQLiteQuery(
             con,
             "DELETE FROM event_chapters WHERE id = ?"
            );
            // Only the table row is removed here. BaseEventChapters.Delete is what evicts the
            // entity from EntityCache.
            qr.Bind(obj.Id());
            qr.Step();
            qr.Release();
            con.Commit();
        }
        catch (Exception e)
        {
            // rollback
            con.RollBack();
            if (doClose)
            {
             con.Close(true);
            }
            throw e;
        }
        if (doClose)
        {
         con.Close();
        }
    }
    public static void DoDeleteAll(SQLiteConnection con = null)
    {
        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        con.BeginTransaction();
        try
        {
            SQLiteQuery qr = new SQLiteQuery(
             con,
             "DELETE FROM event_chapters"
            );
            // Removes every row but leaves EntityCache as it is, including the id list RetrieveAll
            // reads under RETRIEVE_ALL_CACHE_KEY.
            qr.Step();
            qr.Release();
            con.Commit();
        }
        catch (Exception e)
        {
            // rollback
            con.RollBack();
            if (doClose)
            {
             con.Close(true);
            }
            throw e;
        }
        if (doClose)
        {
         con.Close();
        }
    }
}
