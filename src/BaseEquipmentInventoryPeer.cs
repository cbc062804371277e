/*
 * Gives static, cached access to the equipment_inventory SQLite table for EquipmentInventory
 * entities. Lookups by id check EntityCache first and query only for the ids it lacks; the bulk
 * read first fetches the id list, which it caches under one key, and then reuses those per-id
 * lookups. Insert, update, upsert and delete write the columns that BaseEquipmentInventory
 * exposes, each inside a transaction, without touching the cache. With no connection passed, a
 * method opens its own through DataBaseManager and closes it when done; a caller's connection is
 * never closed here.
 */
using System;
using System.Collections.Generic;

public class BaseEquipmentInventoryPeer : EntityPeerBase<EquipmentInventory>
{
    /// <summary>
    /// A cache hit returns without opening a connection. A miss queries the database and caches a
    /// non-null result under pk; a null result is not cached, so a later call for the same id
    /// queries again.
    /// </summary>
    public static EquipmentInventory RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        EquipmentInventory entity = EntityCache.EntityForKey<EquipmentInventory>(pk);
        if (entity == null)
        {
            entity = RetrieveByPKWithoutCache(pk, con);
            if (entity != null)
                EntityCache.SetEntityForKey(entity, pk);
        }

        return entity;
    }

    /// <summary>
    /// The cache is bypassed in both directions.
    /// </summary>
    public static EquipmentInventory RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
    {
        bool wasMade = false;

        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasMade = true;
        }

        EquipmentInventory result = null;

        // One placeholder bound to pk; Fetch, inherited from the base, builds the entity from the
        // row if the query yields one.
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM equipment_inventory WHERE id = ? LIMIT 1 ;");
        qr.Bind(pk);

        result = Fetch(qr);
        qr.Release();

        if (wasMade)
            con.Close();

        return result;
    }

    /// <summary>
    /// Cached entities come first, in the order of pks, followed by the database rows. For pks {7,
    /// 2, 4} with 2 and 4 cached, the list starts with entities 2 and 4, and entity 7 follows if
    /// its row exists. Ids without a row are left out with no error.
    /// </summary>
    public static List<EquipmentInventory> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0)
            return new List<EquipmentInventory>();

        List<EquipmentInventory> entities = new List<EquipmentInventory>();
        List<ulong> uncachedIds = new List<ulong>();
        foreach (ulong pk in pks)
        {
            EquipmentInventory entity = EntityCache.EntityForKey<EquipmentInventory>(pk);
            if (entity != null)
                entities.Add(entity);
            else
                uncachedIds.Add(pk);
        }

        // When every id was cached, this gets an empty array and returns an empty list without
        // opening a connection.
        List<EquipmentInventory> uncachedEntities = RetrieveByPKsWithoutCache(uncachedIds.ToArray(), con);
        entities.AddRange(uncachedEntities);
        foreach (EquipmentInventory entity in uncachedEntities)
        {
            // Each entity is cached by the id read from its row, so the next lookup for it skips
            // the database.
            EntityCache.SetEntityForKey(entity, entity.Id());
        }
        return entities;
    }

    public static List<EquipmentInventory> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0)
            return new List<EquipmentInventory>();

        bool wasMade = false;

        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasMade = true;
        }

        // Each id is written into the SQL as its decimal text instead of through a bound
        // placeholder; pks {10, 11, 12} give "id IN (10,11,12)".
        string[] strings = Array.ConvertAll<ulong, string>(pks, i => i.ToString());

        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM equipment_inventory WHERE id IN (" + String.Join(",", strings) + ") ;");
        List<EquipmentInventory> result = FetchAll(qr);
        qr.Release();
        qr = null;
        if (wasMade)
            con.Close();

        return result;
    }

    /// <summary>
    /// Returns all rows sorted by id. The id list comes from the cache entry under
    /// RETRIEVE_ALL_CACHE_KEY when it is present, and the table is read only when it is missing.
    /// The writes in this class never refresh that entry.
    /// </summary>
    public static List<EquipmentInventory> RetrieveAll(SQLiteConnection con = null)
    {
        ulong[] pks = EntityCache.PrimaryKeyArrayForKey<EquipmentInventory>(RETRIEVE_ALL_CACHE_KEY);
	    if (pks == null)
        {
            bool wasMade = false;
            if (con == null)
            {
                con = DataBaseManager.Instance.GetConnection();
                wasMade = true;
            }
            List<ulong> ids = new List<ulong>();
            SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM equipment_inventory ;");
            // Only ids are read here. The full rows are built by RetrieveByPKs, so cached
            // instances are shared rather than read again.
            while (qr.Step())
            {
                ids.Add((ulong)qr.GetLongInteger("id"));
            }

            qr.Release();
            qr = null;
            pks = ids.ToArray();
            EntityCache.SetPrimaryKeyArrayForKey<EquipmentInventory>(pks, RETRIEVE_ALL_CACHE_KEY);
		    // Only a connection opened here is closed. con is then set to null so that
		    // RetrieveByPKs opens its own instead of using a closed one.
		    if (wasMade)
        	{
            	con.Close();
            	con = null;
        	}
	    }

        List<EquipmentInventory> entities = RetrieveByPKs(pks, con);
        // Sorting by Id is needed because cached entities come ahead of fetched ones in the list
        // from RetrieveByPKs.
        entities.Sort(delegate (EquipmentInventory a, EquipmentInventory b)
        {
            return a.Id().CompareTo(b.Id());
        });
        return entities;
    }

    /// <summary>
    /// The database does the ordering here, and the cache is neither consulted nor filled.
    /// </summary>
    public static List<EquipmentInventory> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        bool wasMade = false;

        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasMade = true;
        }

        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM equipment_inventory ORDER BY id ;");
        List<EquipmentInventory> result = FetchAll(qr);
        qr.Release();
        qr = null;
        if (wasMade)
            con.Close();

        return result;
    }

    /// <summary>
    /// Writes all thirteen columns, including id, which the caller must set beforehand. An insert
    /// with an id that already exists fails inside the try block and is rolled back.
    /// </summary>
    public static void DoInsert(BaseEquipmentInventory obj, SQLiteConnection con = null)
    {
        bool wasMade = false;

        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasMade = true;
        }

        // On any exception the transaction is rolled back, a connection opened here is closed with
        // Close(true), and the exception is rethrown.
        con.BeginTransaction();
        try
        {
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO equipment_inventory (id, player_id, equipment_id, is_protected, level, exp, attack_skill_level, active_skill1_level, active_skill2_level, passive_skill1_level, passive_skill2_level, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
            // The order of these Bind calls must match the column list, since the placeholders are
            // positional.
            qr.Bind(obj.Id());
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.EquipmentId());
            // Hydrate reads this column back as an integer and treats any nonzero value as true.
            qr.Bind(obj.IsProtected());
            qr.Bind(obj.Level());
            qr.Bind(obj.Exp());
            qr.Bind(obj.AttackSkillLevel());
            qr.Bind(obj.ActiveSkill1Level());
            qr.Bind(obj.ActiveSkill2Level());
            qr.Bind(obj.PassiveSkill1Level());
            qr.Bind(obj.PassiveSkill2Level());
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
    /// Rewrites every column except id for the row with the object's id. A missing row means zero
    /// rows are changed, which is not reported as an error.
    /// </summary>
    public static void DoUpdate(BaseEquipmentInventory obj, SQLiteConnection con = null)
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
            SQLiteQuery qr = new SQLiteQuery(con, "UPDATE equipment_inventory SET player_id = ?, equipment_id = ?, is_protected = ?, level = ?, exp = ?, attack_skill_level = ?, active_skill1_level = ?, active_skill2_level = ?, passive_skill1_level = ?, passive_skill2_level = ?, created_at = ?, updated_at = ? WHERE id = ?");
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.EquipmentId());
            qr.Bind(obj.IsProtected());
            qr.Bind(obj.Level());
            qr.Bind(obj.Exp());
            qr.Bind(obj.AttackSkillLevel());
            qr.Bind(obj.ActiveSkill1Level());
            qr.Bind(obj.ActiveSkill2Level());
            qr.Bind(obj.PassiveSkill1Level());
            qr.Bind(obj.PassiveSkill2Level());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            // The WHERE placeholder comes last in the SQL, so Id is bound after the twelve SET
            // values.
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
    /// Used by BaseEquipmentInventory.Replace. With INSERT OR REPLACE, SQLite replaces a row that
    /// has the same id and inserts one otherwise.
    /// </summary>
    public static void DoUpsert(BaseEquipmentInventory obj, SQLiteConnection con = null)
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
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT OR REPLACE INTO equipment_inventory (id, player_id, equipment_id, is_protected, level, exp, attack_skill_level, active_skill1_level, active_skill2_level, passive_skill1_level, passive_skill2_level, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
            qr.Bind(obj.Id());
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.EquipmentId());
            qr.Bind(obj.IsProtected());
            qr.Bind(obj.Level());
            qr.Bind(obj.Exp());
            qr.Bind(obj.AttackSkillLevel());
            qr.Bind(obj.ActiveSkill1Level());
            qr.Bind(obj.ActiveSkill2Level());
            qr.Bind(obj.PassiveSkill1Level());
            qr.Bind(obj.PassiveSkill2Level());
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
    /// All objects are written in one transaction, each by deleting the row with its id and
    /// inserting the object again, which has the effect of an upsert per object. progless, when
    /// given, is called once after each object. A null or empty array returns at once.
    /// </summary>
    public static void DoUpsert(BaseEquipmentInventory[] objs, SQLiteConnection con = null, Action progless = null)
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
            // The statements are created once for the whole batch. Reset and ClearBindings after
            // each Step put them back to their first placeholder for the next object.
            SQLiteQuery delqr = new SQLiteQuery(con, "DELETE FROM equipment_inventory WHERE id = ?");
            SQLiteQuery insqr = new SQLiteQuery(con, "INSERT INTO equipment_inventory (id, player_id, equipment_id, is_protected, level, exp, attack_skill_level, active_skill1_level, active_skill2_level, passive_skill1_level, passive_skill2_level, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
            for(int i = 0; i < objs.Length; i++)
            {
                BaseEquipmentInventory obj = objs[i];
                delqr.Bind(obj.Id());
                delqr.Step();
                delqr.Reset();
                delqr.ClearBindings();
                insqr.Bind(obj.Id());
                insqr.Bind(obj.PlayerId());
                insqr.Bind(obj.EquipmentId());
                insqr.Bind(obj.IsProtected());
                insqr.Bind(obj.Level());
                insqr.Bind(obj.Exp());
                insqr.Bind(obj.AttackSkillLevel());
                insqr.Bind(obj.ActiveSkill1Level());
                insqr.Bind(obj.ActiveSkill2Level());
                insqr.Bind(obj.PassiveSkill1Level());
                insqr.Bind(obj.PassiveSkill2Level());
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
            // A failure partway through rolls back the transaction, so the objects written before
            // it are undone too.
            con.RollBack();
            if (wasMade)
                con.Close(true);
            throw ex;
        }

        if (wasMade)
            con.Close();
    }

    /// <summary>
    /// Called by BaseEquipmentInventory.Delete, which evicts the entity from EntityCache itself;
    /// called directly, this leaves any cached entity in place.
    /// </summary>
    public static void DoDelete(BaseEquipmentInventory obj, SQLiteConnection con = null)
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
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM equipment_inventory WHERE id = ?");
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
    /// Removes every row in one statement. The cached entities and the cached id list are not
    /// cleared here.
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
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM equipment_inventory");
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
