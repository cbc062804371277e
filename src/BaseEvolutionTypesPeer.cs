/*
 * Reads and writes rows of the evolution_types table as EvolutionTypes entities through static
 * methods that share EntityCache. The Retrieve methods look in the cache first, query only for
 * what is missing, and store what they load. The WithoutCache variants go straight to the table
 * and leave the cache alone. Each method takes an optional connection: with none it opens one from
 * DataBaseManager and closes it itself, otherwise the caller keeps it open. Write methods run
 * their statements between BeginTransaction and Commit, roll back and rethrow on failure, and make
 * no EntityCache calls.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Fetch, FetchAll and RETRIEVE_ALL_CACHE_KEY come from EntityPeerBase, and the EvolutionTypes type
/// argument picks which cache entries these methods read and write.
/// </summary>
public class BaseEvolutionTypesPeer : EntityPeerBase<EvolutionTypes>
{
    public BaseEvolutionTypesPeer()
    {
    }

    /// <summary>
    /// Cache-first lookup by id. On a miss the table is queried; a found entity is cached under pk.
    /// A missing row returns null and caches nothing, so the next call for that id queries again.
    /// </summary>
    public static EvolutionTypes RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        EvolutionTypes evolutiontypes = EntityCache.EntityForKey<EvolutionTypes>(pk);

        if (evolutiontypes==null){
            evolutiontypes = RetrieveByPKWithoutCache(pk, con);

            if (evolutiontypes!=null)
                EntityCache.SetEntityForKey<EvolutionTypes>(evolutiontypes, pk);
        }

        return evolutiontypes;
    }

    public static EvolutionTypes RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
    {
        // useTransaction only records that this method opened the connection and must close it;
        // reads begin no transaction.
        bool useTransaction = false;

        if(con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            useTransaction = true;
        }

        EvolutionTypes            evolutiontypes = null;
        // The id is bound as a parameter, and LIMIT 1 leaves Fetch at most one row to build the
        // entity from.
        SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM evolution_types WHERE id = ? LIMIT 1 ;");
        qr.Bind(pk);
        evolutiontypes = Fetch(qr);
        qr.Release ();

        // A connection passed in by the caller is left open for its further use.
        if(useTransaction)
            con.Close (false);

        return evolutiontypes;
    }

    /// <summary>
    /// Splits pks into cache hits and misses, loads all misses with one query and caches each
    /// loaded entity under its own Id. The result is not in pks order: hits come first in pks
    /// order, then loaded rows in query order. For pks {5, 2, 9} with only 2 cached, the list
    /// starts with 2, then holds 5 and 9 if they exist; an id with no row is simply absent. A
    /// cached id given twice appears twice, while an uncached duplicate yields one row.
    /// </summary>
    public static List<EvolutionTypes> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
        if(pks == null || pks.Length <= 0)
            return new List<EvolutionTypes>();

        List<EvolutionTypes> ret = new List<EvolutionTypes>();
        List<ulong> pksNoCacheList = new List<ulong>();
        
        foreach(ulong pk in pks) {

            EvolutionTypes v = EntityCache.EntityForKey<EvolutionTypes>(pk);
            if(v != null)
                ret.Add(v);
            else
                pksNoCacheList.Add(pk);
        }
        
        // When every id was a cache hit the array is empty and the callee returns an empty list
        // without opening a connection.
        List<EvolutionTypes> newObjs = RetrieveByPKsWithoutCache(pksNoCacheList.ToArray(), con);
        ret.AddRange(newObjs);

        foreach(EvolutionTypes v in newObjs)
            EntityCache.SetEntityForKey<EvolutionTypes>(v, v.Id());

        return ret;
    }

    public static List<EvolutionTypes> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
    {
        if(pks == null || pks.Length <= 0)
            return new List<EvolutionTypes>();
        
        bool useTransaction = false;
        
        if(con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            useTransaction = true;
        }
        
        // The ids are formatted as decimal integers and joined into the IN list rather than bound,
        // so the SQL text grows with the array; pks {3, 7} produce WHERE id IN (3,7).
        string[] sPks = Array.ConvertAll(pks, i => i.ToString());
        
        SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM evolution_types WHERE id IN (" + string.Join (",", sPks) + ") ;");
        List<EvolutionTypes> ret = FetchAll(qr);
        qr.Release();
        qr = null;

        if(useTransaction)
            con.Close (false);
        
        return ret;
    }

    /// <summary>
    /// Caches the id list apart from the entities under RETRIEVE_ALL_CACHE_KEY. The first call
    /// reads it with SELECT id; later calls reuse the cached array instead of querying for ids, and
    /// then fetch entities through the cache-aware RetrieveByPKs.
    /// </summary>
    public static List<EvolutionTypes> RetrieveAll(SQLiteConnection con = null)
    {
        ulong[] pks = EntityCache.PrimaryKeyArrayForKey<EvolutionTypes>(RETRIEVE_ALL_CACHE_KEY);
        
        if(pks == null)
        {
            bool useTransaction = false;
            
            if(con == null)
            {
                con = DataBaseManager.Instance.GetConnection();
                useTransaction = true;
            }
            
            List<ulong> tmp = new List<ulong>();
            
            SQLiteQuery qr = new SQLiteQuery (con, "SELECT id FROM evolution_types ;");
            
            // Step advances row by row until none remain. An empty table yields an empty array,
            // which is still cached because only null counts as a miss.
            while(qr.Step())
                tmp.Add((ulong)qr.GetLongInteger("id"));
            
            qr.Release();
            qr = null;
            
            pks = tmp.ToArray();
            
            EntityCache.SetPrimaryKeyArrayForKey<EvolutionTypes>(pks, RETRIEVE_ALL_CACHE_KEY);
            
            // Resetting con to null makes RetrieveByPKs open and close its own connection instead
            // of using the one just closed.
            if(useTransaction)
            {
                con.Close (false);
                con = null;
            }
        }
        
        List<EvolutionTypes> all = RetrieveByPKs(pks, con);
        
        // RetrieveByPKs returns cache hits and loaded rows in mixed order, so the list is sorted
        // by ascending Id before it is returned.
        all.Sort(delegate(EvolutionTypes a, EvolutionTypes b) {
            return a.Id().CompareTo(b.Id());
        });
        
        return all;
    }

    public static List<EvolutionTypes> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        bool useTransaction = false;
        
        if(con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            useTransaction = true;
        }

        // Reads every column in one query, and ORDER BY id gives the ascending order that
        // RetrieveAll gets from its sort.
        SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM evolution_types ORDER BY id ;");
        List<EvolutionTypes> ret = FetchAll(qr);
        qr.Release();
        qr = null;

        if(useTransaction)
            con.Close (false);

        return ret;
    }

    /// <summary>
    /// Inserts one row from obj; the bind order must match the column list id, gold, created_at,
    /// updated_at. A row that already has this id makes the insert fail, which leads to the
    /// rollback below.
    /// </summary>
    public static void DoInsert(BaseEvolutionTypes obj, SQLiteConnection con = null)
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
            SQLiteQuery qr = new SQLiteQuery (con, "INSERT INTO evolution_types (id, gold, created_at, updated_at) VALUES (?, ?, ?, ?)");  
            qr.Bind(obj.Id());          
            qr.Bind(obj.Gold());          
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
            
            // Only a connection opened here is closed; a caller's connection stays open after the
            // rollback so the caller can deal with the rethrown exception.
            if(useTransaction)
                con.Close(true);
            
            throw x;
        }   
        
        if(useTransaction)
            con.Close (false);
    }

    /// <summary>
    /// Updates gold and both timestamps of the row whose id equals obj.Id(). The id is bound last
    /// to fill the WHERE placeholder; an id with no row matches nothing.
    /// </summary>
    public static void DoUpdate(BaseEvolutionTypes obj, SQLiteConnection con = null)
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
            SQLiteQuery qr = new SQLiteQuery (con, "UPDATE evolution_types SET gold = ?, created_at = ?, updated_at = ? WHERE id = ?");              
            qr.Bind(obj.Gold());          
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

    public static void DoUpsert(BaseEvolutionTypes obj, SQLiteConnection con = null)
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
            // INSERT OR REPLACE writes the row whether or not the id exists; a row with the same
            // id is replaced by these values.
            SQLiteQuery qr = new SQLiteQuery (con, "INSERT OR REPLACE INTO evolution_types (id, gold, created_at, updated_at) VALUES (?, ?, ?, ?)");  
            qr.Bind(obj.Id());          
            qr.Bind(obj.Gold());          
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
    /// Writes a whole batch in one transaction: for each object the row with its id is deleted,
    /// then a new row is inserted. A null or empty array returns before any connection is opened,
    /// and a failure on any object rolls back the entire batch.
    /// </summary>
    public static void DoUpsert(BaseEvolutionTypes[] objs, SQLiteConnection con = null, Action progless = null)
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
            // Both statements are prepared once and reused for every object in the loop.
            SQLiteQuery qr_delete = new SQLiteQuery(con, "DELETE FROM evolution_types WHERE id = ?");          

            SQLiteQuery qr = new SQLiteQuery (con, "INSERT INTO evolution_types (id, gold, created_at, updated_at) VALUES (?, ?, ?, ?)");  
            for(int i = 0; i < objs.Length; i++)
            {
                BaseEvolutionTypes obj = objs[i];
                qr_delete.Bind(obj.Id());
                qr_delete.Step();
                // Reset and ClearBindings make the statement ready for the next object, so its
                // Bind calls start again at the first placeholder.
                qr_delete.Reset();
                qr_delete.ClearBindings();

                qr.Bind(obj.Id());          
                qr.Bind(obj.Gold());          
                qr.Bind(obj.CreatedAt());          
                qr.Bind(obj.UpdatedAt());    
                qr.Step();
                qr.Reset();
                qr.ClearBindings();
                
                // progless runs once per written object, three times for three objects, and all of
                // these calls happen before the commit.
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
    /// Deletes the row with obj's id inside its own transaction; no EntityCache entry is removed
    /// here.
    /// </summary>
    public static void DoDelete(BaseEvolutionTypes obj, SQLiteConnection con = null)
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
            SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM evolution_types WHERE id = ?");  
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
    /// Empties the whole table with one statement. Cached entities and the cached RetrieveAll id
    /// array are left as they were.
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
            SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM evolution_types");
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
