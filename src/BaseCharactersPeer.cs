/*
 * Static data access for the characters table: cache-first reads that fall back to SQL and store
 * what they load in EntityCache, reads that skip the cache, and transactional writes taking
 * BaseCharacters values. Each static method takes an optional connection; when none is passed it
 * opens one from DataBaseManager and closes it before returning, and a supplied connection is left
 * open for the caller. Every write runs between BeginTransaction and Commit, and on an exception
 * it rolls back, closes an owned connection with Close(true) and rethrows.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class BaseCharactersPeer : EntityPeerBase<Characters>
{
	public BaseCharactersPeer()
	{
	}
	/// <summary>
	/// Returns the cached instance for pk if there is one; otherwise it loads the row and caches
	/// only a non-null result, so an id with no row reaches the database on every call.
	/// </summary>
	public static Characters RetrieveByPK(ulong pk, SQLiteConnection con = null) 
	{
        Characters obj = EntityCache.EntityForKey<Characters>(pk);
	    if(obj == null) 
		{
			obj = RetrieveByPKWithoutCache(pk, con);
			if(obj != null) 
			{
				EntityCache.SetEntityForKey<Characters>(obj, pk);
			}
		}
		return obj;
	}

	/// <summary>
	/// Reads at most one row (LIMIT 1) with pk bound to the single placeholder, and neither reads
	/// nor fills EntityCache; RetrieveByPK treats a null return as no row.
	/// </summary>
	public static Characters RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null) 
	{
	    bool isOriginalCon = false;
	    // isOriginalCon marks a connection opened here, which is the only kind this method closes.
	    if(con == null) 
		{
			con = DataBaseManager.Instance.GetConnection();
	        isOriginalCon = true;
		}

		Characters result = null;
		SQLiteQuery query = new SQLiteQuery(
			con, "SELECT * FROM characters WHERE id = ? LIMIT 1 ;"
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
    /// Splits pks into cache hits and misses, loads all misses with one query and caches each
    /// loaded object. Cache hits come first in pks order, then the loaded rows in query order, and
    /// ids with no row are left out. Example: pks {5, 7, 9} with only 7 cached gives [7] followed
    /// by the rows for 5 and 9.
    /// </summary>
    public static List<Characters> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
	{
		// Null or empty input returns an empty list without a cache lookup or a connection.
		if(pks == null || pks.Length <= 0)
		{
			return new List<Characters>();
		}

        List<Characters> caches = new List<Characters>();
        List<ulong> no_cache_pks = new List<ulong>();
        foreach (ulong pk in pks)
        {
            var o = EntityCache.EntityForKey<Characters>(pk);
            if (o != null)
            {
                caches.Add(o);
            }
            else
            {
                no_cache_pks.Add(pk);
            }
        }

        // When every pk was cached this array is empty and the call returns early, so no
        // connection is opened.
        List<Characters> dbs = RetrieveByPKsWithoutCache(no_cache_pks.ToArray(), con);
        caches.AddRange(dbs);
        foreach (Characters obj in dbs)
        {
            // Loaded rows are keyed by their own Id(), since their order need not match
            // no_cache_pks.
            EntityCache.SetEntityForKey(obj, obj.Id());
        }
        return caches;
	}
	
	/// <summary>
	/// Builds the IN list from the ids' decimal text, e.g. {3, 8} gives IN (3,8), so all ids go in
	/// one statement; with no ORDER BY the row order is up to SQLite.
	/// </summary>
	public static List<Characters> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
	{
		if(pks == null || pks.Length <= 0)
		{
			return new List<Characters>();
		}

	    bool isOriginalCon = false;
	    if(con == null) 
		{
			con = DataBaseManager.Instance.GetConnection();
	        isOriginalCon = true;
		}
	
		var id_list_strs = Array.ConvertAll(pks, i => i.ToString());
		SQLiteQuery query = new SQLiteQuery(
			con, "SELECT * FROM characters WHERE id IN (" + string.Join(",", id_list_strs) + ") ;"
		);
	    List<Characters> result = FetchAll(query);
	    query.Release();
	    query = null;

        if (isOriginalCon)
        {
            con.Close(); 
        }

	    return result;
	}

	/// <summary>
	/// Returns every character in ascending id order. The id list is read from the table once and
	/// cached under RETRIEVE_ALL_CACHE_KEY; later calls reuse it and resolve the ids through
	/// RetrieveByPKs. None of the write methods in this class updates that cached list.
	/// </summary>
	public static List<Characters> RetrieveAll(SQLiteConnection con = null) 
	{
        ulong[] objs_pks_all = EntityCache.PrimaryKeyArrayForKey<Characters>(RETRIEVE_ALL_CACHE_KEY); // caches
        if (objs_pks_all == null) // no caches, db
        {
            bool isOriginalCon = false;
            if (con == null)
            {
                con = DataBaseManager.Instance.GetConnection();
                isOriginalCon = true;
            }

            List<ulong> list_all = new List<ulong>();
            // Only ids are read here; full rows are loaded below, skipping those already cached.
            SQLiteQuery query_all = new SQLiteQuery(con, "SELECT id FROM characters ;");
            while(query_all.Step())
            {
                list_all.Add((ulong)query_all.GetLongInteger("id"));
            }
            query_all.Release();
            query_all = null;
            objs_pks_all = list_all.ToArray();
            EntityCache.SetPrimaryKeyArrayForKey<Characters>(objs_pks_all, RETRIEVE_ALL_CACHE_KEY);
            
            if (isOriginalCon)
            {
                con.Close();
                // With con nulled, RetrieveByPKs opens and closes its own connection instead of
                // using the closed one; a caller's connection is passed on unchanged.
                con = null;
            }
        }

        List<Characters> caches_dbs_merged = RetrieveByPKs(objs_pks_all, con);

        // order
        caches_dbs_merged.Sort(
            (Characters a, Characters b) =>
            {
                // The sort is needed because RetrieveByPKs puts cache hits before loaded rows:
                // cached 4 and loaded 2 give [4, 2], sorted to [2, 4].
                return a.Id().CompareTo(b.Id());
            });

        return caches_dbs_merged;
	}


	/// <summary>
	/// Loads all rows ordered by id in SQL and leaves EntityCache, including the cached id list,
	/// untouched.
	/// </summary>
	public static List<Characters> RetrieveAllWithoutCache(SQLiteConnection con = null) 
	{
	    bool isOriginalCon = false;
	    if(con == null) 
		{
			con = DataBaseManager.Instance.GetConnection();
	        isOriginalCon = true;
		}


		SQLiteQuery query = new SQLiteQuery(
			con, "SELECT * FROM characters ORDER BY id ;"
		);
	    List<Characters> result = FetchAll(query);
	    query.Release();
	    query = null;

        if(isOriginalCon) 
		{
			con.Close();
		}

	    return result;
	}

	/// <summary>
	/// The twelve Bind calls fill the placeholders in column-list order, so any column added to the
	/// SQL needs its Bind at the same position.
	/// </summary>
	public static void DoInsert(BaseCharacters obj, SQLiteConnection con = null) 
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
            SQLiteQuery query = new SQLiteQuery(con, @"INSERT INTO characters (id, name, description, gender, bust_size, special_skill_id, weapon_id, armor_id, character_voice, background_image_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
            query.Bind(obj.Id());
            query.Bind(obj.Name());
            query.Bind(obj.Description());
            query.Bind(obj.Gender());
            query.Bind(obj.BustSize());
            query.Bind(obj.SpecialSkillId());
            query.Bind(obj.WeaponId());
            query.Bind(obj.ArmorId());
            query.Bind(obj.CharacterVoice());
            query.Bind(obj.BackgroundImageId());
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
	/// Binds every column but id, then id last for the WHERE placeholder; an id with no row changes
	/// nothing and raises no error.
	/// </summary>
	public static void DoUpdate(BaseCharacters obj, SQLiteConnection con = null) 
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
            SQLiteQuery query = new SQLiteQuery(con, @"UPDATE characters SET name = ?, description = ?, gender = ?, bust_size = ?, special_skill_id = ?, weapon_id = ?, armor_id = ?, character_voice = ?, background_image_id = ?, created_at = ?, updated_at = ? WHERE id = ?");
            query.Bind(obj.Name());
            query.Bind(obj.Description());
            query.Bind(obj.Gender());
            query.Bind(obj.BustSize());
            query.Bind(obj.SpecialSkillId());
            query.Bind(obj.WeaponId());
            query.Bind(obj.ArmorId());
            query.Bind(obj.CharacterVoice());
            query.Bind(obj.BackgroundImageId());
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
    /// INSERT OR REPLACE writes obj whether or not a row with its id already exists.
    /// </summary>
    public static void DoUpsert(BaseCharacters obj, SQLiteConnection con = null)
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
            SQLiteQuery query = new SQLiteQuery(con, @"INSERT OR REPLACE INTO characters (id, name, description, gender, bust_size, special_skill_id, weapon_id, armor_id, character_voice, background_image_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
            query.Bind(obj.Id());
            query.Bind(obj.Name());
            query.Bind(obj.Description());
            query.Bind(obj.Gender());
            query.Bind(obj.BustSize());
            query.Bind(obj.SpecialSkillId());
            query.Bind(obj.WeaponId());
            query.Bind(obj.ArmorId());
            query.Bind(obj.CharacterVoice());
            query.Bind(obj.BackgroundImageId());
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
    /// Writes a batch in one transaction by deleting each id and inserting it again, with both
    /// statements prepared once and reused. A failure on any item rolls back the earlier items too.
    /// progless, if given, runs once per item after its insert, e.g. 50 objects give 50 calls. A
    /// repeated id ends with the last object's values.
    /// </summary>
    public static void DoUpsert(BaseCharacters[] objs, SQLiteConnection con = null, Action progless = null)
    {
        // Null or empty input returns before a connection is opened or a transaction begun.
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
            SQLiteQuery queryDelete = new SQLiteQuery(con, @"DELETE FROM characters WHERE id = ?");
    
            SQLiteQuery queryInsert = new SQLiteQuery(con, @"INSERT INTO characters (id, name, description, gender, bust_size, special_skill_id, weapon_id, armor_id, character_voice, background_image_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");

            foreach (var obj in objs)
            {
                queryDelete.Bind(obj.Id());
                queryDelete.Step();
                // Reset and ClearBindings ready the statement so the next object's Bind calls
                // start at the first placeholder again.
                queryDelete.Reset();
                queryDelete.ClearBindings();

                queryInsert.Bind(obj.Id());
                queryInsert.Bind(obj.Name());
                queryInsert.Bind(obj.Description());
                queryInsert.Bind(obj.Gender());
                queryInsert.Bind(obj.BustSize());
                queryInsert.Bind(obj.SpecialSkillId());
                queryInsert.Bind(obj.WeaponId());
                queryInsert.Bind(obj.ArmorId());
                queryInsert.Bind(obj.CharacterVoice());
                queryInsert.Bind(obj.BackgroundImageId());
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
	/// Only obj.Id() is read; the EntityCache entry for that id is not removed here.
	/// </summary>
	public static void DoDelete(BaseCharacters obj, SQLiteConnection con = null) 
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
            SQLiteQuery query = new SQLiteQuery(con, @"DELETE FROM characters WHERE id = ?");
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
    /// Empties the table in one statement; EntityCache and the RetrieveAll id list are not cleared
    /// here.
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
            SQLiteQuery query = new SQLiteQuery(con, "DELETE FROM characters");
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
