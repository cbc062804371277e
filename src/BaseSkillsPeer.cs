/*
 * Runs the SQL for the skills table on behalf of BaseSkills and Skills objects. Reads come in
 * pairs. The cached forms look in EntityCache first, fetch only the missing ids and store what
 * they fetched, while the WithoutCache forms always query. Writes (insert, update, single and
 * batch upsert, delete, delete all) each wrap their statements in BeginTransaction and Commit, and
 * roll back and rethrow on error. They change neither the entity's flags nor the cache. Each
 * method takes an optional connection; when it is null, the method that obtains one from
 * DataBaseManager also closes it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BaseSkillsPeer : EntityPeerBase<Skills>
{

    /// <summary>
    /// Turns each id into its decimal text for the IN list built in RetrieveByPKsWithoutCache.
    /// </summary>
    static Converter<ulong, string> mapPK2String = delegate(ulong i) { return i.ToString(); };
    static public Skills RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        Skills target = EntityCache.EntityForKey<Skills>(pk);
        // A null result is not cached, so an id with no row is queried again on every call.
        if(target == null) { target = RetrieveByPKWithoutCache(pk, con); if(target != null) { EntityCache.SetEntityForKey<Skills>(target, pk); } }
        return target;
    }

    static public Skills RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
    {
        bool isNewConnection = false;
        if(con == null) { con = DataBaseManager.Instance.GetConnection(); isNewConnection = true; }
        Skills target = null;
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM skills WHERE id = ? LIMIT 1 ;");
        // The id is bound as long, matching how the write methods store ulong ids.
        qr.Bind((long)pk);
        target = Fetch(qr);
        qr.Release();
        if(isNewConnection) con.Close();
        return target;
    }

    static public List<Skills> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
        // Null or empty input returns a new empty list without touching the cache or any
        // connection.
        if(pks == null || pks.Length <= 0) return new List<Skills>();
        List<Skills> storageList = new List<Skills>();
        List<ulong> retrieveList = new List<ulong>();
        foreach(ulong pk in pks)
        {
            Skills target = EntityCache.EntityForKey<Skills>(pk);
            // Result order: cached hits come first, in input order, followed by fetched rows in
            // query order. For ids {3,1,2} with only 1 cached, 1 comes first, then 3 and 2. A
            // duplicated cached id appears twice, a duplicated uncached id once, and ids with no
            // row are left out.
            if(target != null) storageList.Add(target);
            else retrieveList.Add(pk);
        }
        // When every id was cached, retrieveList is empty and this call returns at once without
        // opening a connection.
        List<Skills> retrieved = RetrieveByPKsWithoutCache(retrieveList.ToArray(), con);
        storageList.AddRange(retrieved);
        foreach(Skills target in retrieved)
        {
            EntityCache.SetEntityForKey<Skills>(target, target.Id());
        }
        return storageList;
        
    }

    static public List<Skills> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
    {
        if(pks == null || pks.Length <= 0) return new List<Skills>();
        bool isNewConnection = false;
        if(con == null) { con = DataBaseManager.Instance.GetConnection(); isNewConnection = true; }
        string[] temp = Array.ConvertAll<ulong, string>(pks, mapPK2String);
        // The ids are written into the SQL text instead of being bound, so ids {5,7} give WHERE id
        // IN (5,7). The query has no ORDER BY.
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM skills WHERE id IN (" + string.Join(",", temp) + ") ;");
        List<Skills> targets = FetchAll(qr);
        qr.Release(); qr = null;
        if(isNewConnection) con.Close();
        return targets;
    }

    static public List<Skills> RetrieveAll(SQLiteConnection con = null)
    {
        // The list of all ids is cached under RETRIEVE_ALL_CACHE_KEY; once set, later calls reuse
        // it without reading the skills table.
        ulong[] allPK = EntityCache.PrimaryKeyArrayForKey<Skills>(RETRIEVE_ALL_CACHE_KEY);
        if(allPK == null)
        {
            bool isNewConnection = false;
            if(con == null) { con = DataBaseManager.Instance.GetConnection(); isNewConnection = true; }
            List<ulong> pks = new List<ulong>();
            SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM skills ;");
            while(qr.Step())
            {
                pks.Add((ulong)qr.GetLongInteger("id"));
            }
            qr.Release(); qr = null;
            allPK = pks.ToArray();
            EntityCache.SetPrimaryKeyArrayForKey<Skills>(allPK, RETRIEVE_ALL_CACHE_KEY);
            // con is set to null after closing so that RetrieveByPKs below opens a fresh
            // connection instead of using the closed one. A caller's connection is passed through
            // unchanged.
            if(isNewConnection) { con.Close(); con = null; }
        }
        List<Skills> all = RetrieveByPKs(allPK, con);
        // The sort is needed because RetrieveByPKs puts cached entities before fetched ones. It
        // gives the same ascending id order as RetrieveAllWithoutCache.
        all.Sort(
            delegate (Skills a, Skills b) {
                return a.Id().CompareTo(b.Id());
            }
        );
        return all;
    }

    static public List<Skills> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        bool isNewConnection = false;
        if(con == null) { con = DataBaseManager.Instance.GetConnection(); isNewConnection = true; }
        // Reads all full rows in one query and neither reads nor fills the cache.
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM skills ORDER BY id ;");
        List<Skills> all = FetchAll(qr);
        qr.Release(); qr = null;
        if(isNewConnection) con.Close();
        return all;
    }

    static public void DoInsert(BaseSkills obj, SQLiteConnection con = null)
    {
        bool isNewConnection = false;
        if(con == null) { con = DataBaseManager.Instance.GetConnection(); isNewConnection = true; }
        con.BeginTransaction();
        try
        {
            // Values are bound in the order of the column list. Unsigned fields are cast to long,
            // and Name and Description bind empty strings when they are null.
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO skills (id, name, category, description, cost, cast_time, recast_time, effective_range, character_animation_id, icon, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
            qr.Bind((long)obj.Id());
            qr.Bind(obj.Name());
            qr.Bind(obj.Category());
            qr.Bind(obj.Description());
            qr.Bind((long)obj.Cost());
            qr.Bind((long)obj.CastTime());
            qr.Bind((long)obj.RecastTime());
            qr.Bind((long)obj.EffectiveRange());
            qr.Bind((long)obj.CharacterAnimationId());
            qr.Bind((long)obj.Icon());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            // Step runs the insert, and the statement is released before Commit.
            qr.Step();
            qr.Release();
            con.Commit();
        }
        catch(Exception err)
        {
            con.RollBack();
            if(isNewConnection) con.Close(true);
            throw err;
        }
        if(isNewConnection) con.Close();
    }

    static public void DoUpdate(BaseSkills obj, SQLiteConnection con = null)
    {
        bool isNewConnection = false;
        if(con == null) { con = DataBaseManager.Instance.GetConnection(); isNewConnection = true; }
        con.BeginTransaction();
        try
        {
            // id is the last placeholder because it belongs to the WHERE clause, so it is bound
            // after the eleven SET values. An id with no row updates nothing, which SQL does not
            // treat as an error.
            SQLiteQuery qr = new SQLiteQuery(con, "UPDATE skills SET name = ?, category = ?, description = ?, cost = ?, cast_time = ?, recast_time = ?, effective_range = ?, character_animation_id = ?, icon = ?, created_at = ?, updated_at = ? WHERE id = ?");
            qr.Bind(obj.Name());
            qr.Bind(obj.Category());
            qr.Bind(obj.Description());
            qr.Bind((long)obj.Cost());
            qr.Bind((long)obj.CastTime());
            qr.Bind((long)obj.RecastTime());
            qr.Bind((long)obj.EffectiveRange());
            qr.Bind((long)obj.CharacterAnimationId());
            qr.Bind((long)obj.Icon());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            qr.Bind((long)obj.Id());
            qr.Step();
            qr.Release();
            con.Commit();
        }
        catch(Exception err)
        {
            con.RollBack();
            if(isNewConnection) con.Close(true);
            throw err;
        }
        if(isNewConnection) con.Close();
    }

    static public void DoUpsert(BaseSkills obj, SQLiteConnection con = null)
    {
        bool isNewConnection = false;
        if(con == null) { con = DataBaseManager.Instance.GetConnection(); isNewConnection = true; }
        con.BeginTransaction();
        try
        {
            // INSERT OR REPLACE lets SQLite remove a conflicting row before inserting, so the call
            // succeeds whether or not the row exists.
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT OR REPLACE INTO skills (id, name, category, description, cost, cast_time, recast_time, effective_range, character_animation_id, icon, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
            qr.Bind((long)obj.Id());
            qr.Bind(obj.Name());
            qr.Bind(obj.Category());
            qr.Bind(obj.Description());
            qr.Bind((long)obj.Cost());
            qr.Bind((long)obj.CastTime());
            qr.Bind((long)obj.RecastTime());
            qr.Bind((long)obj.EffectiveRange());
            qr.Bind((long)obj.CharacterAnimationId());
            qr.Bind((long)obj.Icon());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            qr.Step();
            qr.Release();
            con.Commit();
        }
        catch(Exception err)
        {
            con.RollBack();
            if(isNewConnection) con.Close(true);
            throw err;
        }
        if(isNewConnection) con.Close();
    }

    static public void DoUpsert(BaseSkills[] objs, SQLiteConnection con = null, Action progless = null)
    {
        // Null or empty input returns before any connection is obtained.
        if(objs == null || objs.Length <= 0) return;
        bool isNewConnection = false;
        if(con == null) { con = DataBaseManager.Instance.GetConnection(); isNewConnection = true; }
        con.BeginTransaction();
        try
        {
            // Both statements are prepared once and reused for every object. Reset and
            // ClearBindings after each Step ready them for the next set of values.
            SQLiteQuery deleteQuery = new SQLiteQuery(con, "DELETE FROM skills WHERE id = ?");
            SQLiteQuery insertQuery = new SQLiteQuery(con, "INSERT INTO skills (id, name, category, description, cost, cast_time, recast_time, effective_range, character_animation_id, icon, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
            foreach(BaseSkills obj in objs)
            {
                // Deleting the id before inserting replaces any stored row. If the array holds the
                // same id twice, the later object's values are what remain.
                deleteQuery.Bind((long)obj.Id());
                deleteQuery.Step();
                deleteQuery.Reset();
                deleteQuery.ClearBindings();
                insertQuery.Bind((long)obj.Id());
                insertQuery.Bind(obj.Name());
                insertQuery.Bind(obj.Category());
                insertQuery.Bind(obj.Description());
                insertQuery.Bind((long)obj.Cost());
                insertQuery.Bind((long)obj.CastTime());
                insertQuery.Bind((long)obj.RecastTime());
                insertQuery.Bind((long)obj.EffectiveRange());
                insertQuery.Bind((long)obj.CharacterAnimationId());
                insertQuery.Bind((long)obj.Icon());
                insertQuery.Bind(obj.CreatedAt());
                insertQuery.Bind(obj.UpdatedAt());
                insertQuery.Step();
                insertQuery.Reset();
                insertQuery.ClearBindings();
                // progless is invoked once per object after its row is written, so n objects give
                // n calls; it may be null.
                if(progless != null) progless();
            }
            deleteQuery.Release();
            insertQuery.Release();
            // All objects are committed together, so an error on any one of them rolls back the
            // whole batch.
            con.Commit();
        }
        catch(Exception err)
        {
            con.RollBack();
            if(isNewConnection) con.Close(true);
            throw err;
        }
        if(isNewConnection) con.Close();
    }

    static public void DoDelete(BaseSkills obj, SQLiteConnection con = null)
    {
        bool isNewConnection = false;
        if(con == null) { con = DataBaseManager.Instance.GetConnection(); isNewConnection = true; }
        con.BeginTransaction();
        try
        {
            // Deleting an id that has no row affects nothing and is not an error. The cache entry
            // is removed by BaseSkills.Delete, not here.
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM skills WHERE id = ?");
            qr.Bind((long)obj.Id());
            qr.Step();
            qr.Release();
            con.Commit();
        }
        catch(Exception err)
        {
            con.RollBack();
            if(isNewConnection) con.Close(true);
            throw err;
        }
        if(isNewConnection) con.Close();
    }

    static public void DoDeleteAll(SQLiteConnection con = null)
    {
        bool isNewConnection = false;
        if(con == null) { con = DataBaseManager.Instance.GetConnection(); isNewConnection = true; }
        con.BeginTransaction();
        try
        {
            // Clears every row. EntityCache, including the id list RetrieveAll reuses, is not
            // changed here.
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM skills");
            qr.Step();
            qr.Release();
            con.Commit();
        }
        catch(Exception err)
        {
            con.RollBack();
            if(isNewConnection) con.Close(true);
            throw err;
        }
        if(isNewConnection) con.Close();
    }
}
