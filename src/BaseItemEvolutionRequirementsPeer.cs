using System;
using System.Collections.Generic;
/// <summary>
/// Peer for the item_evolution_requirements table. A null connection argument makes a method open
/// and close its own connection, and a supplied connection stays open for its owner.
/// </summary>
public class BaseItemEvolutionRequirementsPeer : EntityPeerBase<ItemEvolutionRequirements>
{
	public BaseItemEvolutionRequirementsPeer ()
	{
	}
	/// <summary>
	/// RetrieveByPK - Retrieves the ItemEvolutionRequirements for the given key
	/// </summary>
    /// <param name="pk">ulong - key to retrieve the an instance of ItemEvolutionRequirements</param>    
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
	/// <returns>Returns an instance of type ItemEvolutionRequirements, otherwise NULL if not found.</returns>
    public static ItemEvolutionRequirements RetrieveByPK(ulong  pk, SQLiteConnection con = null){
        // The cache is consulted first. Changes made through the WithoutCache or Do* methods are
        // not seen here while an entry is cached.
        ItemEvolutionRequirements result = EntityCache.EntityForKey<ItemEvolutionRequirements>(pk);
        if (result == null)
        {
            // A miss that finds no row is not cached, so a missing key queries the database every
            // time.
            result = RetrieveByPKWithoutCache(pk, con);
            if (result != null)
            {
                EntityCache.SetEntityForKey<ItemEvolutionRequirements>(result, pk);
            }
        }
        return result;
	}

    /// <summary>
	/// RetrieveByPKWithoutCache - Retrieves the ItemEvolutionRequirements for the given key
	/// </summary>
    /// <param name="pk">ulong - key to retrieve the an instance of ItemEvolutionRequirements</param>    
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
	/// <returns>Returns an instance of type ItemEvolutionRequirements, otherwise NULL if not found.</returns>
	public static ItemEvolutionRequirements RetrieveByPKWithoutCache(ulong  pk, SQLiteConnection con = null){
        // This records whether this method owns the connection, so only an owned connection is
        // closed.
        bool isConXNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            isConXNull = true;
        }
		ItemEvolutionRequirements result = null;
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM item_evolution_requirements WHERE id = ? LIMIT 1 ;" );

        // The key is bound as a parameter.
        qr.Bind(pk); 
        
        result = Fetch(qr); 

        qr.Release(); 
        if (isConXNull)
        {
            con.Close();
        }
		return 	result;
	}

    /// <summary>
    /// RetrieveByPKs - Retrieves the ItemEvolutionRequirements for the given keys
    /// </summary>
    /// <param name="pks">ulong[] - keys to retrieve instances of ItemEvolutionRequirements</param>    
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    /// <returns>Returns a List< ItemEvolutionRequirements> with the given ROWIDs</returns>
    public static List<ItemEvolutionRequirements> RetrieveByPKs(ulong[]  pks, SQLiteConnection con = null)
    {
        // A null or empty key array returns an empty list without opening a connection.
        if (pks == null || pks.Length <= 0)
        {
            return new List<ItemEvolutionRequirements>();
        }

        List<ItemEvolutionRequirements> cached = new List<ItemEvolutionRequirements>();
        List<ulong> todo = new List<ulong>();
        // Cached rows come first and fetched rows after, so the result is not in the order of pks.
        // Duplicate keys that hit the cache appear once per occurrence.
        foreach (var pk in pks)
        {
            var entity = EntityCache.EntityForKey<ItemEvolutionRequirements>(pk);
            if (entity != null)
            {
                cached.Add(entity);
            }
            else
            {
                todo.Add(pk);
            }
        }
        var fetched = RetrieveByPKsWithoutCache(todo.ToArray() ,con);
        cached.AddRange(fetched);
        foreach(var c in fetched)
        {
            // Fetched rows are cached by their own Id. Keys with no row are not cached.
            EntityCache.SetEntityForKey<ItemEvolutionRequirements>(c, c.Id());
        }
        return cached;
    }

    /// <summary>
    /// RetrieveByPKsWithoutCache - Retrieves the ItemEvolutionRequirements for the given keys
    /// </summary>
    /// <param name="pks">ulong[] - ROWIDs to retrieve instances of ItemEvolutionRequirements</param>    
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    /// <returns>Returns a List< ItemEvolutionRequirements> with the given ROWIDs</returns>
    public static List<ItemEvolutionRequirements> RetrieveByPKsWithoutCache(ulong[]  pks, SQLiteConnection con = null)
    {
        // This guard keeps the IN clause from being empty, which would be invalid SQL.
        if(pks == null || pks.Length <= 0) 
        {
            return new List<ItemEvolutionRequirements>();
        }
        
        bool isConXNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            isConXNull = true;
        }
        // The keys are spliced into the SQL as decimal text. For example, {3, 7} becomes "IN
        // (3,7)". Duplicate keys return a row once.
        var arr = Array.ConvertAll(pks, new Converter<ulong, string>(delegate(ulong i) { return i.ToString();  } ) );
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM item_evolution_requirements WHERE id IN (" + String.Join(",", arr) +") ;" );
        List<ItemEvolutionRequirements> result = FetchAll(qr);
        
        qr.Release(); 
        qr = null;
        if (isConXNull)
        {
            con.Close();
        }
        return result; 
    }

    /// <summary>
    /// RetrieveAll - Retrieves all of the ItemEvolutionRequirementss
    /// </summary>
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    /// <returns>Returns a List< ItemEvolutionRequirements> with all of the ItemEvolutionRequirementss</returns>
    public static List<ItemEvolutionRequirements> RetrieveAll(SQLiteConnection con = null)
    {
        // The cached id list is not refreshed when rows are added or removed later, so it stays as
        // first read until that entry is replaced.
        var pks = EntityCache.PrimaryKeyArrayForKey<ItemEvolutionRequirements> (RETRIEVE_ALL_CACHE_KEY);
        if(pks == null)
        {
            bool isConXNull = false;
            if (con == null)
            {
                con = DataBaseManager.Instance.GetConnection();
                isConXNull = true;
            }
            var sqlString = "SELECT id FROM item_evolution_requirements ;" ;
            List<ulong> result = new List<ulong> ();
            SQLiteQuery qr = new SQLiteQuery (con, sqlString);
            while (qr.Step()) {
                // Ids are signed 64-bit in SQLite and cast to ulong, so a negative value wraps.
                result.Add((ulong)qr.GetLongInteger("id"));
            }

            qr.Release(); 
            qr = null;
            pks = result.ToArray();
            EntityCache.SetPrimaryKeyArrayForKey<ItemEvolutionRequirements>(pks, RETRIEVE_ALL_CACHE_KEY);
            if (isConXNull)
            {
                con.Close();
                // The connection is nulled so that RetrieveByPKs opens its own connection rather
                // than using this closed one.
                con = null;
            }
        }

        var all = RetrieveByPKs(pks, con);
        // The sort restores id order, because cached rows are returned ahead of fetched ones.
        all.Sort((ItemEvolutionRequirements a, ItemEvolutionRequirements b) => { return a.Id().CompareTo(b.Id()); });
        return all;
    }

    /// <summary>
    /// RetrieveAllWithoutCache - Retrieves all of the ItemEvolutionRequirementss
    /// </summary>
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    /// <returns>Returns a List< ItemEvolutionRequirements> with all of the ItemEvolutionRequirementss</returns>
    public static List<ItemEvolutionRequirements> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        bool isConXNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            isConXNull = true;
        }
        // This bypasses the cache completely and neither reads nor fills it.
        var sqlString = "SELECT * FROM item_evolution_requirements ORDER BY id ;";
        
        SQLiteQuery qr = new SQLiteQuery(con, sqlString);
        List<ItemEvolutionRequirements> result = FetchAll(qr);

        qr.Release(); 
        qr = null;
        if (isConXNull)
        {
            con.Close();
        }
        return result; 
    }

    /// <summary>
    /// DoInsert - Immediately Inserts a new record in the item_evolution_requirements Table
    /// </summary>
    /// <param name="obj">BaseItemEvolutionRequirements - an instance of a ItemEvolutionRequirements object to be inserted into the item_evolution_requirements Table.</param>
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    public static void DoInsert(BaseItemEvolutionRequirements obj, SQLiteConnection con = null)
    {
        bool isConXNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            isConXNull = true;
        }
        // This is a separate transaction, which callers such as Save and Delete nest inside their
        // own on the same connection.
        con.BeginTransaction();
        try
        {
            var sqlString = "INSERT INTO item_evolution_requirements (id, item_id, source_item_id, count, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";
            SQLiteQuery qry = new SQLiteQuery(con, sqlString);
            qry.Bind(obj.Id());
            qry.Bind(obj.ItemId());
            qry.Bind(obj.SourceItemId());
            qry.Bind(obj.Count());
            qry.Bind(obj.CreatedAt());
            qry.Bind(obj.UpdatedAt());
            // This is a plain INSERT, so a duplicate id makes it throw, and the transaction is
            // rolled back.
            qry.Step();
            qry.Release();
            con.Commit();
        }
        catch(Exception e)
        {
            // On error the work is rolled back, a connection opened here is closed with
            // Close(true), and the exception is rethrown. "throw e" loses the original stack
            // trace.
            con.RollBack();
            if(isConXNull)
            {
                con.Close(true);
            }
            throw e;
        }
        if (isConXNull)
        {
            con.Close();
        }
    }

    /// <summary>
    /// DoUpdate - Immediately updates a record in the item_evolution_requirements Table
    /// </summary>
    /// <param name="obj">BaseItemEvolutionRequirements - an instance of a ItemEvolutionRequirements object to be updated in the item_evolution_requirements Table.</param>
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    public static void DoUpdate(BaseItemEvolutionRequirements obj, SQLiteConnection con = null)
    {
        bool isConXNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            isConXNull = true;
        }
        
        con.BeginTransaction();
        try
        {
            // Id is bound last for the WHERE clause. The bind order must match the placeholders.
            var sqlString = "UPDATE item_evolution_requirements SET item_id = ?, source_item_id = ?, count = ?, created_at = ?, updated_at = ? WHERE id = ?";
            SQLiteQuery qry = new SQLiteQuery(con, sqlString);
            qry.Bind(obj.ItemId());
            qry.Bind(obj.SourceItemId());
            qry.Bind(obj.Count());
            qry.Bind(obj.CreatedAt());
            qry.Bind(obj.UpdatedAt());
            qry.Bind(obj.Id());
            // When no row has this id, nothing is updated and no error is raised.
            qry.Step();
            qry.Release();
            con.Commit();
        }
        catch(Exception e)
        {
            con.RollBack();
            if(isConXNull)
            {
                con.Close(true);
            }
            throw e;
        }
        if (isConXNull)
        {
            con.Close();
        }
    }

    /// <summary>
    /// DoUpsert - Immediately Inserts or Updates a record in the item_evolution_requirements Table
    /// </summary>
    /// <param name="obj">BaseItemEvolutionRequirements - an instance of a ItemEvolutionRequirements object to be inserted or updated in the item_evolution_requirements Table.</param>
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    public static void DoUpsert(BaseItemEvolutionRequirements obj, SQLiteConnection con = null)
    {
        bool isConXNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            isConXNull = true;
        }
        con.BeginTransaction();
        try
        {
            // INSERT OR REPLACE removes any conflicting row and writes all columns from obj.
            var sqlString = "INSERT OR REPLACE INTO item_evolution_requirements (id, item_id, source_item_id, count, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";
            SQLiteQuery qry = new SQLiteQuery(con, sqlString);
            qry.Bind(obj.Id());
            qry.Bind(obj.ItemId());
            qry.Bind(obj.SourceItemId());
            qry.Bind(obj.Count());
            qry.Bind(obj.CreatedAt());
            qry.Bind(obj.UpdatedAt());
            qry.Step();
            qry.Release();
            con.Commit();
        }
        catch(Exception e)
        {
            con.RollBack();
            if(isConXNull)
            {
                con.Close(true);
            }
            throw e;
        }
        if (isConXNull)
        {
            con.Close();
        }
    }

    /// <summary>
    /// DoUpsert - Immediately Inserts or Updates a list of ItemEvolutionRequirements in the item_evolution_requirements Table
    /// </summary>
    /// <param name="objs">BaseItemEvolutionRequirements[] - an array of ItemEvolutionRequirements to be inserted or updated.</param>
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    /// <param name="progless">System.Action - The callback to make to report the progress of the insert or update.</param>
    public static void DoUpsert(BaseItemEvolutionRequirements[] objs, SQLiteConnection con = null, Action progless = null)
    {
        // Empty input returns before any connection is opened.
        if(objs == null || objs.Length <= 0)
        {
            return;
        }
        bool isConXNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            isConXNull = true;
        }
        // All rows are written in one transaction, so one failing row undoes the whole batch.
        con.BeginTransaction();
        try
        {
            // Both statements are prepared once and reused for every row.
            var sqlString = "DELETE FROM item_evolution_requirements WHERE id = ?";
            SQLiteQuery qry = new SQLiteQuery(con, sqlString);
            var sqlString2 = "INSERT INTO item_evolution_requirements (id, item_id, source_item_id, count, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";
            SQLiteQuery qry2 = new SQLiteQuery(con, sqlString2);
            // Each row is deleted and then inserted, so for a repeated id the last element in the
            // array wins.
            for(int i = 0; i < objs.Length; ++i)
            {
                // delete the existing object
                var obj = objs[i];
                qry.Bind(obj.Id());
                qry.Step();
                // The statement must be reset and its bindings cleared before the next row binds.
                qry.Reset();
                qry.ClearBindings();
                // insert the new object
                qry2.Bind(obj.Id());
                qry2.Bind(obj.ItemId());
                qry2.Bind(obj.SourceItemId());
                qry2.Bind(obj.Count());
                qry2.Bind(obj.CreatedAt());
                qry2.Bind(obj.UpdatedAt());
                qry2.Step();
                qry2.Reset();
                qry2.ClearBindings();
                if(progless != null)
                {
                    // The progress callback is called once per row, while the transaction is still
                    // open.
                    progless();
                }
            }
            qry.Release();
            qry2.Release();
            con.Commit();
        }
        catch(Exception e)
        {
            con.RollBack();
            if(isConXNull)
            {
                con.Close(true);
            }
            throw e;
        }
        if (isConXNull)
        {
            con.Close();
        }
    }

    /// <summary>
    /// DoDelete - Immediately Deletes an existing record in the item_evolution_requirements Table
    /// </summary>
    /// <param name="obj">BaseItemEvolutionRequirements - an instance of a ItemEvolutionRequirements object to be deleted from the item_evolution_requirements Table.</param>
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    public static void DoDelete(BaseItemEvolutionRequirements obj, SQLiteConnection con = null)
    {
        bool isConXNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            isConXNull = true;
        }
        con.BeginTransaction();
        try
        {
            var sqlString = "DELETE FROM item_evolution_requirements WHERE id = ?";
            SQLiteQuery qry = new SQLiteQuery(con, sqlString);
            // Only the id is used. A missing id deletes nothing.
            qry.Bind(obj.Id());
            qry.Step();
            qry.Release();
            con.Commit();
        }
        catch(Exception e)
        {
            con.RollBack();

            if(isConXNull)
            {
                con.Close(true);
            }
            throw e;
        }
        if (isConXNull)
        {
            con.Close();
        }
    }

    /// <summary>
    /// DoDeleteAll - Immediately Deletes all records in the item_evolution_requirements Table - BE CAREFUL!!!
    /// </summary>
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    public static void DoDeleteAll(SQLiteConnection con = null)
    {
        bool isConXNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            isConXNull = true;
        }
        con.BeginTransaction();
        try
        {
            // This removes every row. Entity caches, including the cached id list, are left as
            // they were.
            var sqlString = "DELETE FROM item_evolution_requirements";
            SQLiteQuery qry = new SQLiteQuery(con, sqlString);
            qry.Step();
            qry.Release();
            con.Commit();
        }
        catch(Exception e)
        {
            con.RollBack();
            if(isConXNull)
             {
                con.Close(true);
            }
            throw e;
        }
        if (isConXNull)
        {
            con.Close();
        }
    }
}
