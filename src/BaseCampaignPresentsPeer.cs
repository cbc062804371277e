/*
 * Static data access for the campaign_presents table: it builds SQL through SQLiteQuery and maps
 * rows to CampaignPresents with EntityPeerBase's Fetch and FetchAll. Reads by primary key check
 * EntityCache first and cache what they load. RetrieveAll also caches the full id list under
 * RETRIEVE_ALL_CACHE_KEY and then resolves it through the per-key cache. Writes bind the object's
 * getters in column order and wrap each statement in BeginTransaction and Commit, rolling back and
 * rethrowing on failure. Methods that query open a DataBaseManager connection when none is given
 * and close it before returning.
 */
using System;
using System.Collections.Generic;

public class BaseCampaignPresentsPeer : EntityPeerBase<CampaignPresents>
{
    #region Operations

    static public CampaignPresents RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        // A cache hit returns the cached instance without touching the database. Only a found row
        // is cached, so a missing id queries again on every call.
        CampaignPresents obj = EntityCache.EntityForKey<CampaignPresents>(pk);
        if (obj == null)
        {
            obj = RetrieveByPKWithoutCache(pk, con);
            if (obj != null)
            {
                EntityCache.SetEntityForKey<CampaignPresents>(obj, pk);
            }
        }
        return obj;
    }

    static public CampaignPresents RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
    {
        bool doClose = false;

        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        CampaignPresents retVal = null;
        // The key is bound as a parameter, and LIMIT 1 gives Fetch at most one row; RetrieveByPK
        // treats a null result as not found.
        SQLiteQuery query = new SQLiteQuery(con, "SELECT * FROM campaign_presents WHERE id = ? LIMIT 1 ;");

        query.Bind(pk);

        retVal = EntityPeerBase<CampaignPresents>.Fetch(query);

        // The statement is released before the connection is closed.
        query.Release();

        if (doClose)
        {
            con.Close();
        }

        return retVal;
    }

    static public List<CampaignPresents> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
        // Null or empty input returns an empty list without touching the cache or the database.
        if (pks == null || pks.Length <= 0)
        {
            return new List<CampaignPresents>();
        }

        List<CampaignPresents> lst = new List<CampaignPresents>();
        List<ulong> lst2 = new List<ulong>();

        // Splits the keys into cache hits, kept in input order, and misses to load. A duplicated
        // key that is cached is added once per occurrence, while duplicated misses come back once
        // from the IN query.
        for (int n1 = 0; n1 < pks.Length; n1++)
        {
            ulong pk = pks[n1];

            CampaignPresents obj = EntityCache.EntityForKey<CampaignPresents>(pk);
            if (obj != null)
            {
                lst.Add(obj);
            }
            else
            {
                lst2.Add(pk);
            }
        }

        // Loaded rows are appended after the cached ones, so the result is not in pks order, and
        // keys with no row are simply absent. Each loaded object is then cached under its own Id.
        List<CampaignPresents> lst3 = RetrieveByPKsWithoutCache(lst2.ToArray(), con);
        lst.AddRange(lst3);
        foreach (CampaignPresents obj2 in lst3)
        {
            EntityCache.SetEntityForKey<CampaignPresents>(obj2, obj2.Id());
        }

        return lst;
    }

    static public List<CampaignPresents> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
    {
        // Returning early here means no query with an empty IN () list is built.
        if (pks == null || pks.Length <= 0)
        {
            return new List<CampaignPresents>();
        }

        bool doClose = false;

        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        // The keys become decimal text joined into the IN list, so {3, 7} gives id IN (3,7); the
        // rows come back in whatever order SQLite returns them.
        string[] strs = Array.ConvertAll(pks, new Converter<ulong, string>(delegate(ulong i) { return i.ToString(); }));
        SQLiteQuery query = new SQLiteQuery(con, "SELECT * FROM campaign_presents WHERE id IN (" + String.Join(",", strs) + ") ;");

        List<CampaignPresents> lst = EntityPeerBase<CampaignPresents>.FetchAll(query);

        query.Release();
        query = null;

        if (doClose)
        {
            con.Close();
        }

        return lst;
    }

    static public List<CampaignPresents> RetrieveAll(SQLiteConnection con = null)
    {
        // The full id list is cached apart from the entities. When it is present the table is not
        // scanned, and only the uncached entities are loaded.
        ulong[] pks = EntityCache.PrimaryKeyArrayForKey<CampaignPresents>(RETRIEVE_ALL_CACHE_KEY);
        if (pks == null)
        {
            bool doClose = false;

            if (con == null)
            {
                con = DataBaseManager.Instance.GetConnection();
                doClose = true;
            }

            List<ulong> lst = new List<ulong>();
            // Only ids are read here; RetrieveByPKs loads the rows themselves.
            SQLiteQuery query = new SQLiteQuery(con, "SELECT id FROM campaign_presents ;");
            while (query.Step())
            {
                lst.Add((ulong)query.GetLongInteger("id"));
            }

            query.Release();
            query = null;

            pks = lst.ToArray();
            EntityCache.SetPrimaryKeyArrayForKey<CampaignPresents>(pks, RETRIEVE_ALL_CACHE_KEY);

            if (doClose)
            {
                con.Close();
                // Setting con to null makes RetrieveByPKs open its own connection instead of
                // receiving the closed one.
                con = null;
            }
        }

        List<CampaignPresents> result = RetrieveByPKs(pks, con);
        // Sorting is needed because RetrieveByPKs puts cache hits before loaded rows: with id 5
        // cached and id 2 loaded, the list 5,2 becomes 2,5.
        result.Sort(delegate(CampaignPresents a, CampaignPresents b) {  return a.Id().CompareTo(b.Id()); });
        return result;
    }

    static public List<CampaignPresents> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        bool doClose = false;

        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        // ORDER BY id gives the same order as RetrieveAll, but no cache is consulted or filled.
        SQLiteQuery query = new SQLiteQuery(con, "SELECT * FROM campaign_presents ORDER BY id ;");
        List<CampaignPresents> result = EntityPeerBase<CampaignPresents>.FetchAll(query);

        query.Release();
        query = null;

        if (doClose)
        {
            con.Close();
        }

        return result;
    }

    static public void DoInsert(BaseCampaignPresents obj, SQLiteConnection con = null)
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
            // The Bind calls below must follow this placeholder order: id, campaign_id,
            // present_id, created_at, updated_at.
            SQLiteQuery query = new SQLiteQuery(con, "INSERT INTO campaign_presents (id, campaign_id, present_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)");

            query.Bind(obj.Id());
            query.Bind(obj.CampaignId());
            query.Bind(obj.PresentId());
            query.Bind(obj.CreatedAt());
            query.Bind(obj.UpdatedAt());

            query.Step();

            query.Release();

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
            con.Close();
        }
    }

    static public void DoUpdate(BaseCampaignPresents obj, SQLiteConnection con = null)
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
            // Id is bound last because it fills the WHERE placeholder after the four SET values.
            // If no row has that id, nothing changes.
            SQLiteQuery query = new SQLiteQuery(con, "UPDATE campaign_presents SET campaign_id = ?, present_id = ?, created_at = ?, updated_at = ? WHERE id = ?");

            query.Bind(obj.CampaignId());
            query.Bind(obj.PresentId());
            query.Bind(obj.CreatedAt());
            query.Bind(obj.UpdatedAt());
            query.Bind(obj.Id());

            query.Step();

            query.Release();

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
            con.Close();
        }
    }

    static public void DoUpsert(BaseCampaignPresents obj, SQLiteConnection con = null)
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
            // INSERT OR REPLACE writes the row whether or not the id already exists, which is why
            // Replace needs no isInDB check.
            SQLiteQuery query = new SQLiteQuery(con, "INSERT OR REPLACE INTO campaign_presents (id, campaign_id, present_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)");

            query.Bind(obj.Id());
            query.Bind(obj.CampaignId());
            query.Bind(obj.PresentId());
            query.Bind(obj.CreatedAt());
            query.Bind(obj.UpdatedAt());

            query.Step();

            query.Release();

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
            con.Close();
        }
    }

    /// <summary>
    /// Writes a batch in one transaction, reusing two prepared statements for every object;
    /// progless, when given, is called once after each object.
    /// </summary>
    static public void DoUpsert(BaseCampaignPresents[] objs, SQLiteConnection con = null, Action progless = null)
    {
        // Null or empty input returns before any connection is opened.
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
            SQLiteQuery query_delete = new SQLiteQuery(con, "DELETE FROM campaign_presents WHERE id = ?");
            SQLiteQuery query_insert = new SQLiteQuery(con, "INSERT INTO campaign_presents (id, campaign_id, present_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)");

            for (int n = 0; n < objs.Length; n++)
            {
                BaseCampaignPresents obj = objs[n];

                // Deleting by id and then inserting acts as an upsert for each object. Reset and
                // ClearBindings ready each statement for the next object's binds.
                query_delete.Bind(obj.Id());
                query_delete.Step();
                query_delete.Reset();
                query_delete.ClearBindings();

                query_insert.Bind(obj.Id());
                query_insert.Bind(obj.CampaignId());
                query_insert.Bind(obj.PresentId());
                query_insert.Bind(obj.CreatedAt());
                query_insert.Bind(obj.UpdatedAt());

                query_insert.Step();
                query_insert.Reset();
                query_insert.ClearBindings();

                if (progless != null)
                {
                    progless();
                }
            }

            query_delete.Release();
            query_insert.Release();

            con.Commit();
        }
        catch (Exception e)
        {
            // A failure on any object rolls back the transaction begun above, and that transaction
            // covers the whole batch.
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

    static public void DoDelete(BaseCampaignPresents obj, SQLiteConnection con = null)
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
            // Deleting an id that has no row is not an SQL error; the statement just affects
            // nothing.
            SQLiteQuery query = new SQLiteQuery(con, "DELETE FROM campaign_presents WHERE id = ?");

            query.Bind(obj.Id());

            query.Step();

            query.Release();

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
            con.Close();
        }
    }

    static public void DoDeleteAll(SQLiteConnection con = null)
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
            // Empties the table; neither the entity cache nor the cached RetrieveAll id list is
            // touched here.
            SQLiteQuery query = new SQLiteQuery(con, "DELETE FROM campaign_presents");

            query.Step();

            query.Release();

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
            con.Close();
        }
    }

    #endregion
}
