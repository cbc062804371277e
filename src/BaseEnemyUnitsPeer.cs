/*
 * Provides static data access for the enemy_units table, used by the write methods of
 * BaseEnemyUnits. Reads by primary key go to EntityCache first and fall back to SQL through the
 * WithoutCache variants, caching whatever they fetch; RetrieveAll also caches the list of all ids.
 * Each write opens a transaction on the given or a newly taken connection and commits on success.
 * On failure it rolls back, closes an owned connection and rethrows. Methods that take a
 * connection from DataBaseManager close it before returning normally, while a caller's connection
 * stays open.
 */
using System.Collections; using System.Collections.Generic; using System;

/// <summary>
/// Peer system.
/// </summary>
public class BaseEnemyUnitsPeer : EntityPeerBase<EnemyUnits>
{
    #region 基底メソッド群
    /// <summary>
    /// Retrieves a record by its primary key.
    /// </summary>
    /// <returns>The record or null if not found.</returns>
    public static EnemyUnits RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        // A cache hit returns the cached instance with no database access. On a miss the row is
        // fetched and cached. A missing row returns null and caches nothing, so the next call
        // queries again.
        var ret = EntityCache.EntityForKey<EnemyUnits>(pk);
        if (ret == null)
        {
            ret = RetrieveByPKWithoutCache(pk, con);
            if (ret != null)
            {
                EntityCache.SetEntityForKey<EnemyUnits>(ret, pk);
            }
        }

        return ret;
    }

    public static EnemyUnits RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
    {
        var isOriginalConShared = false;
        if (con == null) { con = DataBaseManager.Instance.GetConnection(); } else { isOriginalConShared = true; }

        var ret = default(EnemyUnits);
        var qry = new SQLiteQuery(con,
            "SELECT * FROM enemy_units WHERE id = ? LIMIT 1 ;");
        // pk is the single parameter; the query is released before an owned connection is closed.
        qry.Bind(pk);
        ret = EntityPeerBase<EnemyUnits>.Fetch(qry);
        qry.Release();

        if (!isOriginalConShared) { con.Close(false); }
        return ret;
    }

    public static System.Collections.Generic.List<EnemyUnits> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
        // Null or empty input returns a new empty list without any cache or database access.
        if (pks == null || pks.Length <= 0) { return new System.Collections.Generic.List<EnemyUnits>(); }

        var ret = new System.Collections.Generic.List<EnemyUnits>();

        // caluculates uncaching array
        var uncachedPks = new List<ulong>();
        // The result holds cached entities in pks order, then fetched ones in the order SQL
        // returns them. For pks {5, 3} with only 3 cached, the list is 3 then 5. Keys with no row
        // are left out.
        foreach (var pk in pks)
        {
            var entity = EntityCache.EntityForKey<EnemyUnits>(pk);
            if (entity != null) { ret.Add(entity); }
            else { uncachedPks.Add(pk); }
        }

        // gets uncaching entity
        var dt = RetrieveByPKsWithoutCache(uncachedPks.ToArray(), con);
        // Fetched entities are cached under their own Id, so a repeated call for the same keys is
        // served from EntityCache.
        ret.AddRange(dt);

        // caches
        foreach (var entity in dt)
        {
            EntityCache.SetEntityForKey<EnemyUnits>(entity, entity.Id());
        }

        return ret;
    }

    public static System.Collections.Generic.List<EnemyUnits> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0) { return new System.Collections.Generic.List<EnemyUnits>(); }

        var isOriginalConShared = false;
        if (con == null) { con = DataBaseManager.Instance.GetConnection(); } else { isOriginalConShared = true; }

        // Keys go into the IN list as decimal text instead of bound parameters. Being ulong values
        // they hold only digits; for example, {2, 7} gives IN (2,7).
        var converted = Array.ConvertAll<ulong, string>(pks, (i) => { return i.ToString(); });
        var qry = new SQLiteQuery(con, "SELECT * FROM enemy_units WHERE id IN (" + string.Join(",", converted) + ") ;");
        var ret = EntityPeerBase<EnemyUnits>.FetchAll(qry);
        qry.Release(); qry = null;

        if (!isOriginalConShared) { con.Close(false); }
        return ret;
    }

    /// <summary>
    /// Retrieves all enemy_units from the database.
    /// </summary>
    /// <returns>An array containing all records matching criteria.</returns>
    public static System.Collections.Generic.List<EnemyUnits> RetrieveAll(SQLiteConnection con = null)
    {
        // Only the list of ids is cached under RETRIEVE_ALL_CACHE_KEY; rows added later
        // are not reflected until that entry changes.
        var pks = EntityCache.PrimaryKeyArrayForKey<EnemyUnits>(RETRIEVE_ALL_CACHE_KEY);
        // The id list is read from the table only when no array is cached under
        // RETRIEVE_ALL_CACHE_KEY; an empty table caches an empty array.
        if (pks == null)
        {
            var isOriginalConShared = false;
            if (con == null) { con = DataBaseManager.Instance.GetConnection(); } else { isOriginalConShared = true; }
            var pklist = new List<ulong>();
            var qry = new SQLiteQuery(con, "SELECT id FROM enemy_units ;");
            while (qry.Step())
            {
                pklist.Add((ulong)qry.GetLongInteger("id"));
            }
            qry.Release(); qry = null;

            pks = pklist.ToArray();
            EntityCache.SetPrimaryKeyArrayForKey<EnemyUnits>(pks, RETRIEVE_ALL_CACHE_KEY);

            // con is reset to null after closing an owned connection, so RetrieveByPKs below takes
            // a fresh one if any key is uncached. A caller's connection is passed on unchanged.
            if (!isOriginalConShared) { con.Close(false); con = null; }
        }

        var ret = RetrieveByPKs(pks, con);

        // idの昇順にソート(基底クラスではLinqを利用したくないので)
        ret.Sort((EnemyUnits a, EnemyUnits b) => { return a.Id().CompareTo(b.Id()); });

        return ret;
    }

    /// <summary>
    /// Retrieves all enemy_units from the database.
    /// </summary>
    /// <returns>An array containing all records matching criteria.</returns>
    public static System.Collections.Generic.List<EnemyUnits> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        var isOriginalConShared = false;
        if (con == null) { con = DataBaseManager.Instance.GetConnection(); } else { isOriginalConShared = true; }

        // Reads every row directly, ordered by id in SQL, and neither reads nor fills EntityCache.
        var qry = new SQLiteQuery(con, "SELECT * FROM enemy_units ORDER BY id ;");
        var ret = EntityPeerBase<EnemyUnits>.FetchAll(qry);
        qry.Release();
        qry = null;

        if (!isOriginalConShared) { con.Close(false); }
        return ret;
    }

    /// <summary>
    /// Inserts raw sql exection using QueryParam array.
    /// </summary>
    public static void DoInsert(BaseEnemyUnits obj, SQLiteConnection con = null)
    {
        var isOriginalConShared = false;
        if (con == null) { con = DataBaseManager.Instance.GetConnection(); } else { isOriginalConShared = true; }
        // Opens its own transaction even when called from BaseEnemyUnits.Save, which has already
        // begun one on the same connection.
        con.BeginTransaction();

        try
        {
            // Writes all 24 columns including id, so the caller must supply the primary key.
            var qry = new SQLiteQuery(con, "INSERT INTO enemy_units (id, enemy_id, gambit_category, level, hp, attack, defense, magic_attack, magic_defense, dexterity, critical, agility, element_fire, element_water, element_wood, element_light, element_dark, drop_gold, drop_character_exp, max_cumulative_hate, max_volatile_hate, memo, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");

            // Bind calls follow the column list position by position. A new column needs matching
            // changes to the SQL and the Binds here, in DoUpdate and in both DoUpsert overloads.
            qry.Bind(obj.Id());
            qry.Bind(obj.EnemyId());
            qry.Bind(obj.GambitCategory());
            qry.Bind(obj.Level());
            qry.Bind(obj.Hp());
            qry.Bind(obj.Attack());
            qry.Bind(obj.Defense());
            qry.Bind(obj.MagicAttack());
            qry.Bind(obj.MagicDefense());
            qry.Bind(obj.Dexterity());
            qry.Bind(obj.Critical());
            qry.Bind(obj.Agility());
            qry.Bind(obj.ElementFire());
            qry.Bind(obj.ElementWater());
            qry.Bind(obj.ElementWood());
            qry.Bind(obj.ElementLight());
            qry.Bind(obj.ElementDark());
            qry.Bind(obj.DropGold());
            qry.Bind(obj.DropCharacterExp());
            qry.Bind(obj.MaxCumulativeHate());
            qry.Bind(obj.MaxVolatileHate());
            qry.Bind(obj.Memo());
            qry.Bind(obj.CreatedAt());
            qry.Bind(obj.UpdatedAt());
            qry.Step();
            qry.Release();

            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (!isOriginalConShared) { con.Close(true); }
            throw e;
        }

        if (!isOriginalConShared) { con.Close(false); }
    }

    /// <summary>
    /// Updates raw sql exection using QueryParam array.
    /// </summary>
    public static void DoUpdate(BaseEnemyUnits obj, SQLiteConnection con = null)
    {
        var isOriginalConShared = false;
        if (con == null) { con = DataBaseManager.Instance.GetConnection(); } else { isOriginalConShared = true; }
        con.BeginTransaction();

        try
        {
            // id is left out of the SET list and bound last for the WHERE clause, so a key with no
            // row updates nothing.
            var qry = new SQLiteQuery(con, "UPDATE enemy_units SET enemy_id = ?, gambit_category = ?, level = ?, hp = ?, attack = ?, defense = ?, magic_attack = ?, magic_defense = ?, dexterity = ?, critical = ?, agility = ?, element_fire = ?, element_water = ?, element_wood = ?, element_light = ?, element_dark = ?, drop_gold = ?, drop_character_exp = ?, max_cumulative_hate = ?, max_volatile_hate = ?, memo = ?, created_at = ?, updated_at = ? WHERE id = ?");

            qry.Bind(obj.EnemyId());
            qry.Bind(obj.GambitCategory());
            qry.Bind(obj.Level());
            qry.Bind(obj.Hp());
            qry.Bind(obj.Attack());
            qry.Bind(obj.Defense());
            qry.Bind(obj.MagicAttack());
            qry.Bind(obj.MagicDefense());
            qry.Bind(obj.Dexterity());
            qry.Bind(obj.Critical());
            qry.Bind(obj.Agility());
            qry.Bind(obj.ElementFire());
            qry.Bind(obj.ElementWater());
            qry.Bind(obj.ElementWood());
            qry.Bind(obj.ElementLight());
            qry.Bind(obj.ElementDark());
            qry.Bind(obj.DropGold());
            qry.Bind(obj.DropCharacterExp());
            qry.Bind(obj.MaxCumulativeHate());
            qry.Bind(obj.MaxVolatileHate());
            qry.Bind(obj.Memo());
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
            if (!isOriginalConShared) { con.Close(true); }
            throw e;
        }

        if (!isOriginalConShared) { con.Close(false); }
    }

    /// <summary>
    /// Upserts raw sql exection using QueryParam array.
    /// </summary>
    public static void DoUpsert(BaseEnemyUnits obj, SQLiteConnection con = null)
    {
        var isOriginalConShared = false;
        if (con == null) { con = DataBaseManager.Instance.GetConnection(); } else { isOriginalConShared = true; }
        con.BeginTransaction();

        try
        {
            // INSERT OR REPLACE replaces an existing row with the same id as a whole, or inserts a
            // new row when none exists.
            var qry = new SQLiteQuery(con, "INSERT OR REPLACE INTO enemy_units (id, enemy_id, gambit_category, level, hp, attack, defense, magic_attack, magic_defense, dexterity, critical, agility, element_fire, element_water, element_wood, element_light, element_dark, drop_gold, drop_character_exp, max_cumulative_hate, max_volatile_hate, memo, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");

            qry.Bind(obj.Id());
            qry.Bind(obj.EnemyId());
            qry.Bind(obj.GambitCategory());
            qry.Bind(obj.Level());
            qry.Bind(obj.Hp());
            qry.Bind(obj.Attack());
            qry.Bind(obj.Defense());
            qry.Bind(obj.MagicAttack());
            qry.Bind(obj.MagicDefense());
            qry.Bind(obj.Dexterity());
            qry.Bind(obj.Critical());
            qry.Bind(obj.Agility());
            qry.Bind(obj.ElementFire());
            qry.Bind(obj.ElementWater());
            qry.Bind(obj.ElementWood());
            qry.Bind(obj.ElementLight());
            qry.Bind(obj.ElementDark());
            qry.Bind(obj.DropGold());
            qry.Bind(obj.DropCharacterExp());
            qry.Bind(obj.MaxCumulativeHate());
            qry.Bind(obj.MaxVolatileHate());
            qry.Bind(obj.Memo());
            qry.Bind(obj.CreatedAt());
            qry.Bind(obj.UpdatedAt());
            qry.Step();
            qry.Release();

            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (!isOriginalConShared) { con.Close(true); }
            throw e;
        }

        if (!isOriginalConShared) { con.Close(false); }
    }

    /// <summary>
    /// Upserts raw sql exection using QueryParam array.
    /// </summary>
    public static void DoUpsert(BaseEnemyUnits[] objs, SQLiteConnection con = null, Action progless = null)
    {
        // Null or empty arrays return before any connection is taken.
        if (objs == null || objs.Length <= 0) { return; }

        var isOriginalConShared = false;
        if (con == null) { con = DataBaseManager.Instance.GetConnection(); } else { isOriginalConShared = true; }
        con.BeginTransaction();

        try
        {
            // Each object is written by deleting any row with its id and then inserting afresh.
            // Both statements are prepared once and reused through Reset and ClearBindings.
            var forDeleteQry = new SQLiteQuery(con, "DELETE FROM enemy_units WHERE id = ?");
            var qry = new SQLiteQuery(con, "INSERT INTO enemy_units (id, enemy_id, gambit_category, level, hp, attack, defense, magic_attack, magic_defense, dexterity, critical, agility, element_fire, element_water, element_wood, element_light, element_dark, drop_gold, drop_character_exp, max_cumulative_hate, max_volatile_hate, memo, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");

            for (int i = 0; i < objs.Length; i++)
            {
                var obj = objs[i];

                forDeleteQry.Bind(obj.Id());
                forDeleteQry.Step();
                forDeleteQry.Reset();
                forDeleteQry.ClearBindings();

                qry.Bind(obj.Id());
                qry.Bind(obj.EnemyId());
                qry.Bind(obj.GambitCategory());
                qry.Bind(obj.Level());
                qry.Bind(obj.Hp());
                qry.Bind(obj.Attack());
                qry.Bind(obj.Defense());
                qry.Bind(obj.MagicAttack());
                qry.Bind(obj.MagicDefense());
                qry.Bind(obj.Dexterity());
                qry.Bind(obj.Critical());
                qry.Bind(obj.Agility());
                qry.Bind(obj.ElementFire());
                qry.Bind(obj.ElementWater());
                qry.Bind(obj.ElementWood());
                qry.Bind(obj.ElementLight());
                qry.Bind(obj.ElementDark());
                qry.Bind(obj.DropGold());
                qry.Bind(obj.DropCharacterExp());
                qry.Bind(obj.MaxCumulativeHate());
                qry.Bind(obj.MaxVolatileHate());
                qry.Bind(obj.Memo());
                qry.Bind(obj.CreatedAt());
                qry.Bind(obj.UpdatedAt());
                qry.Step();
                qry.Reset();
                qry.ClearBindings();

                // Called once per written object, for example three times for a three-element
                // array. An exception at any object rolls back every row written so far in this
                // call.
                if (progless != null) { progless(); }
            }
            forDeleteQry.Release();
            qry.Release();

            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (!isOriginalConShared) { con.Close(true); }
            throw e;
        }

        if (!isOriginalConShared) { con.Close(false); }
    }

    /// <summary>
    /// Deletes raw sql exection using QueryParam array.
    /// </summary>
    public static void DoDelete(BaseEnemyUnits obj, SQLiteConnection con = null)
    {
        var isOriginalConShared = false;
        if (con == null) { con = DataBaseManager.Instance.GetConnection(); } else { isOriginalConShared = true; }
        con.BeginTransaction();

        try
        {
            // Removes only the row; removing the EntityCache entry is left to the caller, as
            // BaseEnemyUnits.Delete does.
            var qry = new SQLiteQuery(con, "DELETE FROM enemy_units WHERE id = ?");

            qry.Bind(obj.Id());
            qry.Step();
            qry.Release();

            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (!isOriginalConShared) { con.Close(true); }
            throw e;
        }

        if (!isOriginalConShared) { con.Close(false); }
    }

    /// <summary>
    /// Deletes all 
    /// </summary>
    public static void DoDeleteAll(SQLiteConnection con = null)
    {
        var isOriginalConShared = false;
        if (con == null) { con = DataBaseManager.Instance.GetConnection(); } else { isOriginalConShared = true; }
        con.BeginTransaction();

        try
        {
            // Empties the table without touching EntityCache, so cached entities and the cached
            // RetrieveAll id list can still be returned afterwards.
            var qry = new SQLiteQuery(con, "DELETE FROM enemy_units");
            qry.Step();
            qry.Release();

            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (!isOriginalConShared) { con.Close(true); }
            throw e;
        }

        if (!isOriginalConShared) { con.Close(false); }
    }
    #endregion

}
