/*
 * Loads and writes rows of the announcements table for Announcements entities, layering a per-id
 * entity cache over direct SQLite queries. The cached lookups consult EntityCache first and fall
 * back to the matching WithoutCache method, storing what it returns. RetrieveAll also caches the
 * array of every id under a shared key, then resolves the entities through the cached bulk lookup.
 * Every database access runs on the caller's connection when one is given, or on one opened from
 * DataBaseManager and closed by the method that opened it. Each write runs inside a transaction;
 * on any exception the transaction is rolled back, an owned connection is closed, and the
 * exception is rethrown.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class BaseAnnouncementsPeer : EntityPeerBase<Announcements>
{
    public BaseAnnouncementsPeer() { }

    /// <summary>
    /// Cache-first single lookup. A hit returns without touching the database. On a miss the row is
    /// read through RetrieveByPKWithoutCache and cached only when the result is non-null, so an id
    /// with no row is queried again on every call.
    /// </summary>
    public static Announcements RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        var entity = EntityCache.EntityForKey<Announcements>(pk);
        if (entity == null)
        {
            entity = RetrieveByPKWithoutCache(pk, con);
            if (entity != null)
            {
                EntityCache.SetEntityForKey<Announcements>(entity, pk);
            }
        }
        return entity;
    }

    public static Announcements RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
    {
        // isCon records that the connection was opened here, so only this method closes it; a
        // connection passed in stays open for the caller.
        var isCon = false;
        if (null == con)
        {
            con = DataBaseManager.Instance.GetConnection();
            isCon = true;
        }

        // Create the entity that we will populate from the DB
        Announcements obj = null;

        // Prepare the query
        SQLiteQuery qr = new SQLiteQuery (con,
            "SELECT * " +
            "FROM announcements " +
            "WHERE id = ? " +
            "LIMIT 1 ;");

        // Set the parameters
        qr.Bind (pk);

        // Execute it
        obj = Fetch (qr);

        // Cleanup
        qr.Release ();

        if (isCon)
        {
            con.Close();
        }

        return obj;
    }

    /// <summary>
    /// Splits the keys into cache hits and misses, then fetches all misses in one query and caches
    /// each fetched entity under its own Id. The result lists cached entities first, in pks order,
    /// followed by fetched ones in query order. For example, pks {3, 7, 9} with only 7 cached
    /// yields 7, then 3 and 9 as SQLite returns them. Ids with no row are absent. A key repeated in
    /// pks appears twice if it was cached, but once if fetched, since the IN list matches each row
    /// once.
    /// </summary>
    public static List<Announcements> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
        if (null == pks || pks.Length <= 0) { return new List<Announcements>(); }

        List<Announcements> fetchEntities = new List<Announcements>();
        List<ulong> fetchTargetPks = new List<ulong>();
        foreach (var pk in pks)
        {
            var entity = EntityCache.EntityForKey<Announcements>(pk);
            if (entity != null)
            {
                fetchEntities.Add(entity);
            }
            else
            {
                fetchTargetPks.Add(pk);
            }
        }

        // When every key was cached, fetchTargetPks is empty and RetrieveByPKsWithoutCache returns
        // an empty list at once without opening a connection.
        var fetchedEntities = RetrieveByPKsWithoutCache(fetchTargetPks.ToArray(), con);
        fetchEntities.AddRange(fetchedEntities);
        foreach (var entity in fetchedEntities)
        {
            EntityCache.SetEntityForKey<Announcements>(entity, entity.Id());
        }
        return fetchEntities;
    }

    public static List<Announcements> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
    {
        if (null == pks || pks.Length <= 0) { return new List<Announcements>(); }

        var isCon = false;
        if (null == con)
        {
            con = DataBaseManager.Instance.GetConnection();
            isCon = true;
        }

        // Each ulong id is formatted in decimal and joined with commas, so {3, 9} gives "WHERE id
        // IN (3,9)". The empty-array return above keeps the query from ending up as "IN ()".
        var ids = System.Array.ConvertAll(pks, i => i.ToString());

        SQLiteQuery qr = new SQLiteQuery (con,
            "SELECT * " +
            "FROM announcements " +
            "WHERE id IN (" + string.Join(",", ids) + ") " +
            ";");

        // No ORDER BY is given, so rows come back in whatever order SQLite returns them.
        var objs = FetchAll (qr);

        qr.Release ();
        qr = null;

        if (isCon)
        {
            con.Close();
        }

        return objs;
    }

    /// <summary>
    /// Resolves every announcement through two cache levels: the array of all ids is cached under
    /// RETRIEVE_ALL_CACHE_KEY, and each entity is cached by id inside RetrieveByPKs. Once the id
    /// array is cached, no method in this class refreshes it, so rows inserted later through these
    /// methods are not returned here while that array stays cached.
    /// </summary>
    public static List<Announcements> RetrieveAll(SQLiteConnection con = null)
    {
        var objs = EntityCache.PrimaryKeyArrayForKey<Announcements>(RETRIEVE_ALL_CACHE_KEY);
        if (null == objs)
        {
            var isCon = false;
            if (null == con)
            {
                con = DataBaseManager.Instance.GetConnection();
                isCon = true;
            }

            var ids = new List<ulong>();
            SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM announcements ;");
            // Only the id column is read here; full rows are loaded afterwards by RetrieveByPKs,
            // and only for ids not already cached.
            while (qr.Step())
            {
               // The id is read as a signed 64-bit integer and cast to UInt64.
               ids.Add((UInt64)qr.GetLongInteger("id"));
            }
            qr.Release();
            qr = null;

            objs = ids.ToArray();
            EntityCache.SetPrimaryKeyArrayForKey<Announcements>(objs, RETRIEVE_ALL_CACHE_KEY);

            if (isCon)
            {
                con.Close();
                // Nulling con after closing it makes RetrieveByPKs open a fresh connection instead
                // of receiving the closed one. When the caller supplied con, it stays set and is
                // reused below.
                con = null;
            }
        }

        var entities = RetrieveByPKs(objs, con);
        // RetrieveByPKs returns cached entities ahead of fetched ones, so the list is sorted by Id
        // to give ascending order regardless of which ids were cached.
        entities.Sort( (Announcements a, Announcements b) => a.Id().CompareTo(b.Id()) );
        return entities;
    }

    /// <summary>
    /// Bypasses both cache levels and reads full rows ordered by id in one query; nothing read here
    /// is stored in EntityCache.
    /// </summary>
    public static List<Announcements> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        var isCon = false;
        if (null == con)
        {
            con = DataBaseManager.Instance.GetConnection();
            isCon = true;
        }

        SQLiteQuery qr = new SQLiteQuery (con,
            "SELECT * " +
            "FROM announcements " +
            "ORDER BY id " +
            ";");

        var objs = FetchAll (qr);

        qr.Release ();
        qr = null;

        if (isCon)
        {
            con.Close();
        }

        return objs;
    }

    /// <summary>
    /// Inserts obj as a new row. The Bind calls fill the placeholders in call order, so they must
    /// follow the column list exactly, from id through updated_at. EntityCache is not touched.
    /// </summary>
    public static void DoInsert(BaseAnnouncements obj, SQLiteConnection con = null)
    {
        var isCon = false;
        if (null == con)
        {
            con = DataBaseManager.Instance.GetConnection();
            isCon = true;
        }

        // The transaction is begun even on a caller's connection. Any exception from preparing,
        // binding or stepping the statement reaches the catch below.
        con.BeginTransaction();
        try
        {
            // Prepare the query
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO announcements (id, category, title, content, starts_at, ends_at, priority, platform, is_display_home, is_display_multi, is_list_image, is_detail_image, scene_id, disabled_in_review, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");

            // Set the parameters
            qr.Bind(obj.Id());
            qr.Bind(obj.Category());
            qr.Bind(obj.Title());
            qr.Bind(obj.Content());
            qr.Bind(obj.StartsAt());
            qr.Bind(obj.EndsAt());
            qr.Bind(obj.Priority());
            qr.Bind(obj.Platform());
            qr.Bind(obj.IsDisplayHome());
            qr.Bind(obj.IsDisplayMulti());
            qr.Bind(obj.IsListImage());
            qr.Bind(obj.IsDetailImage());
            qr.Bind(obj.SceneId());
            qr.Bind(obj.DisabledInReview());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());

            // Execute it
            qr.Step ();

            // Clean
            qr.Release();

            con.Commit();
        }
        catch (System.Exception e)
        {
            // On failure the transaction is rolled back first. An owned connection is then closed
            // with the true argument, which is used only on this path, and the exception is
            // rethrown to the caller.
            con.RollBack();
            if (isCon)
            {
                con.Close(true);
            }
            throw e;
        }

        if (isCon)
        {
            con.Close();
        }
    }

    /// <summary>
    /// Overwrites every non-key column of the row whose id equals obj.Id(). Id is bound last
    /// because the WHERE placeholder follows the fifteen SET placeholders. If no row has that id,
    /// the statement changes nothing.
    /// </summary>
    public static void DoUpdate(BaseAnnouncements obj, SQLiteConnection con = null)
    {
        var isCon = false;
        if (null == con)
        {
            con = DataBaseManager.Instance.GetConnection();
            isCon = true;
        }

        con.BeginTransaction();
        try {

        // Prepare the query
        SQLiteQuery qr = new SQLiteQuery (con,
            "UPDATE announcements SET category = ?, title = ?, content = ?, starts_at = ?, ends_at = ?, priority = ?, platform = ?, is_display_home = ?, is_display_multi = ?, is_list_image = ?, is_detail_image = ?, scene_id = ?, disabled_in_review = ?, created_at = ?, updated_at = ? " +
            "WHERE id = ?");

        // Set the parameters
        qr.Bind (obj.Category());
        qr.Bind (obj.Title());
        qr.Bind (obj.Content());
        qr.Bind (obj.StartsAt());
        qr.Bind (obj.EndsAt());
        qr.Bind (obj.Priority());
        qr.Bind (obj.Platform());
        qr.Bind (obj.IsDisplayHome());
        qr.Bind (obj.IsDisplayMulti());
        qr.Bind (obj.IsListImage());
        qr.Bind (obj.IsDetailImage());
        qr.Bind (obj.SceneId());
        qr.Bind (obj.DisabledInReview());
        qr.Bind (obj.CreatedAt());
        qr.Bind (obj.UpdatedAt());
        qr.Bind (obj.Id());

        // Execute it
        qr.Step ();

        // Clean
        qr.Release();

        con.Commit();
        }
        catch (System.Exception e)
        {
            con.RollBack();
            if (isCon)
            {
                con.Close(true);
            }
            throw e;
        }

        if (isCon)
        {
            con.Close();
        }
    }

    /// <summary>
    /// Writes obj whether or not its row exists. INSERT OR REPLACE removes a conflicting row and
    /// inserts the new one, so the end state matches the bound values either way. The binding order
    /// is the same as in DoInsert.
    /// </summary>
    public static void DoUpsert(BaseAnnouncements obj, SQLiteConnection con = null)
    {
        var isCon = false;
        if (null == con)
        {
            con = DataBaseManager.Instance.GetConnection();
            isCon = true;
        }

        con.BeginTransaction();
        try {

        // Prepare the query
        SQLiteQuery qr = new SQLiteQuery (con, "INSERT OR REPLACE INTO announcements (id, category, title, content, starts_at, ends_at, priority, platform, is_display_home, is_display_multi, is_list_image, is_detail_image, scene_id, disabled_in_review, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");

        // Set the parameters
        qr.Bind(obj.Id());
        qr.Bind(obj.Category());
        qr.Bind(obj.Title());
        qr.Bind(obj.Content());
        qr.Bind(obj.StartsAt());
        qr.Bind(obj.EndsAt());
        qr.Bind(obj.Priority());
        qr.Bind(obj.Platform());
        qr.Bind(obj.IsDisplayHome());
        qr.Bind(obj.IsDisplayMulti());
        qr.Bind(obj.IsListImage());
        qr.Bind(obj.IsDetailImage());
        qr.Bind(obj.SceneId());
        qr.Bind(obj.DisabledInReview());
        qr.Bind(obj.CreatedAt());
        qr.Bind(obj.UpdatedAt());

        // Execute it
        qr.Step ();

        // Clean up
        qr.Release();

        con.Commit();
        }
        catch (System.Exception e)
        {
            con.RollBack();
            if (isCon)
            {
                con.Close(true);
            }
            throw e;
        }

        if (isCon)
        {
            con.Close();
        }
    }

    /// <summary>
    /// Batch upsert: all objects are written in one transaction with two statements, each prepared
    /// once and reused for every object. Each object's row is first deleted by id and then inserted
    /// afresh, which gives the same per-id result as INSERT OR REPLACE. A null or empty array
    /// returns before any connection is opened. If any object throws, the rollback covers every
    /// object already written in this call.
    /// </summary>
    public static void DoUpsert(BaseAnnouncements[] objs, SQLiteConnection con = null, System.Action progless = null)
    {
        if (null == objs || objs.Length <= 0) { return; }

        var isCon = false;
        if (null == con)
        {
            con = DataBaseManager.Instance.GetConnection();
            isCon = true;
        }

        con.BeginTransaction();
        try
        {
            SQLiteQuery qrDel = new SQLiteQuery(con, "DELETE FROM announcements WHERE id = ?");

            SQLiteQuery qrIns = new SQLiteQuery(con, "INSERT INTO announcements (id, category, title, content, starts_at, ends_at, priority, platform, is_display_home, is_display_multi, is_list_image, is_detail_image, scene_id, disabled_in_review, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");

            foreach (var obj in objs)
            {
                // Delete
                qrDel.Bind(obj.Id());
                qrDel.Step ();
                // Reset and ClearBindings return the statement to a runnable state with no values
                // bound, so the same prepared statement can run again for the next object.
                qrDel.Reset();
                qrDel.ClearBindings();

                // Insert
                qrIns.Bind(obj.Id());
                qrIns.Bind(obj.Category());
                qrIns.Bind(obj.Title());
                qrIns.Bind(obj.Content());
                qrIns.Bind(obj.StartsAt());
                qrIns.Bind(obj.EndsAt());
                qrIns.Bind(obj.Priority());
                qrIns.Bind(obj.Platform());
                qrIns.Bind(obj.IsDisplayHome());
                qrIns.Bind(obj.IsDisplayMulti());
                qrIns.Bind(obj.IsListImage());
                qrIns.Bind(obj.IsDetailImage());
                qrIns.Bind(obj.SceneId());
                qrIns.Bind(obj.DisabledInReview());
                qrIns.Bind(obj.CreatedAt());
                qrIns.Bind(obj.UpdatedAt());

                qrIns.Step ();
                qrIns.Reset();
                qrIns.ClearBindings();

                // progless, when given, is called once per object after that object's insert. It
                // fires objs.Length times on a run that completes, and it is not reached for an
                // object whose delete or insert threw.
                if(null != progless) progless();
            }

            qrDel.Release();
            qrIns.Release();

            con.Commit();
        }
        catch (System.Exception e)
        {
            con.RollBack();
            if (isCon)
            {
                con.Close(true);
            }
            throw e;
        }

        if (isCon)
        {
            con.Close();
        }
    }

    /// <summary>
    /// Deletes the row whose id equals obj.Id(). Neither the object's state nor EntityCache is
    /// changed here.
    /// </summary>
    public static void DoDelete(BaseAnnouncements obj, SQLiteConnection con = null)
    {
        var isCon = false;
        if (null == con)
        {
            con = DataBaseManager.Instance.GetConnection();
            isCon = true;
        }

        con.BeginTransaction();
        try {

        // Prepare the query
        SQLiteQuery qr = new SQLiteQuery (con,
            "DELETE FROM announcements WHERE id = ?");

        // Set the parameters
        qr.Bind (obj.Id());

        // Execute it
        qr.Step ();

        // Cleanup
        qr.Release ();

        con.Commit();

        }
        catch (System.Exception e)
        {
            con.RollBack();
            if (isCon)
            {
                con.Close(true);
            }
            throw e;
        }

        if (isCon)
        {
            con.Close();
        }
    }

    /// <summary>
    /// Empties the announcements table with one statement. No EntityCache entries are cleared here,
    /// including the cached id array that RetrieveAll uses.
    /// </summary>
    public static void DoDeleteAll(SQLiteConnection con = null)
    {
        var isCon = false;
        if (null == con)
        {
            con = DataBaseManager.Instance.GetConnection();
            isCon = true;
        }

        con.BeginTransaction();
        try {
            // Prepare the query
            SQLiteQuery qr = new SQLiteQuery (con,
                "DELETE FROM announcements");

            // Execute it
            qr.Step ();

            // Cleanup
            qr.Release ();

            con.Commit();
        }
        catch (System.Exception e)
        {
            con.RollBack();
            if (isCon)
            {
                con.Close(true);
            }
            throw e;
        }

        if (isCon)
        {
            con.Close();
        }
    }
}
