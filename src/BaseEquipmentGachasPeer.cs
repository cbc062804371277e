/*
 * Reads and writes rows of the equipment_gachas SQLite table as EquipmentGachas entities. Reads by
 * id check EntityCache first, query the database only for ids that are not cached, and then store
 * what they load in the cache. The WithoutCache variants neither read nor fill the cache. Writes
 * each run inside a transaction on the given connection, and none of them touch the cache. Every
 * method takes an optional connection. One opened here through DataBaseManager is closed before
 * returning, while a connection passed in by the caller stays open.
 */
using System;
using System.Collections.Generic;

public class BaseEquipmentGachasPeer : EntityPeerBase<EquipmentGachas>
{
    /// <summary>
    /// Looks in EntityCache first and queries only on a miss, caching the entity it finds. A
    /// missing row gives null and is not cached, so each later call for that id queries the
    /// database again.
    /// </summary>
    public static EquipmentGachas RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        EquipmentGachas entity = EntityCache.EntityForKey<EquipmentGachas>(pk);
        if (entity == null)
        {
            entity = RetrieveByPKWithoutCache(pk, con);
            if (entity != null)
                EntityCache.SetEntityForKey(entity, pk);
        }

        return entity;
    }

    /// <summary>
    /// Neither reads nor fills the cache. When con is null a connection is opened here and closed
    /// before returning; a connection passed in is left open for the caller.
    /// </summary>
    public static EquipmentGachas RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
    {
        bool wasMade = false;

        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasMade = true;
        }

        EquipmentGachas result = null;

        // LIMIT 1 with the id bound to the placeholder; Fetch from the base class turns the row,
        // if there is one, into the result.
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM equipment_gachas WHERE id = ? LIMIT 1 ;");
        qr.Bind(pk);

        result = Fetch(qr);
        qr.Release();

        if (wasMade)
            con.Close();

        return result;
    }

    /// <summary>
    /// Result order is cached entities first, in the order of pks, then database rows in whatever
    /// order the query returns them. Ids with no row are simply absent. For pks {3, 1, 2} with only
    /// 1 cached, the list is entity 1 followed by the rows for 3 and 2. A cached id repeated in pks
    /// is added once per occurrence, while a repeated uncached id comes back once, since IN matches
    /// each row once.
    /// </summary>
    public static List<EquipmentGachas> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0)
            return new List<EquipmentGachas>();

        List<EquipmentGachas> entities = new List<EquipmentGachas>();
        List<ulong> uncachedIds = new List<ulong>();
        foreach (ulong pk in pks)
        {
            EquipmentGachas entity = EntityCache.EntityForKey<EquipmentGachas>(pk);
            if (entity != null)
                entities.Add(entity);
            else
                uncachedIds.Add(pk);
        }

        // Runs even when every id was cached; the empty array makes the callee return an empty
        // list without opening a connection.
        List<EquipmentGachas> uncachedEntities = RetrieveByPKsWithoutCache(uncachedIds.ToArray(), con);
        entities.AddRange(uncachedEntities);
        foreach (EquipmentGachas entity in uncachedEntities)
        {
            // Each newly read entity is cached under its own Id, so the next lookup for it skips
            // the database.
            EntityCache.SetEntityForKey(entity, entity.Id());
        }
        return entities;
    }

    public static List<EquipmentGachas> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0)
            return new List<EquipmentGachas>();

        bool wasMade = false;

        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasMade = true;
        }

        // The ids are written into the SQL text as decimal digits instead of being bound, so {5,
        // 9} becomes "id IN (5,9)". The statement text grows with the length of the array.
        string[] strings = Array.ConvertAll<ulong, string>(pks, i => i.ToString());

        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM equipment_gachas WHERE id IN (" + String.Join(",", strings) + ") ;");
        List<EquipmentGachas> result = FetchAll(qr);
        qr.Release();
        qr = null;
        if (wasMade)
            con.Close();

        return result;
    }

    /// <summary>
    /// Returns every row sorted by id. The list of ids is cached under RETRIEVE_ALL_CACHE_KEY and,
    /// once stored, is reused as is. None of the write methods in this class change that entry, so
    /// rows inserted or deleted later do not show up here until it is replaced.
    /// </summary>
    public static List<EquipmentGachas> RetrieveAll(SQLiteConnection con = null)
    {
        ulong[] pks = EntityCache.PrimaryKeyArrayForKey<EquipmentGachas>(RETRIEVE_ALL_CACHE_KEY);
	    if (pks == null)
        {
            bool wasMade = false;
            if (con == null)
            {
                con = DataBaseManager.Instance.GetConnection();
                wasMade = true;
            }
            List<ulong> ids = new List<ulong>();
            SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM equipment_gachas ;");
            // Only the id column is read here; the full rows come from RetrieveByPKs, so entities
            // that are already cached are reused.
            while (qr.Step())
            {
                ids.Add((ulong)qr.GetLongInteger("id"));
            }

            qr.Release();
            qr = null;
            pks = ids.ToArray();
            EntityCache.SetPrimaryKeyArrayForKey<EquipmentGachas>(pks, RETRIEVE_ALL_CACHE_KEY);
		    // con is set to null after closing, so RetrieveByPKs opens a fresh connection instead
		    // of being handed the closed one. A caller's connection is kept and passed on.
		    if (wasMade)
        	{
            	con.Close();
            	con = null;
        	}
	    }

        List<EquipmentGachas> entities = RetrieveByPKs(pks, con);
        // Sorting is needed because RetrieveByPKs puts cached entities ahead of fetched ones.
        entities.Sort(delegate (EquipmentGachas a, EquipmentGachas b)
        {
            return a.Id().CompareTo(b.Id());
        });
        return entities;
    }

    /// <summary>
    /// Ordering is done in SQL here, and the cache is neither read nor filled.
    /// </summary>
    public static List<EquipmentGachas> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        bool wasMade = false;

        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasMade = true;
        }

        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM equipment_gachas ORDER BY id ;");
        List<EquipmentGachas> result = FetchAll(qr);
        qr.Release();
        qr = null;
        if (wasMade)
            con.Close();

        return result;
    }

    /// <summary>
    /// Writes all six columns, including id, which the caller must have set. A second insert with
    /// an existing id fails inside the try block and is rolled back.
    /// </summary>
    public static void DoInsert(BaseEquipmentGachas obj, SQLiteConnection con = null)
    {
        bool wasMade = false;

        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasMade = true;
        }

        // On any exception the transaction is rolled back, a connection opened here is closed with
        // Close(true), and the exception is rethrown; a caller's connection stays open.
        con.BeginTransaction();
        try
        {
            // The Bind calls fill the placeholders in order, so they must follow the column list
            // exactly.
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO equipment_gachas (id, gacha_id, gacha_group, equipment_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");
            qr.Bind(obj.Id());
            qr.Bind(obj.GachaId());
            qr.Bind(obj.GachaGroup());
            qr.Bind(obj.EquipmentId());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            qr.Step();
            qr.Release();
            con.Commit();
        }
        catch (Exception ex)
        {
            con.RollBack();
            if (wasMade)
                con.Close(true);
            throw ex;
        }

        if (wasMade)
            con.Close();
    }

    /// <summary>
    /// Matches the row by id. If no row has that id, the UPDATE changes nothing and raises no
    /// error.
    /// </summary>
    public static void DoUpdate(BaseEquipmentGachas obj, SQLiteConnection con = null)
    {
        bool wasMade = false;

        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasMade = true;
        }

        con.BeginTransaction();
        try
        {
            SQLiteQuery qr = new SQLiteQuery(con, "UPDATE equipment_gachas SET gacha_id = ?, gacha_group = ?, equipment_id = ?, created_at = ?, updated_at = ? WHERE id = ?");
            qr.Bind(obj.GachaId());
            qr.Bind(obj.GachaGroup());
            qr.Bind(obj.EquipmentId());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            // Id is bound last because its placeholder is the one in the WHERE clause.
            qr.Bind(obj.Id());
            qr.Step();
            qr.Release();
            con.Commit();
        }
        catch (Exception ex)
        {
            con.RollBack();
            if (wasMade)
                con.Close(true);
            throw ex;
        }

        if (wasMade)
            con.Close();
    }

    /// <summary>
    /// INSERT OR REPLACE writes the row whether or not the id exists; SQLite deletes a conflicting
    /// row and inserts the new one.
    /// </summary>
    public static void DoUpsert(BaseEquipmentGachas obj, SQLiteConnection con = null)
    {
        bool wasMade = false;

        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasMade = true;
        }

        con.BeginTransaction();
        try
        {
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT OR REPLACE INTO equipment_gachas (id, gacha_id, gacha_group, equipment_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");
            qr.Bind(obj.Id());
            qr.Bind(obj.GachaId());
            qr.Bind(obj.GachaGroup());
            qr.Bind(obj.EquipmentId());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            qr.Step();
            qr.Release();
            con.Commit();
        }
        catch (Exception ex)
        {
            con.RollBack();
            if (wasMade)
                con.Close(true);
            throw ex;
        }

        if (wasMade)
            con.Close();
    }

    /// <summary>
    /// Writes the whole array in one transaction. For each object, the row with its id is deleted
    /// and then inserted afresh, so existing ids are overwritten and new ones added. progless, if
    /// given, is called once after each object. A null or empty array returns before any connection
    /// is opened.
    /// </summary>
    public static void DoUpsert(BaseEquipmentGachas[] objs, SQLiteConnection con = null, Action progless = null)
    {
        if (objs == null || objs.Length <= 0)
            return;

        bool wasMade = false;

        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasMade = true;
        }

        con.BeginTransaction();
        try
        {
            // Both statements are prepared once and reused. Reset and ClearBindings after each
            // Step let the next object bind again from the first placeholder.
            SQLiteQuery delqr = new SQLiteQuery(con, "DELETE FROM equipment_gachas WHERE id = ?");
            SQLiteQuery insqr = new SQLiteQuery(con, "INSERT INTO equipment_gachas (id, gacha_id, gacha_group, equipment_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");
            for(int i = 0; i < objs.Length; i++)
            {
                BaseEquipmentGachas obj = objs[i];
                delqr.Bind(obj.Id());
                delqr.Step();
                delqr.Reset();
                delqr.ClearBindings();
                insqr.Bind(obj.Id());
                insqr.Bind(obj.GachaId());
                insqr.Bind(obj.GachaGroup());
                insqr.Bind(obj.EquipmentId());
                insqr.Bind(obj.CreatedAt());
                insqr.Bind(obj.UpdatedAt());
                insqr.Step();
                insqr.Reset();
                insqr.ClearBindings();
                if (progless != null)
                    progless();
            }

            delqr.Release();
            insqr.Release();
            con.Commit();
        }
        catch (Exception ex)
        {
            // A failure at any object rolls back the whole transaction, including the rows already
            // written for earlier objects.
            con.RollBack();
            if (wasMade)
                con.Close(true);
            throw ex;
        }

        if (wasMade)
            con.Close();
    }

    /// <summary>
    /// Deletes by the object's id only and leaves the cache as it was.
    /// </summary>
    public static void DoDelete(BaseEquipmentGachas obj, SQLiteConnection con = null)
    {
        bool wasMade = false;

        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasMade = true;
        }

        con.BeginTransaction();
        try
        {
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM equipment_gachas WHERE id = ?");
            qr.Bind(obj.Id());
            qr.Step();
            qr.Release();
            con.Commit();
        }
        catch (Exception ex)
        {
            con.RollBack();
            if (wasMade)
                con.Close(true);
            throw ex;
        }

        if (wasMade)
            con.Close();
    }

    /// <summary>
    /// Empties the table in one statement; cached entities and the cached id list stay as they
    /// were.
    /// </summary>
    public static void DoDeleteAll(SQLiteConnection con = null)
    {
        bool wasMade = false;

        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasMade = true;
        }

        con.BeginTransaction();
        try
        {
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM equipment_gachas");
            qr.Step();
            qr.Release();
            con.Commit();
        }
        catch (Exception ex)
        {
            con.RollBack();
            if (wasMade)
                con.Close(true);
            throw ex;
        }

        if (wasMade)
            con.Close();
    }

}
