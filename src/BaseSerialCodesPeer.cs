/*
 * Static data access for the serial_codes table, returning SerialCodes objects built by the
 * inherited Fetch and FetchAll. The retrieval methods check EntityCache first and store what they
 * load there, while the WithoutCache variants go to the table and leave the cache alone.
 * RetrieveAll caches the list of ids under RETRIEVE_ALL_CACHE_KEY and then resolves those ids
 * through RetrieveByPKs. The write methods bind the entity's getters to positional placeholders in
 * column order inside a transaction; when no connection is passed, each opens one and closes it
 * before returning, with Close(true) after a failure and Close(false) otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseSerialCodesPeer : EntityPeerBase<SerialCodes>
{

    /// <summary>
    /// Turns each id into its decimal text for the IN list, e.g. 42 becomes "42".
    /// </summary>
    private static Converter<ulong, string> _toPkString = delegate(ulong i) 
    { 
        return i.ToString(); 
    };

    /// <summary>
    /// Ascending by Id; RetrieveAll uses it to replace the cached-first order that RetrieveByPKs
    /// returns.
    /// </summary>
    private static Comparison<SerialCodes> _idSortAscending = delegate(SerialCodes a, SerialCodes b)
    {
        return a.Id().CompareTo(b.Id());
    };
    

    public BaseSerialCodesPeer()
    {

    }


    public static SerialCodes RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        // A cache hit returns without touching con; on a miss only non-null results are cached, so
        // an id with no row is queried again on every call.
        SerialCodes obj = EntityCache.EntityForKey<SerialCodes>(pk);
        if (obj == null)
        {
            obj = RetrieveByPKWithoutCache(pk, con);
            if (obj != null)
            {
                EntityCache.SetEntityForKey<SerialCodes>(obj, pk);
            }
        }

        return obj;
    }

    public static SerialCodes RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
    {
        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        SerialCodes obj = null;

        // The single placeholder takes pk, and LIMIT 1 lets at most one row reach Fetch.
        SQLiteQuery qry = new SQLiteQuery(con, "SELECT * FROM serial_codes WHERE id = ? LIMIT 1 ;");
        qry.Bind(pk);

        obj = Fetch(qry);
        qry.Release();

        if (doClose)
        {
            con.Close(false);
        }

        return obj;
    }

    public static List<SerialCodes> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0)
        {
            return new List<SerialCodes>();
        }

        List<SerialCodes> entityList = new List<SerialCodes>();
        List<ulong> noCachedEntityIds = new List<ulong>();

        foreach (ulong pk in pks)
        {
            // Splits the ids into cache hits, added now in input order, and misses, which are
            // loaded together by one query below.
            SerialCodes o = EntityCache.EntityForKey<SerialCodes>(pk);
            if (o != null)
            {
                entityList.Add(o);
            }
            else
            {
                noCachedEntityIds.Add(pk);
            }
        }

        // Results are not in input order: cached objects come first, then fetched ones in query
        // order. Ids with no row are left out, and an uncached id listed twice yields one object
        // because the IN query returns each row once. When every id was cached, the call gets an
        // empty array and returns an empty list without opening a connection.
        List<SerialCodes> fetched = RetrieveByPKsWithoutCache(noCachedEntityIds.ToArray(), con);
        entityList.AddRange(fetched);

        foreach (SerialCodes o in fetched)
        {
            EntityCache.SetEntityForKey<SerialCodes>(o, o.Id());
        }

        return entityList;
    }
    
    public static List<SerialCodes> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0)
        {
            return new List<SerialCodes>();
        }

        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        // Ids are placed in the SQL text rather than bound; e.g. {3, 7} produces "WHERE id IN
        // (3,7)".
        string[] pkStrArray = Array.ConvertAll<ulong, string>(pks, _toPkString);

        SQLiteQuery qry = new SQLiteQuery(con, "SELECT * FROM serial_codes WHERE id IN (" + string.Join(",", pkStrArray) + ") ;");
        List<SerialCodes> entityList = FetchAll(qry);

        qry.Release();
        qry = null;

        if (doClose)
        {
            con.Close(false);
        }


        return entityList;
    }


    public static List<SerialCodes> RetrieveAll(SQLiteConnection con = null)
    {
        // The cached id array stands for the whole table; while it is present no query runs here,
        // so rows inserted after it was cached are not returned.
        ulong[] idArray = EntityCache.PrimaryKeyArrayForKey<SerialCodes>(RETRIEVE_ALL_CACHE_KEY);
        if (idArray == null)
        {
            bool doClose = false;
            if (con == null)
            {
                con = DataBaseManager.Instance.GetConnection();
                doClose = true;
            }

            List<ulong> idList = new List<ulong>();

            SQLiteQuery qry = new SQLiteQuery(con, "SELECT id FROM serial_codes ;");
            while (qry.Step())
            {
                idList.Add((ulong)qry.GetLongInteger("id"));
            }
            qry.Release();
            qry = null;

            idArray = idList.ToArray();

            // Caches ids only; the objects themselves are cached one by one by RetrieveByPKs.
            EntityCache.SetPrimaryKeyArrayForKey<SerialCodes>(idArray, RETRIEVE_ALL_CACHE_KEY);

            if (doClose)
            {
                con.Close(false);
                // Set to null after closing so RetrieveByPKs below opens its own connection
                // instead of using the closed one.
                con = null;
            }
        }

        List<SerialCodes> r = RetrieveByPKs(idArray, con);

        // Needed because RetrieveByPKs puts cached objects ahead of fetched ones; e.g. with 5
        // cached and 2 and 9 fetched it returns 5, 2, 9, sorted here to 2, 5, 9.
        r.Sort(_idSortAscending);

        return r;
    }


    public static List<SerialCodes> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        // ORDER BY id yields the same order RetrieveAll sorts into, without reading or writing
        // EntityCache.
        SQLiteQuery qry = new SQLiteQuery(con, "SELECT * FROM serial_codes ORDER BY id ;");
        List<SerialCodes> entityList = FetchAll(qry);

        qry.Release();
        qry = null;

        if (doClose)
        {
            con.Close(false);
        }


        return entityList;
    }


    public static void DoInsert(BaseSerialCodes obj, SQLiteConnection con = null)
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
            // Bind fills placeholders by position, so the seven calls below must follow the column
            // list.
            SQLiteQuery qry = new SQLiteQuery(con, "INSERT INTO serial_codes (id, campaign_id, code, present_id, is_valid, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
            
            qry.Bind(obj.Id());
            qry.Bind(obj.CampaignId());
            qry.Bind(obj.Code());
            qry.Bind(obj.PresentId());
            qry.Bind(obj.IsValid());
            qry.Bind(obj.CreatedAt());
            qry.Bind(obj.UpdatedAt());

            qry.Step();
            qry.Release();

            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (doClose)
            {
                con.Close(true);
            }
            throw e;
        }


        if (doClose)
        {
            con.Close(false);
        }
    }


    public static void DoUpdate(BaseSerialCodes obj, SQLiteConnection con = null)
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
            SQLiteQuery qry = new SQLiteQuery(con, "UPDATE serial_codes SET campaign_id = ?, code = ?, present_id = ?, is_valid = ?, created_at = ?, updated_at = ? WHERE id = ?");

            // Bind order matches the SET list, with Id bound last for the WHERE clause; an id with
            // no row updates nothing.
            qry.Bind(obj.CampaignId());
            qry.Bind(obj.Code());
            qry.Bind(obj.PresentId());
            qry.Bind(obj.IsValid());
            qry.Bind(obj.CreatedAt());
            qry.Bind(obj.UpdatedAt());

            qry.Bind(obj.Id());

            qry.Step();
            qry.Release();

            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (doClose)
            {
                con.Close(true);
            }
            throw e;
        }


        if (doClose)
        {
            con.Close(false);
        }
    }


    public static void DoUpsert(BaseSerialCodes obj, SQLiteConnection con = null)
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
            // SQLite's INSERT OR REPLACE removes any row that conflicts on a unique key before
            // inserting, so this works whether or not the id already exists.
            SQLiteQuery qry = new SQLiteQuery(con, "INSERT OR REPLACE INTO serial_codes (id, campaign_id, code, present_id, is_valid, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");

            qry.Bind(obj.Id());
            qry.Bind(obj.CampaignId());
            qry.Bind(obj.Code());
            qry.Bind(obj.PresentId());
            qry.Bind(obj.IsValid());
            qry.Bind(obj.CreatedAt());
            qry.Bind(obj.UpdatedAt());

            qry.Step();
            qry.Release();

            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (doClose)
            {
                con.Close(true);
            }
            throw e;
        }


        if (doClose)
        {
            con.Close(false);
        }
    }



    /// <summary>
    /// Writes many objects in one transaction, reusing one DELETE and one INSERT query; if any row
    /// fails, the whole batch is rolled back. A null or empty array returns before any connection
    /// is opened.
    /// </summary>
    public static void DoUpsert(BaseSerialCodes[] objs, SQLiteConnection con = null, System.Action progless = null)
    {
        if (objs == null || objs.Length <= 0)
        {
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
            SQLiteQuery delQry = new SQLiteQuery(con, "DELETE FROM serial_codes WHERE id = ?");

            SQLiteQuery insQry = new SQLiteQuery(con, 
@"INSERT INTO serial_codes
    (id, campaign_id, code, present_id, is_valid, created_at, updated_at)
VALUES 
    (?, ?, ?, ?, ?, ?, ?)");

            for(int i = 0; i < objs.Length; i++)
            {
                BaseSerialCodes obj = objs[i];
                
                // Deleting the row with this id first keeps the plain INSERT below from colliding
                // with an existing id.
                delQry.Bind(obj.Id());
                delQry.Step();
                // Reset and ClearBindings let the same query be bound again for the next object.
                delQry.Reset();
                delQry.ClearBindings();
                
                insQry.Bind(obj.Id());
                insQry.Bind(obj.CampaignId());
                insQry.Bind(obj.Code());
                insQry.Bind(obj.PresentId());
                insQry.Bind(obj.IsValid());
                insQry.Bind(obj.CreatedAt());
                insQry.Bind(obj.UpdatedAt());
                insQry.Step();
                insQry.Reset();
                insQry.ClearBindings();

                // progless, when given, is called once per written object, e.g. 200 times for 200
                // objects.
                if(progless != null)
                {
                    progless();
                }
            }

            delQry.Release();
            insQry.Release();

            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (doClose)
            {
                con.Close(true);
            }
            throw e;
        }


        if (doClose)
        {
            con.Close(false);
        }
    }

    public static void DoDelete(BaseSerialCodes obj, SQLiteConnection con = null)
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
            // Removes only the table row; BaseSerialCodes.Delete is what drops the cached object.
            SQLiteQuery qry = new SQLiteQuery(con, "DELETE FROM serial_codes WHERE id = ?");
            qry.Bind(obj.Id());
            qry.Step();
            qry.Release();

            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (doClose)
            {
                con.Close(true);
            }
            throw e;
        }


        if (doClose)
        {
            con.Close(false);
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
            // With no WHERE clause every row of serial_codes is removed in one statement.
            SQLiteQuery qry = new SQLiteQuery(con, "DELETE FROM serial_codes");
            qry.Step();
            qry.Release();

            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (doClose)
            {
                con.Close(true);
            }
            throw e;
        }


        if (doClose)
        {
            con.Close(false);
        }
    }

}
