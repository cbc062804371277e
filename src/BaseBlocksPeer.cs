/*
 * Reads and writes rows of the blocks table for Blocks entities; it is the persistence layer that
 * BaseBlocks calls for Save, Replace and Delete. Single and bulk lookups check EntityCache by id
 * before querying, and RetrieveAll also caches the array of all ids; the WithoutCache variants
 * always go to the database. Every database access runs on the caller's connection when one is
 * given, or on one opened from DataBaseManager and closed by the method that opened it. Each write
 * runs in a transaction; on failure it is rolled back and an owned connection is closed before the
 * exception is rethrown.
 */
using System;
using System.Collections.Generic;

public class BaseBlocksPeer : EntityPeerBase< Blocks >
{
    public BaseBlocksPeer() { }

    /// <summary>
    /// A cache hit returns the cached entity without a query. Only non-null results are cached, so
    /// an id with no row is queried again on every call.
    /// </summary>
    public static Blocks RetrieveByPK(UInt64 pk, SQLiteConnection con = null)
    {
        var entity = EntityCache.EntityForKey<Blocks>(pk);
        if (entity == null)       
        {       
            entity = RetrieveByPKWithoutCache(pk, con);
            
            if (entity != null){
                EntityCache.SetEntityForKey<Blocks>(entity, pk);
            }
        }
        return entity;       
    }

    public static Blocks RetrieveByPKWithoutCache(UInt64 pk, SQLiteConnection con = null)
    {
        // isCon marks a connection opened by this method, so only this method closes it; a
        // caller's connection stays open.
        var isCon = false;
        if (null == con)
        {
            con = DataBaseManager.Instance.GetConnection();
            isCon = true;
        }
        
        // Create the entity that we will populate from the DB
        Blocks obj = null;

        // Prepare the query
        SQLiteQuery qr = new SQLiteQuery (con, 
            "SELECT * " +
            "FROM blocks " +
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
    /// Result order is cached entities in pks order first, then fetched ones in query order. For
    /// example, pks {4, 2, 8} with only 8 cached gives 8, then 4 and 2 as SQLite returns them. Ids
    /// without a row are left out, and each fetched entity is added to the cache under its Id.
    /// </summary>
    public static List< Blocks > RetrieveByPKs(UInt64[] pks, SQLiteConnection con = null)
    {
        if (null == pks || pks.Length <= 0) { return new List< Blocks >(); }
        
        List< Blocks > fetchEntities = new List< Blocks >();
        List< UInt64 > fetchTargetPks = new List< UInt64 >();
        foreach(var pk in pks){
            var entity = EntityCache.EntityForKey<Blocks>(pk);
            if (entity != null)       
            {           
                fetchEntities.Add(entity);
            }else{
                fetchTargetPks.Add(pk);
            }
        }

        // With every key cached, the miss array is empty and RetrieveByPKsWithoutCache returns an
        // empty list without opening a connection.
        var fetchedEntities = RetrieveByPKsWithoutCache(fetchTargetPks.ToArray(), con);
        fetchEntities.AddRange(fetchedEntities);
        foreach(var entity in fetchedEntities){
            EntityCache.SetEntityForKey<Blocks>(entity , entity.Id());
        }
        return fetchEntities;       
    }

    public static List< Blocks > RetrieveByPKsWithoutCache(UInt64[] pks, SQLiteConnection con = null)
    {
        if (null == pks || pks.Length <= 0) { return new List< Blocks >(); }
        
        var isCon = false;
        if (null == con)
        {
            con = DataBaseManager.Instance.GetConnection();
            isCon = true;
        }
        
        // Each ulong id is written in decimal and joined with commas, so {4, 2} becomes "IN
        // (4,2)". The early return above avoids an empty "IN ()".
        var ids = System.Array.ConvertAll(pks, i => i.ToString());
        
        SQLiteQuery qr = new SQLiteQuery (con, 
            "SELECT * " +
            "FROM blocks " +
            "WHERE id IN (" + string.Join(",", ids) + ") " +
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
    /// Loads every Blocks entity. The full id array is cached once under RETRIEVE_ALL_CACHE_KEY,
    /// then the entities come from RetrieveByPKs and are sorted by Id. No method in this class
    /// updates that cached array after inserts or deletes.
    /// </summary>
    public static List< Blocks > RetrieveAll(SQLiteConnection con = null)
    {
        var objs = EntityCache.PrimaryKeyArrayForKey< Blocks >(RETRIEVE_ALL_CACHE_KEY);
        if (null == objs)
        {
            var isCon = false;
            if (null == con)
            {
                con = DataBaseManager.Instance.GetConnection();
                isCon = true;
            }
            
            var ids = new List< UInt64 >();
            SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM blocks ;");
            while(qr.Step())
            {
               ids.Add((UInt64)qr.GetLongInteger("id"));
            }
            qr.Release();
            qr = null;
            
            objs = ids.ToArray();            
            EntityCache.SetPrimaryKeyArrayForKey< Blocks >(objs, RETRIEVE_ALL_CACHE_KEY);
            
            if (isCon)
            {
                con.Close();
                // con is nulled after closing so that RetrieveByPKs opens a new connection rather
                // than receiving the closed one.
                con = null;
            }
        }

        var entities = RetrieveByPKs(objs, con);
        // Sorting is needed because RetrieveByPKs puts cached entities ahead of fetched ones.
        // Sorting by Id makes the result ascending no matter which ids were cached.
        entities.Sort( (Blocks a, Blocks b) => a.Id().CompareTo(b.Id()) );
        return entities;
    }

    /// <summary>
    /// Skips EntityCache for both reading and storing, and relies on ORDER BY id for ascending
    /// order.
    /// </summary>
    public static List< Blocks > RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        var isCon = false;
        if (null == con)
        {
            con = DataBaseManager.Instance.GetConnection();
            isCon = true;
        }
        
        SQLiteQuery qr = new SQLiteQuery (con, 
            "SELECT * " +
            "FROM blocks " +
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
    /// Inserts a new row; BaseBlocks.DoSave calls this for objects not yet stored. The Bind calls
    /// follow the column list in order, starting with id.
    /// </summary>
    public static void DoInsert(BaseBlocks obj, SQLiteConnection con = null)
    {
        var isCon = false;
        if (null == con)
        {
            con = DataBaseManager.Instance.GetConnection();
            isCon = true;
        }

        // This transaction is begun even when the caller, such as BaseBlocks.Save, has already
        // begun one on the same connection.
        con.BeginTransaction();
        try
        {
            // Prepare the query
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO blocks (id, player_id, target_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)");

            // Set the parameters
            qr.Bind(obj.Id());
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.TargetId());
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
    /// Writes the four non-key columns to the row matching obj.Id(). Id is bound fifth because the
    /// WHERE placeholder follows the four SET placeholders. BaseBlocks.DoSave calls this only for
    /// stored, modified objects.
    /// </summary>
    public static void DoUpdate(BaseBlocks obj, SQLiteConnection con = null)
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
            "UPDATE blocks SET player_id = ?, target_id = ?, created_at = ?, updated_at = ? " +
            "WHERE id = ?");

        // Set the parameters
        qr.Bind (obj.PlayerId());
        qr.Bind (obj.TargetId());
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
    /// Used by BaseBlocks.Replace. INSERT OR REPLACE writes the row whether or not the id already
    /// exists.
    /// </summary>
    public static void DoUpsert(BaseBlocks obj, SQLiteConnection con = null)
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
        SQLiteQuery qr = new SQLiteQuery (con, "INSERT OR REPLACE INTO blocks (id, player_id, target_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)");

        // Set the parameters
        qr.Bind(obj.Id());
        qr.Bind(obj.PlayerId());
        qr.Bind(obj.TargetId());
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
    /// Writes many objects in a single transaction, reusing one prepared delete and one prepared
    /// insert. Each object's old row, if any, is deleted by id before the new row is inserted. A
    /// null or empty array returns before a connection is opened, and a failure on any object rolls
    /// back the objects already written in this call.
    /// </summary>
    public static void DoUpsert(BaseBlocks[] objs, SQLiteConnection con = null, System.Action progless = null)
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
            SQLiteQuery qrDel = new SQLiteQuery(con, "DELETE FROM blocks WHERE id = ?");
            
            SQLiteQuery qrIns = new SQLiteQuery(con, "INSERT INTO blocks (id, player_id, target_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)");
            
            foreach (var obj in objs)
            {
                // Delete
                qrDel.Bind(obj.Id());
                qrDel.Step ();
                // Reset and ClearBindings prepare the statement to run again with the next
                // object's values.
                qrDel.Reset();
                qrDel.ClearBindings();

                // Insert
                qrIns.Bind(obj.Id());
                qrIns.Bind(obj.PlayerId());
                qrIns.Bind(obj.TargetId());
                qrIns.Bind(obj.CreatedAt());
                qrIns.Bind(obj.UpdatedAt());

                qrIns.Step ();
                qrIns.Reset();
                qrIns.ClearBindings();
                
                // The optional progless callback runs after each successful insert, once per
                // object.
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
    /// Removes the row with obj's id. BaseBlocks.Delete calls this and then evicts the entity from
    /// EntityCache itself.
    /// </summary>
    public static void DoDelete(BaseBlocks obj, SQLiteConnection con = null)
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
            "DELETE FROM blocks WHERE id = ?");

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
    /// Clears the whole blocks table. No EntityCache entries are removed here, neither single
    /// entities nor the RETRIEVE_ALL id array.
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
            "DELETE FROM blocks");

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
