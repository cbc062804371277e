/*
 * Maps follows rows to Follows entities through static methods that share EntityCache. Cache-aware
 * reads fetch only missing ids and cache what they load, while the WithoutCache reads always query
 * and never store. A connection may be passed in and stays open; otherwise each method opens one
 * from DataBaseManager and closes it before returning. Insert, update, upsert and delete each run
 * in their own transaction, roll back and rethrow on error, and do not touch the cache, so
 * BaseFollows.Delete removes the cache entry itself.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The Follows type argument picks the EntityCache entries used here, and Fetch, FetchAll and
/// RETRIEVE_ALL_CACHE_KEY come from EntityPeerBase.
/// </summary>
public class BaseFollowsPeer : EntityPeerBase<Follows>
{
    public BaseFollowsPeer()
    {
    }

    /// <summary>
    /// Returns the cached Follows for pk if there is one; otherwise it loads the row and caches it.
    /// A missing row gives null, and nothing is cached for it.
    /// </summary>
    public static Follows RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        Follows follows = EntityCache.EntityForKey<Follows>(pk);

        if (follows==null){
            follows = RetrieveByPKWithoutCache(pk, con);

            if (follows!=null)
                EntityCache.SetEntityForKey<Follows>(follows, pk);
        }

        return follows;
    }

    public static Follows RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
    {
        // Set only when the connection is opened here, so that the method knows it must close it;
        // no transaction is started for this read.
        bool useTransaction = false;

        if(con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            useTransaction = true;
        }

        Follows            follows = null;
        // LIMIT 1 with the bound id gives Fetch one row at most.
        SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM follows WHERE id = ? LIMIT 1 ;");
        qr.Bind(pk);
        follows = Fetch(qr);
        qr.Release ();

        if(useTransaction)
            con.Close (false);

        return follows;
    }

    /// <summary>
    /// Loads many follows with at most one query: cached ids are taken from EntityCache, and the
    /// rest are fetched together and cached under each entity's Id. Order follows cache hits first,
    /// then query results, and ids without a row are dropped. Example: for {4, 1} with 1 cached,
    /// the list is 1 then 4, or just 1 if id 4 has no row.
    /// </summary>
    public static List<Follows> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
        if(pks == null || pks.Length <= 0)
            return new List<Follows>();

        List<Follows> ret = new List<Follows>();
        List<ulong> pksNoCacheList = new List<ulong>();
        
        foreach(ulong pk in pks) {

            Follows v = EntityCache.EntityForKey<Follows>(pk);
            if(v != null)
                ret.Add(v);
            else
                pksNoCacheList.Add(pk);
        }
        
        // When every id is cached this passes an empty array, and the callee returns at once
        // without opening a connection.
        List<Follows> newObjs = RetrieveByPKsWithoutCache(pksNoCacheList.ToArray(), con);
        ret.AddRange(newObjs);

        foreach(Follows v in newObjs)
            EntityCache.SetEntityForKey<Follows>(v, v.Id());

        return ret;
    }

    public static List<Follows> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
    {
        if(pks == null || pks.Length <= 0)
            return new List<Follows>();
        
        bool useTransaction = false;
        
        if(con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            useTransaction = true;
        }
        
        // The ulong ids are written as decimal text into the IN list, so {10, 20, 30} gives WHERE
        // id IN (10,20,30), and the query grows with the number of ids.
        string[] sPks = Array.ConvertAll(pks, i => i.ToString());
        
        SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM follows WHERE id IN (" + string.Join (",", sPks) + ") ;");
        List<Follows> ret = FetchAll(qr);
        qr.Release();
        qr = null;

        if(useTransaction)
            con.Close (false);
        
        return ret;
    }

    /// <summary>
    /// Reads the full id list once and keeps it in the cache under RETRIEVE_ALL_CACHE_KEY. Later
    /// calls take ids from that array, not from the table, and load the entities through
    /// RetrieveByPKs.
    /// </summary>
    public static List<Follows> RetrieveAll(SQLiteConnection con = null)
    {
        ulong[] pks = EntityCache.PrimaryKeyArrayForKey<Follows>(RETRIEVE_ALL_CACHE_KEY);
        
        if(pks == null)
        {
            bool useTransaction = false;
            
            if(con == null)
            {
                con = DataBaseManager.Instance.GetConnection();
                useTransaction = true;
            }
            
            List<ulong> tmp = new List<ulong>();
            
            SQLiteQuery qr = new SQLiteQuery (con, "SELECT id FROM follows ;");
            
            // Collects every id. An empty table gives an empty array, which is cached as well
            // because only a null array is treated as a miss.
            while(qr.Step())
                tmp.Add((ulong)qr.GetLongInteger("id"));
            
            qr.Release();
            qr = null;
            
            pks = tmp.ToArray();
            
            EntityCache.SetPrimaryKeyArrayForKey<Follows>(pks, RETRIEVE_ALL_CACHE_KEY);
            
            if(useTransaction)
            {
                // The owned connection is closed and con is set to null, so RetrieveByPKs opens a
                // fresh one if it needs to query.
                con.Close (false);
                con = null;
            }
        }
        
        List<Follows> all = RetrieveByPKs(pks, con);
        
        // RetrieveByPKs mixes cache hits and loaded rows, so sorting by Id ascending gives a
        // stable order.
        all.Sort(delegate(Follows a, Follows b) {
            return a.Id().CompareTo(b.Id());
        });
        
        return all;
    }

    public static List<Follows> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        bool useTransaction = false;
        
        if(con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            useTransaction = true;
        }

        // A single query of all columns, ordered by id in SQL, with no cache reads or writes.
        SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM follows ORDER BY id ;");
        List<Follows> ret = FetchAll(qr);
        qr.Release();
        qr = null;

        if(useTransaction)
            con.Close (false);

        return ret;
    }

    /// <summary>
    /// Inserts a row from obj's five fields in column order id, player_id, target_id, created_at,
    /// updated_at; an id that already exists makes the insert fail and roll back.
    /// </summary>
    public static void DoInsert(BaseFollows obj, SQLiteConnection con = null)
    {
        bool useTransaction = false;
        
        if(con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            useTransaction = true;
        }
        
        con.BeginTransaction();
        
        try
        {            
            SQLiteQuery qr = new SQLiteQuery (con, "INSERT INTO follows (id, player_id, target_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)");  
            qr.Bind(obj.Id());          
            qr.Bind(obj.PlayerId());          
            qr.Bind(obj.TargetId());          
            qr.Bind(obj.CreatedAt());          
            qr.Bind(obj.UpdatedAt());    
            qr.Step();
            qr.Release ();             
            
            
            con.Commit();
        }
        catch(Exception x)
        {
            // Roll it back.
            con.RollBack();
            
            // A connection supplied by the caller is not closed here, only rolled back, before the
            // exception is rethrown.
            if(useTransaction)
                con.Close(true);
            
            throw x;
        }   
        
        if(useTransaction)
            con.Close (false);
    }

    /// <summary>
    /// Rewrites every non-key column of the row with obj's id; the id is bound last because it
    /// fills the WHERE placeholder. No row changes if the id is absent.
    /// </summary>
    public static void DoUpdate(BaseFollows obj, SQLiteConnection con = null)
    {
        bool useTransaction = false;
        
        if(con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            useTransaction = true;
        }
        
        con.BeginTransaction();
        
        try
        {            
            SQLiteQuery qr = new SQLiteQuery (con, "UPDATE follows SET player_id = ?, target_id = ?, created_at = ?, updated_at = ? WHERE id = ?");              
            qr.Bind(obj.PlayerId());          
            qr.Bind(obj.TargetId());          
            qr.Bind(obj.CreatedAt());          
            qr.Bind(obj.UpdatedAt());          
            qr.Bind(obj.Id());    
            qr.Step();
            qr.Release ();
            
            
            con.Commit();
        }
        catch(Exception x)
        {
            // Roll it back.
            con.RollBack();
            
            if(useTransaction)
                con.Close(true);
            
            throw x;
        }   
        
        if(useTransaction)
            con.Close (false);
    }

    public static void DoUpsert(BaseFollows obj, SQLiteConnection con = null)
    {
        bool useTransaction = false;
        
        if(con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            useTransaction = true;
        }
        
        con.BeginTransaction();
        
        try
        {            
            // An existing row with the same id is replaced; otherwise a new row is inserted.
            SQLiteQuery qr = new SQLiteQuery (con, "INSERT OR REPLACE INTO follows (id, player_id, target_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)");  
            qr.Bind(obj.Id());          
            qr.Bind(obj.PlayerId());          
            qr.Bind(obj.TargetId());          
            qr.Bind(obj.CreatedAt());          
            qr.Bind(obj.UpdatedAt());    
            qr.Step();
            qr.Release ();             
            
            
            con.Commit();
        }
        catch(Exception x)
        {
            // Roll it back.
            con.RollBack();
            
            if(useTransaction)
                con.Close(true);
            
            throw x;
        }   
        
        if(useTransaction)
            con.Close (false);
    }

    /// <summary>
    /// Replaces a batch inside one transaction by deleting each object's row and then inserting it
    /// again. A null or empty array returns at once, and an error on any object rolls back every
    /// row of the batch.
    /// </summary>
    public static void DoUpsert(BaseFollows[] objs, SQLiteConnection con = null, Action progless = null)
    {
        if(objs == null || objs.Length <= 0)
            return;

        bool useTransaction = false;
        
        if(con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            useTransaction = true;
        }
        
        con.BeginTransaction();
        
        try
        {
            SQLiteQuery qr_delete = new SQLiteQuery(con, "DELETE FROM follows WHERE id = ?");          

            // Prepared once before the loop and reused for each object, as is the delete statement
            // above.
            SQLiteQuery qr = new SQLiteQuery (con, "INSERT INTO follows (id, player_id, target_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)");  
            for(int i = 0; i < objs.Length; i++)
            {
                BaseFollows obj = objs[i];
                qr_delete.Bind(obj.Id());
                qr_delete.Step();
                // Reset and ClearBindings ready the statement for the next object so that its Bind
                // calls fill the placeholders from the first one again.
                qr_delete.Reset();
                qr_delete.ClearBindings();

                qr.Bind(obj.Id());          
                qr.Bind(obj.PlayerId());          
                qr.Bind(obj.TargetId());          
                qr.Bind(obj.CreatedAt());          
                qr.Bind(obj.UpdatedAt());    
                qr.Step();
                qr.Reset();
                qr.ClearBindings();
                
                // Called after each object, five times for five objects, before the batch is
                // committed.
                if(progless != null)
                    progless();
            }
            qr_delete.Release();
            qr.Release();            
            
            
            con.Commit();
        }
        catch(Exception x)
        {
            // Roll it back.
            con.RollBack();
            
            if(useTransaction)
                con.Close(true);
            
            throw x;
        }   
        
        if(useTransaction)
            con.Close (false);
    }

    /// <summary>
    /// Removes the row whose id matches obj; EntityCache is left unchanged here.
    /// </summary>
    public static void DoDelete(BaseFollows obj, SQLiteConnection con = null)
    {
        bool useTransaction = false;
        
        if(con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            useTransaction = true;
        }
        
        con.BeginTransaction();
        
        try
        {            
            SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM follows WHERE id = ?");  
            qr.Bind(obj.Id());    
            qr.Step();
            qr.Release ();
            
            
            con.Commit();
        }
        catch(Exception x)
        {
            // Roll it back.
            con.RollBack();
            
            if(useTransaction)
                con.Close(true);
            
            throw x;
        }   
        
        if(useTransaction)
            con.Close (false);
    }

    /// <summary>
    /// Deletes every follows row; the cached entities and the cached RetrieveAll id array stay as
    /// they were.
    /// </summary>
    public static void DoDeleteAll(SQLiteConnection con = null)
    {
        bool useTransaction = false;
        
        if(con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            useTransaction = true;
        }
        
        con.BeginTransaction();
        
        try
        {            
            SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM follows");
            qr.Step();
            qr.Release ();
            
            
            con.Commit();
        }
        catch(Exception x)
        {
            // Roll it back.
            con.RollBack();
            
            if(useTransaction)
                con.Close(true);
            
            throw x;
        }   
        
        if(useTransaction)
            con.Close (false);
    }
}
