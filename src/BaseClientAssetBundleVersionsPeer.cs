/*
 * Static data access for client_asset_bundle_versions: cache-first reads that fall back to SQL and
 * cache what they load, reads that bypass EntityCache, and transactional writes taking
 * BaseClientAssetBundleVersions values. That class's Save, Replace and Delete call DoInsert,
 * DoUpdate, DoUpsert and DoDelete with a connection on which they have already called
 * BeginTransaction, so each such write begins another transaction on that same connection. Without
 * a supplied connection a method opens one from DataBaseManager and closes it on return; a
 * supplied one stays open.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class BaseClientAssetBundleVersionsPeer : EntityPeerBase<ClientAssetBundleVersions>
{
	public BaseClientAssetBundleVersionsPeer()
	{
	}
	/// <summary>
	/// EntityCache is checked first; a miss loads the row and caches it only if found, so an absent
	/// id is queried again on every call.
	/// </summary>
	public static ClientAssetBundleVersions RetrieveByPK(ulong pk, SQLiteConnection con = null) 
	{
        ClientAssetBundleVersions obj = EntityCache.EntityForKey<ClientAssetBundleVersions>(pk);
	    if(obj == null) 
		{
			obj = RetrieveByPKWithoutCache(pk, con);
			if(obj != null) 
			{
				EntityCache.SetEntityForKey<ClientAssetBundleVersions>(obj, pk);
			}
		}
		return obj;
	}

	/// <summary>
	/// No cache read or write; at most one row is fetched for the bound pk, and RetrieveByPK reads
	/// null as not found.
	/// </summary>
	public static ClientAssetBundleVersions RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null) 
	{
	    bool isOriginalCon = false;
	    // Closing at the end is limited to a connection opened in this method.
	    if(con == null) 
		{
			con = DataBaseManager.Instance.GetConnection();
	        isOriginalCon = true;
		}

		ClientAssetBundleVersions result = null;
		SQLiteQuery query = new SQLiteQuery(
			con, "SELECT * FROM client_asset_bundle_versions WHERE id = ? LIMIT 1 ;"
		);
		query.Bind(pk);
		result = Fetch(query);
		query.Release();
		
        if(isOriginalCon) 
		{
			con.Close();
		}
		
		return result;
	}

    /// <summary>
    /// Collects cache hits in input order, then loads every missing id with one query and caches
    /// each result under its Id(). Example: pks {10, 11, 12} with 10 and 12 cached gives [10, 12]
    /// followed by the row for 11; an id with no row is simply missing from the list. A repeated pk
    /// that is cached appears once per occurrence.
    /// </summary>
    public static List<ClientAssetBundleVersions> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
	{
		// Null or empty pks gives a new empty list without touching the database.
		if(pks == null || pks.Length <= 0)
		{
			return new List<ClientAssetBundleVersions>();
		}

        List<ClientAssetBundleVersions> caches = new List<ClientAssetBundleVersions>();
        List<ulong> no_cache_pks = new List<ulong>();
        foreach (ulong pk in pks)
        {
            var o = EntityCache.EntityForKey<ClientAssetBundleVersions>(pk);
            if (o != null)
            {
                caches.Add(o);
            }
            else
            {
                no_cache_pks.Add(pk);
            }
        }

        // If everything was cached the array is empty and RetrieveByPKsWithoutCache returns before
        // opening a connection.
        List<ClientAssetBundleVersions> dbs = RetrieveByPKsWithoutCache(no_cache_pks.ToArray(), con);
        caches.AddRange(dbs);
        foreach (ClientAssetBundleVersions obj in dbs)
        {
            EntityCache.SetEntityForKey(obj, obj.Id());
        }
        return caches;
	}
	
	/// <summary>
	/// Joins the ids' decimal text into the IN list, e.g. {4, 20} becomes IN (4,20); there is no
	/// ORDER BY, and the cache is neither read nor written.
	/// </summary>
	public static List<ClientAssetBundleVersions> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
	{
		if(pks == null || pks.Length <= 0)
		{
			return new List<ClientAssetBundleVersions>();
		}

	    bool isOriginalCon = false;
	    if(con == null) 
		{
			con = DataBaseManager.Instance.GetConnection();
	        isOriginalCon = true;
		}
	
		var id_list_strs = Array.ConvertAll(pks, i => i.ToString());
		SQLiteQuery query = new SQLiteQuery(
			con, "SELECT * FROM client_asset_bundle_versions WHERE id IN (" + string.Join(",", id_list_strs) + ") ;"
		);
	    List<ClientAssetBundleVersions> result = FetchAll(query);
	    query.Release();
	    query = null;

        if (isOriginalCon)
        {
            con.Close(); 
        }

	    return result;
	}

	/// <summary>
	/// Gets the full id list from EntityCache under RETRIEVE_ALL_CACHE_KEY, reading and caching it
	/// from the table on the first call, then resolves the objects through RetrieveByPKs and sorts
	/// them by id. No write method in this class updates that cached id list.
	/// </summary>
	public static List<ClientAssetBundleVersions> RetrieveAll(SQLiteConnection con = null) 
	{
        ulong[] objs_pks_all = EntityCache.PrimaryKeyArrayForKey<ClientAssetBundleVersions>(RETRIEVE_ALL_CACHE_KEY); // caches
        if (objs_pks_all == null) // no caches, db
        {
            bool isOriginalCon = false;
            if (con == null)
            {
                con = DataBaseManager.Instance.GetConnection();
                isOriginalCon = true;
            }

            List<ulong> list_all = new List<ulong>();
            // Only the id column is read; it forms the key list cached for later calls.
            SQLiteQuery query_all = new SQLiteQuery(con, "SELECT id FROM client_asset_bundle_versions ;");
            while(query_all.Step())
            {
                list_all.Add((ulong)query_all.GetLongInteger("id"));
            }
            query_all.Release();
            query_all = null;
            objs_pks_all = list_all.ToArray();
            EntityCache.SetPrimaryKeyArrayForKey<ClientAssetBundleVersions>(objs_pks_all, RETRIEVE_ALL_CACHE_KEY);
            
            if (isOriginalCon)
            {
                con.Close();
                // Nulling con makes RetrieveByPKs open its own connection for any uncached rows
                // rather than reuse the closed one.
                con = null;
            }
        }

        List<ClientAssetBundleVersions> caches_dbs_merged = RetrieveByPKs(objs_pks_all, con);

        // order
        caches_dbs_merged.Sort(
            (ClientAssetBundleVersions a, ClientAssetBundleVersions b) =>
            {
                // RetrieveByPKs lists cache hits before loaded rows, so the sort is what gives id
                // order: [7, 3] becomes [3, 7].
                return a.Id().CompareTo(b.Id());
            });

        return caches_dbs_merged;
	}


	/// <summary>
	/// Reads the whole table ordered by id in SQL, leaving EntityCache and its cached id list
	/// untouched.
	/// </summary>
	public static List<ClientAssetBundleVersions> RetrieveAllWithoutCache(SQLiteConnection con = null) 
	{
	    bool isOriginalCon = false;
	    if(con == null) 
		{
			con = DataBaseManager.Instance.GetConnection();
	        isOriginalCon = true;
		}


		SQLiteQuery query = new SQLiteQuery(
			con, "SELECT * FROM client_asset_bundle_versions ORDER BY id ;"
		);
	    List<ClientAssetBundleVersions> result = FetchAll(query);
	    query.Release();
	    query = null;

        if(isOriginalCon) 
		{
			con.Close();
		}

	    return result;
	}

	/// <summary>
	/// Inserts all ten columns with binds in column-list order; Save reaches this for an object
	/// whose isInDB is false.
	/// </summary>
	public static void DoInsert(BaseClientAssetBundleVersions obj, SQLiteConnection con = null) 
    {
        bool isOriginalCon = false;
        if (con == null)
        {
			con = DataBaseManager.Instance.GetConnection();
            isOriginalCon = true;
        }
		con.BeginTransaction();

        try
        {
            SQLiteQuery query = new SQLiteQuery(con, @"INSERT INTO client_asset_bundle_versions (id, platform, sub_dir, file_name, version, crc, tag, situation, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
            query.Bind(obj.Id());
            query.Bind(obj.Platform());
            // SubDir, FileName, Tag and Situation turn null fields into string.Empty, so these
            // binds receive empty strings, not null.
            query.Bind(obj.SubDir());
            query.Bind(obj.FileName());
            query.Bind(obj.Version());
            query.Bind(obj.Crc());
            query.Bind(obj.Tag());
            query.Bind(obj.Situation());
            query.Bind(obj.CreatedAt());
            query.Bind(obj.UpdatedAt());
            query.Step();
            query.Release();
			con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if(isOriginalCon) 
		    {
                // After rollback an owned connection is closed with Close(true); a supplied one is
                // left open.
                con.Close(true);
		    }
            throw e;
        }

        if(isOriginalCon) 
		{
			con.Close();
		}
	}

	/// <summary>
	/// Sets every column but id and binds id last for the WHERE placeholder; Save reaches this only
	/// when isInDB and isModified are both true. An id with no row changes nothing.
	/// </summary>
	public static void DoUpdate(BaseClientAssetBundleVersions obj, SQLiteConnection con = null) 
    {
        bool isOriginalCon = false;
        if (con == null)
        {
			con = DataBaseManager.Instance.GetConnection();
            isOriginalCon = true;
        }
		con.BeginTransaction();

        try
        {
            SQLiteQuery query = new SQLiteQuery(con, @"UPDATE client_asset_bundle_versions SET platform = ?, sub_dir = ?, file_name = ?, version = ?, crc = ?, tag = ?, situation = ?, created_at = ?, updated_at = ? WHERE id = ?");
            query.Bind(obj.Platform());
            query.Bind(obj.SubDir());
            query.Bind(obj.FileName());
            query.Bind(obj.Version());
            query.Bind(obj.Crc());
            query.Bind(obj.Tag());
            query.Bind(obj.Situation());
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
            if(isOriginalCon) 
		    {
                con.Close(true);
		    }
            throw e;
        }

        if(isOriginalCon) 
		{
			con.Close();
		}
	}

    /// <summary>
    /// One-row INSERT OR REPLACE, used by Replace, so it writes whether or not the id already has a
    /// row.
    /// </summary>
    public static void DoUpsert(BaseClientAssetBundleVersions obj, SQLiteConnection con = null)
    {
        bool isOriginalCon = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            isOriginalCon = true;
        }
        con.BeginTransaction();

        try
        {
            SQLiteQuery query = new SQLiteQuery(con, @"INSERT OR REPLACE INTO client_asset_bundle_versions (id, platform, sub_dir, file_name, version, crc, tag, situation, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
            query.Bind(obj.Id());
            query.Bind(obj.Platform());
            query.Bind(obj.SubDir());
            query.Bind(obj.FileName());
            query.Bind(obj.Version());
            query.Bind(obj.Crc());
            query.Bind(obj.Tag());
            query.Bind(obj.Situation());
            query.Bind(obj.CreatedAt());
            query.Bind(obj.UpdatedAt());
            query.Step();
            query.Release();
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (isOriginalCon)
            {
                con.Close(true);
            }
            throw e;
        }

        if (isOriginalCon)
        {
            con.Close();
        }
    }

    /// <summary>
    /// Writes the batch in one transaction, deleting each id and inserting it again with both
    /// statements prepared once and reused. A failure on any item rolls back the items already
    /// written in this call. progless runs after each item, so its call count equals the items
    /// done, and a repeated id ends with the last object's values. Null or empty input returns
    /// before any connection is opened.
    /// </summary>
    public static void DoUpsert(BaseClientAssetBundleVersions[] objs, SQLiteConnection con = null, Action progless = null)
    {
        if (objs == null || objs.Length <= 0)
        {
            return;
        }

        bool isOriginalCon = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            isOriginalCon = true;
        }
        con.BeginTransaction();

        try
        {
            SQLiteQuery queryDelete = new SQLiteQuery(con, @"DELETE FROM client_asset_bundle_versions WHERE id = ?");
    
            SQLiteQuery queryInsert = new SQLiteQuery(con, @"INSERT INTO client_asset_bundle_versions (id, platform, sub_dir, file_name, version, crc, tag, situation, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");

            foreach (var obj in objs)
            {
                queryDelete.Bind(obj.Id());
                queryDelete.Step();
                // Reset and ClearBindings clear the delete statement so the next object's id binds
                // to its only placeholder.
                queryDelete.Reset();
                queryDelete.ClearBindings();

                queryInsert.Bind(obj.Id());
                queryInsert.Bind(obj.Platform());
                queryInsert.Bind(obj.SubDir());
                queryInsert.Bind(obj.FileName());
                queryInsert.Bind(obj.Version());
                queryInsert.Bind(obj.Crc());
                queryInsert.Bind(obj.Tag());
                queryInsert.Bind(obj.Situation());
                queryInsert.Bind(obj.CreatedAt());
                queryInsert.Bind(obj.UpdatedAt());
                queryInsert.Step();
                queryInsert.Reset();
                queryInsert.ClearBindings();

                if(progless != null) {
                    progless();
                }
            }

            queryDelete.Release();
            queryInsert.Release();
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (isOriginalCon)
            {
                con.Close(true);
            }
            throw e;
        }

        if (isOriginalCon)
        {
            con.Close();
        }
    }

	/// <summary>
	/// Reads only Id(); BaseClientAssetBundleVersions.Delete calls this and then removes the
	/// EntityCache entry itself.
	/// </summary>
	public static void DoDelete(BaseClientAssetBundleVersions obj, SQLiteConnection con = null) 
    {
        bool isOriginalCon = false;
        if (con == null)
        {
			con = DataBaseManager.Instance.GetConnection();
            isOriginalCon = true;
        }
		con.BeginTransaction();

        try
        {
            SQLiteQuery query = new SQLiteQuery(con, @"DELETE FROM client_asset_bundle_versions WHERE id = ?");
            query.Bind(obj.Id());
            query.Step();
            query.Release();
			con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if(isOriginalCon) 
		    {
                con.Close(true);
		    }
            throw e;
        }

        if(isOriginalCon) 
		{
			con.Close();
		}
	}

    /// <summary>
    /// Clears the table in one statement; EntityCache entries and the RetrieveAll id list stay as
    /// they were.
    /// </summary>
    public static void DoDeleteAll(SQLiteConnection con = null) 
    {
        bool isOriginalCon = false;
        if (con == null)
        {
			con = DataBaseManager.Instance.GetConnection();
            isOriginalCon = true;
        }
		con.BeginTransaction();

        try
        {
            SQLiteQuery query = new SQLiteQuery(con, "DELETE FROM client_asset_bundle_versions");
            query.Step();
            query.Release();
			con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if(isOriginalCon) 
		    {
                con.Close(true);
		    }
            throw e;
        }

        if(isOriginalCon) 
		{
			con.Close();
		}
	}

}
