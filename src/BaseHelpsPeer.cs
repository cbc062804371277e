using System;
using System.Collections.Generic;
/// <summary>
/// Peer for the helps table. Every method takes an optional connection: when it is null the method
/// opens one and closes it before returning, and when the caller supplies one, the caller keeps
/// ownership and must close it.
/// </summary>
public class BaseHelpsPeer : EntityPeerBase<Helps>
{
	public BaseHelpsPeer ()
	{
	}

	/// <summary>
	/// RetrieveByPK - Retrieves the Helps for the given key
	/// </summary>
    /// <param name="pk">ulong - key to retrieve the an instance of Helps</param>    
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
	/// <returns>Returns an instance of type Helps, otherwise NULL if not found.</returns>
    public static Helps RetrieveByPK(ulong  pk, SQLiteConnection con = null){
        // The cache is checked first, so a row changed on disk through the WithoutCache or Do*
        // methods is not seen here until its cache entry is replaced.
        Helps result = EntityCache.EntityForKey<Helps>(pk);
        if (result == null)
        {
            // Only a row that is found gets cached. A missing key is not remembered, so every
            // lookup of it queries the database again.
            result = RetrieveByPKWithoutCache(pk, con);
            if (result != null)
            {
                EntityCache.SetEntityForKey<Helps>(result, pk);
            }
        }
        return result;
	}

    /// <summary>
	/// RetrieveByPKWithoutCache - Retrieves the Helps for the given key
	/// </summary>
    /// <param name="pk">ulong - key to retrieve the an instance of Helps</param>    
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
	/// <returns>Returns an instance of type Helps, otherwise NULL if not found.</returns>
	public static Helps RetrieveByPKWithoutCache(ulong  pk, SQLiteConnection con = null){
        // This records whether the connection was opened here, so that only a connection this
        // method owns gets closed.
        bool isConXNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            isConXNull = true;
        }
		Helps result = null;
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM helps WHERE id = ? LIMIT 1 ;" );

        // The key is bound as a parameter rather than spliced into the SQL text.
        qr.Bind(pk); 
        
        result = Fetch(qr); 

        // The query is released before the connection is closed, so the statement never outlives
        // its connection.
        qr.Release(); 
        if (isConXNull)
        {
            con.Close();
        }
		return 	result;
	}

    /// <summary>
    /// RetrieveByPKs - Retrieves the Helps for the given keys
    /// </summary>
    /// <param name="pks">ulong[] - keys to retrieve instances of Helps</param>    
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    /// <returns>Returns a List< Helps> with the given ROWIDs</returns>
    public static List<Helps> RetrieveByPKs(ulong[]  pks, SQLiteConnection con = null)
    {
        // A null or empty key array returns an empty list without touching the cache or opening a
        // connection.
        if (pks == null || pks.Length <= 0)
        {
            return new List<Helps>();
        }

        List<Helps> cached = new List<Helps>();
        List<ulong> todo = new List<ulong>();
        // Keys found in the cache come first in the result and fetched rows follow, so the result
        // is not in the order of pks. Duplicate keys that hit the cache are added once per
        // occurrence.
        foreach (var pk in pks)
        {
            var entity = EntityCache.EntityForKey<Helps>(pk);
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
            // Fetched rows are cached under their own Id. A requested key with no row adds nothing
            // and is not cached.
            EntityCache.SetEntityForKey<Helps>(c, c.Id());
        }
        return cached;
    }

    /// <summary>
    /// RetrieveByPKsWithoutCache - Retrieves the Helps for the given keys
    /// </summary>
    /// <param name="pks">ulong[] - ROWIDs to retrieve instances of Helps</param>    
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    /// <returns>Returns a List< Helps> with the given ROWIDs</returns>
    public static List<Helps> RetrieveByPKsWithoutCache(ulong[]  pks, SQLiteConnection con = null)
    {
        // This guard also keeps the IN list from being empty, which would be invalid SQL.
        if(pks == null || pks.Length <= 0) 
        {
            return new List<Helps>();
        }
        
        bool isConXNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            isConXNull = true;
        }
        // The keys are written into the SQL as decimal text, so the statement text grows with the
        // number of keys. For example, {3, 7} becomes "IN (3,7)". A row matched by duplicate keys
        // is returned once.
        var arr = Array.ConvertAll(pks, new Converter<ulong, string>(delegate(ulong i) { return i.ToString();  } ) );
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM helps WHERE id IN (" + String.Join(",", arr) +") ;" );
        List<Helps> result = FetchAll(qr);
        
        qr.Release(); 
        qr = null;
        if (isConXNull)
        {
            con.Close();
        }
        return result; 
    }

    /// <summary>
    /// RetrieveAll - Retrieves all of the Helpses
    /// </summary>
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    /// <returns>Returns a List< Helps> with all of the Helpses</returns>
    public static List<Helps> RetrieveAll(SQLiteConnection con = null)
    {
        // The list of all ids is cached separately from the rows, so rows inserted
        // after the first call are not reflected until that cache entry is replaced.
        var pks = EntityCache.PrimaryKeyArrayForKey<Helps> (RETRIEVE_ALL_CACHE_KEY);
        if(pks == null)
        {
            bool isConXNull = false;
            if (con == null)
            {
                con = DataBaseManager.Instance.GetConnection();
                isConXNull = true;
            }
            var sqlString = "SELECT id FROM helps ;" ;
            List<ulong> result = new List<ulong> ();
            SQLiteQuery qr = new SQLiteQuery (con, sqlString);
            while (qr.Step()) {
                // Ids are stored as signed 64-bit values in SQLite and cast to ulong, so a
                // negative id would wrap to a large value.
                result.Add((ulong)qr.GetLongInteger("id"));
            }

            qr.Release(); 
            qr = null;
            pks = result.ToArray();
            EntityCache.SetPrimaryKeyArrayForKey<Helps>(pks, RETRIEVE_ALL_CACHE_KEY);
            if (isConXNull)
            {
                con.Close();
                // The connection is nulled here so that RetrieveByPKs below opens and closes its
                // own connection instead of reusing a closed one.
                con = null;
            }
        }

        var all = RetrieveByPKs(pks, con);
        // The sort restores id order, because RetrieveByPKs returns cached rows before fetched
        // ones.
        all.Sort((Helps a, Helps b) => { return a.Id().CompareTo(b.Id()); });
        return all;
    }

    /// <summary>
    /// RetrieveAllWithoutCache - Retrieves all of the Helpss
    /// </summary>
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    /// <returns>Returns a List< Helps> with all of the Helpss</returns>
    public static List<Helps> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        bool isConXNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            isConXNull = true;
        }
        // Unlike RetrieveAll, this reads every column straight from disk in id order and fills no
        // cache.
        var sqlString = "SELECT * FROM helps ORDER BY id ;";
        
        SQLiteQuery qr = new SQLiteQuery(con, sqlString);
        List<Helps> result = FetchAll(qr);

        qr.Release(); 
        qr = null;
        if (isConXNull)
        {
            con.Close();
        }
        return result; 
    }

    /// <summary>
    /// DoInsert - Immediately Inserts a new record in the helps Table
    /// </summary>
    /// <param name="obj">BaseHelps - an instance of a Helps object to be inserted into the helps Table.</param>
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    public static void DoInsert(BaseHelps obj, SQLiteConnection con = null)
    {
        bool isConXNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            isConXNull = true;
        }
        // Each write runs in its own transaction, so callers such as Save and Delete nest it
        // inside theirs on the same connection.
        con.BeginTransaction();
        try
        {
            var sqlString = "INSERT INTO helps (id, help_category_id, title, description, display_type, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)";
            SQLiteQuery qry = new SQLiteQuery(con, sqlString);
            qry.Bind(obj.Id());
            qry.Bind(obj.HelpCategoryId());
            qry.Bind(obj.Title());
            qry.Bind(obj.Description());
            qry.Bind(obj.DisplayType());
            qry.Bind(obj.CreatedAt());
            qry.Bind(obj.UpdatedAt());
            // This is a plain INSERT, so an existing id makes the statement fail and the
            // transaction is rolled back.
            qry.Step();
            qry.Release();
            con.Commit();
        }
        catch(Exception e)
        {
            // On failure the work is rolled back, a connection opened here is closed with
            // Close(true), and the exception is rethrown. Rethrowing with "throw e" resets the
            // stack trace.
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
    /// DoUpdate - Immediately updates a record in the helps Table
    /// </summary>
    /// <param name="obj">BaseHelps - an instance of a Helps object to be updated in the helps Table.</param>
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    public static void DoUpdate(BaseHelps obj, SQLiteConnection con = null)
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
            // Id is bound last because it fills the WHERE placeholder. The bind order must follow
            // the order of the ? marks.
            var sqlString = "UPDATE helps SET help_category_id = ?, title = ?, description = ?, display_type = ?, created_at = ?, updated_at = ? WHERE id = ?";
            SQLiteQuery qry = new SQLiteQuery(con, sqlString);
            qry.Bind(obj.HelpCategoryId());
            qry.Bind(obj.Title());
            qry.Bind(obj.Description());
            qry.Bind(obj.DisplayType());
            qry.Bind(obj.CreatedAt());
            qry.Bind(obj.UpdatedAt());
            qry.Bind(obj.Id());
            // When no row has this id, the update changes nothing and raises no error.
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
    /// DoUpsert - Immediately Inserts or Updates a record in the helps Table
    /// </summary>
    /// <param name="obj">BaseHelps - an instance of a Helps object to be inserted or updated in the helps Table.</param>
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    public static void DoUpsert(BaseHelps obj, SQLiteConnection con = null)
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
            // INSERT OR REPLACE deletes any row with a conflicting key and inserts a fresh one, so
            // every column is taken from obj.
            var sqlString = "INSERT OR REPLACE INTO helps (id, help_category_id, title, description, display_type, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)";
            SQLiteQuery qry = new SQLiteQuery(con, sqlString);
            qry.Bind(obj.Id());
            qry.Bind(obj.HelpCategoryId());
            qry.Bind(obj.Title());
            qry.Bind(obj.Description());
            qry.Bind(obj.DisplayType());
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
    /// DoUpsert - Immediately Inserts or Updates a list of Helps in the helps Table
    /// </summary>
    /// <param name="objs">BaseHelps[] - an array of Helps to be inserted or updated.</param>
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    /// <param name="progless">System.Action - The callback to make to report the progress of the insert or update.</param>
    public static void DoUpsert(BaseHelps[] objs, SQLiteConnection con = null, Action progless = null)
    {
        // A null or empty array returns before any connection is opened.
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
        // All rows are written in one transaction. A failure on any row rolls back the whole
        // batch, including rows already written.
        con.BeginTransaction();
        try
        {
            // The two statements are prepared once and reused for every row through Reset and
            // ClearBindings, which avoids preparing them again for each row.
            var sqlString = "DELETE FROM helps WHERE id = ?";
            SQLiteQuery qry = new SQLiteQuery(con, sqlString);
            var sqlString2 = "INSERT INTO helps (id, help_category_id, title, description, display_type, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)";
            SQLiteQuery qry2 = new SQLiteQuery(con, sqlString2);
            // If the array holds an id more than once, the later element overwrites the earlier
            // one, because each row's delete runs before its insert.
            for(int i = 0; i < objs.Length; ++i)
            {
                // delete the existing object
                var obj = objs[i];
                qry.Bind(obj.Id());
                qry.Step();
                // Reset and ClearBindings must run before the next Bind, or the next row would
                // bind onto used parameter slots.
                qry.Reset();
                qry.ClearBindings();
                // insert the new object
                qry2.Bind(obj.Id());
                qry2.Bind(obj.HelpCategoryId());
                qry2.Bind(obj.Title());
                qry2.Bind(obj.Description());
                qry2.Bind(obj.DisplayType());
                qry2.Bind(obj.CreatedAt());
                qry2.Bind(obj.UpdatedAt());
                qry2.Step();
                qry2.Reset();
                qry2.ClearBindings();
                if(progless != null)
                {
                    // The progress callback runs once per row, inside the open transaction.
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
    /// DoDelete - Immediately Deletes an existing record in the helps Table
    /// </summary>
    /// <param name="obj">BaseHelps - an instance of a Helps object to be deleted from the helps Table.</param>
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    public static void DoDelete(BaseHelps obj, SQLiteConnection con = null)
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
            var sqlString = "DELETE FROM helps WHERE id = ?";
            SQLiteQuery qry = new SQLiteQuery(con, sqlString);
            // Only the id is read from obj. Deleting an id that is not present changes nothing.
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
    /// DoDeleteAll - Immediately Deletes all records in the helps Table - BE CAREFUL!!!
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
            // This statement has no WHERE clause and removes every row. Cached entities and the
            // cached id list are not cleared here.
            var sqlString = "DELETE FROM helps";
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
