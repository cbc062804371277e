/*
 * Reads and writes CharacterParameters rows in the character_parameters table of a SQLite
 * database, with the shared EntityCache in front of the read paths. The cached retrievals look
 * keys up in EntityCache and fall back to the WithoutCache methods, which run the SQL and pass
 * rows to Fetch or FetchAll to build objects. Every method takes an optional connection. When a
 * database connection is needed and none is passed, one is opened from DataBaseManager and closed
 * before returning, while a caller's connection is left open so several calls can share it. The
 * write methods each wrap their statement in a transaction that is committed on success and rolled
 * back and rethrown on failure.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static data-access helpers for CharacterParameters; the write methods take a
/// BaseCharacterParameters and read each column value through its getter methods.
/// </summary>
public class BaseCharacterParametersPeer : EntityPeerBase<CharacterParameters>
{
  //=========================================================================
  // CONSTRUCTORS
  //=========================================================================

  public BaseCharacterParametersPeer() { }

  //=========================================================================
  // BASIC RETRIEVALS
  //=========================================================================

  public static CharacterParameters RetrieveByPK(ulong pk, SQLiteConnection con = null)
  {
    // A cache hit returns the shared cached instance and opens no connection, so the database is
    // only queried on a miss.
    CharacterParameters obj = EntityCache.EntityForKey<CharacterParameters>(pk);

    if (obj == null) {
      obj = RetrieveByPKWithoutCache(pk, con);
      // A missing row yields null, which is not stored in the cache, so asking again for an absent
      // key queries the table again.
      if (obj != null) {
        EntityCache.SetEntityForKey<CharacterParameters>(obj, pk);
      }
    }

    return obj;
  }

  public static CharacterParameters RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
  {
    // dbLocallyCreated records whether this call owns the connection. Only an owned connection is
    // closed at the end, so a caller that passes its own connection can keep using it afterwards.
    bool dbLocallyCreated = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      dbLocallyCreated = true;
    }

    CharacterParameters obj = null;

    // LIMIT 1 ends the search at the first match on id, and the bound pk fills the single
    // placeholder.
    SQLiteQuery qr = new SQLiteQuery(con,
      "SELECT * " +
      "FROM character_parameters " +
      "WHERE id = ? " +
      "LIMIT 1 ;"
    );
    qr.Bind(pk);
    obj = Fetch(qr);
    // The statement is released before an owned connection is closed and is not used again.
    qr.Release();

    if (dbLocallyCreated) {
      con.Close(false);
    }

    return obj;
  }

  public static List<CharacterParameters> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
  {
    // A null or empty key array returns a fresh empty list without touching the cache or the
    // database.
    if (pks == null || pks.Length <= 0) { return new List<CharacterParameters>(); }

    // Cached hits come first in input order, followed by fetched rows in database order. For keys
    // [3, 5, 7] with only 5 cached, the list starts with 5 and then holds 3 and 7. Keys that have
    // no row are simply absent.
    List<CharacterParameters> objs = new List<CharacterParameters>();

    List<ulong> primaryKeysToFetch = new List<ulong>();
    foreach (ulong pk in pks) {
      // A repeated key that is cached is added once per occurrence, while a repeated uncached key
      // is returned only once by the IN query.
      CharacterParameters obj = EntityCache.EntityForKey<CharacterParameters>(pk);
      if (obj != null) {
        objs.Add(obj);
      } else {
        primaryKeysToFetch.Add(pk);
      }
    }

    // When every key was a cache hit, this passes an empty array, which RetrieveByPKsWithoutCache
    // answers with an empty list without opening a connection.
    List<CharacterParameters> fetchedObjs = RetrieveByPKsWithoutCache(primaryKeysToFetch.ToArray(), con);
    objs.AddRange(fetchedObjs);

    foreach (CharacterParameters fetchedObj in fetchedObjs) {
      // Fetched objects are cached under their own Id(), which equals the requested pk because the
      // query selected on id.
      EntityCache.SetEntityForKey(fetchedObj, fetchedObj.Id());
    }

    return objs;
  }

  public static List<CharacterParameters> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
  {
    // The empty guard returns before a connection is opened or an IN list is built.
    if (pks == null || pks.Length <= 0) { return new List<CharacterParameters>(); }

    bool dbLocallyCreated = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      dbLocallyCreated = true;
    }

    // WARNING: This is vulnerable to SQL Injection attacks, but seeing as it is
    // dealing with ulongs, they theoretically cannot be used to perform an SQL Injection attack.
    string[] primaryKeyStrings = Array.ConvertAll<ulong, string>(pks, delegate(ulong i) { return i.ToString(); });
    // Keys are written into the SQL text as decimal numbers joined by commas, so [3, 7] becomes
    // WHERE id IN (3,7). There is no ORDER BY, so rows come back in whatever order SQLite
    // produces.
    SQLiteQuery qr = new SQLiteQuery(con,
      "SELECT * " +
      "FROM character_parameters " +
      "WHERE id IN (" + string.Join(",", primaryKeyStrings) + ") ;"
    );
    // FetchAll builds one object per returned row; keys that have no row contribute nothing.
    List<CharacterParameters> objs = FetchAll(qr);
    qr.Release();
    qr = null;

    if (dbLocallyCreated) {
      con.Close(false);
    }

    return objs;
  }

  public static List<CharacterParameters> RetrieveAll(SQLiteConnection con = null)
  {
    // The full id list is cached under RETRIEVE_ALL_CACHE_KEY. While that entry remains, later
    // calls reuse it and do not query the table for ids again.
    ulong[] keys = EntityCache.PrimaryKeyArrayForKey<CharacterParameters>(RETRIEVE_ALL_CACHE_KEY);

    if (keys == null) {
      bool dbLocallyCreated = false;
      if (con == null) {
        con = DataBaseManager.Instance.GetConnection();
        dbLocallyCreated = true;
      }

      List<ulong> primaryKeys = new List<ulong>();

      // Only ids are selected here. Whole rows are loaded afterwards through RetrieveByPKs, so
      // rows already in the cache are not read again.
      SQLiteQuery qr = new SQLiteQuery(con,
        "SELECT id " +
        "FROM character_parameters ;"
      );
      while (qr.Step()) {
        // SQLite integers come back as signed 64-bit values, so each id is cast from long to
        // ulong.
        primaryKeys.Add((ulong)qr.GetLongInteger("id"));
      }

      qr.Release();
      qr = null;

      keys = primaryKeys.ToArray();
      EntityCache.SetPrimaryKeyArrayForKey<CharacterParameters>(keys, RETRIEVE_ALL_CACHE_KEY);

      if (dbLocallyCreated) {
        con.Close(false);
        // Resetting con to null after closing an owned connection makes RetrieveByPKs open its own
        // connection rather than receive a closed one.
        con = null;
      }
    }

    // For an empty table the cached key array is empty, and RetrieveByPKs returns an empty list.
    List<CharacterParameters> objs = RetrieveByPKs(keys, con);
    // Sorting by Id is needed because RetrieveByPKs puts cached hits before fetched rows. The sort
    // gives the same ascending order as RetrieveAllWithoutCache.
    objs.Sort((CharacterParameters a, CharacterParameters b) => a.Id().CompareTo(b.Id()));

    return objs;
  }

  public static List<CharacterParameters> RetrieveAllWithoutCache(SQLiteConnection con = null)
  {
    bool dbLocallyCreated = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      dbLocallyCreated = true;
    }

    // ORDER BY id matches the sort in RetrieveAll. This path neither reads nor fills the entity
    // cache.
    SQLiteQuery qr = new SQLiteQuery(con,
      "SELECT * " +
      "FROM character_parameters " +
      "ORDER BY id ;"
    );
    List<CharacterParameters> objs = FetchAll(qr);
    qr.Release();
    qr = null;

    if (dbLocallyCreated) {
      con.Close(false);
    }

    return objs;
  }

  public static void DoInsert(BaseCharacterParameters obj, SQLiteConnection con = null)
  {
    bool dbLocallyCreated = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      dbLocallyCreated = true;
    }

    // The insert runs in a transaction on the connection whether or not the caller supplied that
    // connection.
    con.BeginTransaction();
    try {
      // Bind calls fill the 40 placeholders by position, so their order must match the column list
      // exactly. Adding or moving a column means changing both.
      SQLiteQuery qr = new SQLiteQuery(con, 
        "INSERT INTO character_parameters (id, character_id, rarity, evolution_type_id, max_level, total_exp, special_skill_max_level, min_hp, min_attack, min_defense, min_magic_attack, min_magic_defense, min_dexterity, min_critical, min_agility, min_element_fire, min_element_water, min_element_wood, min_element_light, min_element_dark, max_hp, max_attack, max_defense, max_magic_attack, max_magic_defense, max_dexterity, max_critical, max_agility, max_element_fire, max_element_water, max_element_wood, max_element_light, max_element_dark, max_additional_hp, max_additional_attack, max_additional_defense, max_additional_magic_attack, max_additional_magic_defense, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)"
      );
      qr.Bind(obj.Id());
      qr.Bind(obj.CharacterId());
      qr.Bind(obj.Rarity());
      qr.Bind(obj.EvolutionTypeId());
      qr.Bind(obj.MaxLevel());
      qr.Bind(obj.TotalExp());
      qr.Bind(obj.SpecialSkillMaxLevel());
      qr.Bind(obj.MinHp());
      qr.Bind(obj.MinAttack());
      qr.Bind(obj.MinDefense());
      qr.Bind(obj.MinMagicAttack());
      qr.Bind(obj.MinMagicDefense());
      qr.Bind(obj.MinDexterity());
      qr.Bind(obj.MinCritical());
      qr.Bind(obj.MinAgility());
      qr.Bind(obj.MinElementFire());
      qr.Bind(obj.MinElementWater());
      qr.Bind(obj.MinElementWood());
      qr.Bind(obj.MinElementLight());
      qr.Bind(obj.MinElementDark());
      qr.Bind(obj.MaxHp());
      qr.Bind(obj.MaxAttack());
      qr.Bind(obj.MaxDefense());
      qr.Bind(obj.MaxMagicAttack());
      qr.Bind(obj.MaxMagicDefense());
      qr.Bind(obj.MaxDexterity());
      qr.Bind(obj.MaxCritical());
      qr.Bind(obj.MaxAgility());
      qr.Bind(obj.MaxElementFire());
      qr.Bind(obj.MaxElementWater());
      qr.Bind(obj.MaxElementWood());
      qr.Bind(obj.MaxElementLight());
      qr.Bind(obj.MaxElementDark());
      qr.Bind(obj.MaxAdditionalHp());
      qr.Bind(obj.MaxAdditionalAttack());
      qr.Bind(obj.MaxAdditionalDefense());
      qr.Bind(obj.MaxAdditionalMagicAttack());
      qr.Bind(obj.MaxAdditionalMagicDefense());
      qr.Bind(obj.CreatedAt());
      qr.Bind(obj.UpdatedAt());
      // A single Step executes the statement, and Release frees it before the commit.
      qr.Step();
      qr.Release();

      con.Commit();
    }
    catch (Exception e) {
      // On any exception the transaction is rolled back and the exception is rethrown to the
      // caller. An owned connection is closed with Close(true), not the Close(false) used on
      // success.
      con.RollBack();
      if (dbLocallyCreated) {
        con.Close(true);
      }
      throw e;
    }

    if (dbLocallyCreated) {
      con.Close(false);
    }
  }

  public static void DoUpdate(BaseCharacterParameters obj, SQLiteConnection con = null)
  {
    bool dbLocallyCreated = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      dbLocallyCreated = true;
    }

    con.BeginTransaction();
    try {
      // The id is bound last because WHERE id = ? is the final placeholder, after the 39 SET
      // columns.
      SQLiteQuery qr = new SQLiteQuery(con,
        "UPDATE character_parameters SET character_id = ?, rarity = ?, evolution_type_id = ?, max_level = ?, total_exp = ?, special_skill_max_level = ?, min_hp = ?, min_attack = ?, min_defense = ?, min_magic_attack = ?, min_magic_defense = ?, min_dexterity = ?, min_critical = ?, min_agility = ?, min_element_fire = ?, min_element_water = ?, min_element_wood = ?, min_element_light = ?, min_element_dark = ?, max_hp = ?, max_attack = ?, max_defense = ?, max_magic_attack = ?, max_magic_defense = ?, max_dexterity = ?, max_critical = ?, max_agility = ?, max_element_fire = ?, max_element_water = ?, max_element_wood = ?, max_element_light = ?, max_element_dark = ?, max_additional_hp = ?, max_additional_attack = ?, max_additional_defense = ?, max_additional_magic_attack = ?, max_additional_magic_defense = ?, created_at = ?, updated_at = ? WHERE id = ?"
      );
      qr.Bind(obj.CharacterId());
      qr.Bind(obj.Rarity());
      qr.Bind(obj.EvolutionTypeId());
      qr.Bind(obj.MaxLevel());
      qr.Bind(obj.TotalExp());
      qr.Bind(obj.SpecialSkillMaxLevel());
      qr.Bind(obj.MinHp());
      qr.Bind(obj.MinAttack());
      qr.Bind(obj.MinDefense());
      qr.Bind(obj.MinMagicAttack());
      qr.Bind(obj.MinMagicDefense());
      qr.Bind(obj.MinDexterity());
      qr.Bind(obj.MinCritical());
      qr.Bind(obj.MinAgility());
      qr.Bind(obj.MinElementFire());
      qr.Bind(obj.MinElementWater());
      qr.Bind(obj.MinElementWood());
      qr.Bind(obj.MinElementLight());
      qr.Bind(obj.MinElementDark());
      qr.Bind(obj.MaxHp());
      qr.Bind(obj.MaxAttack());
      qr.Bind(obj.MaxDefense());
      qr.Bind(obj.MaxMagicAttack());
      qr.Bind(obj.MaxMagicDefense());
      qr.Bind(obj.MaxDexterity());
      qr.Bind(obj.MaxCritical());
      qr.Bind(obj.MaxAgility());
      qr.Bind(obj.MaxElementFire());
      qr.Bind(obj.MaxElementWater());
      qr.Bind(obj.MaxElementWood());
      qr.Bind(obj.MaxElementLight());
      qr.Bind(obj.MaxElementDark());
      qr.Bind(obj.MaxAdditionalHp());
      qr.Bind(obj.MaxAdditionalAttack());
      qr.Bind(obj.MaxAdditionalDefense());
      qr.Bind(obj.MaxAdditionalMagicAttack());
      qr.Bind(obj.MaxAdditionalMagicDefense());
      qr.Bind(obj.CreatedAt());
      qr.Bind(obj.UpdatedAt());
      qr.Bind(obj.Id());
      // If no row has this id, the update matches nothing and the method still commits.
      qr.Step();
      qr.Release();

      con.Commit();
    }
    catch (Exception e) {
      con.RollBack();
      if (dbLocallyCreated) {
        con.Close(true);
      }
      throw e;
    }

    if (dbLocallyCreated) {
      con.Close(false);
    }
  }

  public static void DoUpsert(BaseCharacterParameters obj, SQLiteConnection con = null)
  {
    bool dbLocallyCreated = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      dbLocallyCreated = true;
    }

    con.BeginTransaction();
    try {
      // INSERT OR REPLACE lets SQLite remove an existing row that conflicts with the new one on a
      // uniqueness constraint before inserting, so one call covers both new and existing rows.
      SQLiteQuery qr = new SQLiteQuery(con,
        "INSERT OR REPLACE INTO character_parameters (id, character_id, rarity, evolution_type_id, max_level, total_exp, special_skill_max_level, min_hp, min_attack, min_defense, min_magic_attack, min_magic_defense, min_dexterity, min_critical, min_agility, min_element_fire, min_element_water, min_element_wood, min_element_light, min_element_dark, max_hp, max_attack, max_defense, max_magic_attack, max_magic_defense, max_dexterity, max_critical, max_agility, max_element_fire, max_element_water, max_element_wood, max_element_light, max_element_dark, max_additional_hp, max_additional_attack, max_additional_defense, max_additional_magic_attack, max_additional_magic_defense, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)"
      );
      qr.Bind(obj.Id());
      qr.Bind(obj.CharacterId());
      qr.Bind(obj.Rarity());
      qr.Bind(obj.EvolutionTypeId());
      qr.Bind(obj.MaxLevel());
      qr.Bind(obj.TotalExp());
      qr.Bind(obj.SpecialSkillMaxLevel());
      qr.Bind(obj.MinHp());
      qr.Bind(obj.MinAttack());
      qr.Bind(obj.MinDefense());
      qr.Bind(obj.MinMagicAttack());
      qr.Bind(obj.MinMagicDefense());
      qr.Bind(obj.MinDexterity());
      qr.Bind(obj.MinCritical());
      qr.Bind(obj.MinAgility());
      qr.Bind(obj.MinElementFire());
      qr.Bind(obj.MinElementWater());
      qr.Bind(obj.MinElementWood());
      qr.Bind(obj.MinElementLight());
      qr.Bind(obj.MinElementDark());
      qr.Bind(obj.MaxHp());
      qr.Bind(obj.MaxAttack());
      qr.Bind(obj.MaxDefense());
      qr.Bind(obj.MaxMagicAttack());
      qr.Bind(obj.MaxMagicDefense());
      qr.Bind(obj.MaxDexterity());
      qr.Bind(obj.MaxCritical());
      qr.Bind(obj.MaxAgility());
      qr.Bind(obj.MaxElementFire());
      qr.Bind(obj.MaxElementWater());
      qr.Bind(obj.MaxElementWood());
      qr.Bind(obj.MaxElementLight());
      qr.Bind(obj.MaxElementDark());
      qr.Bind(obj.MaxAdditionalHp());
      qr.Bind(obj.MaxAdditionalAttack());
      qr.Bind(obj.MaxAdditionalDefense());
      qr.Bind(obj.MaxAdditionalMagicAttack());
      qr.Bind(obj.MaxAdditionalMagicDefense());
      qr.Bind(obj.CreatedAt());
      qr.Bind(obj.UpdatedAt());
      qr.Step();
      qr.Release();

      con.Commit();
    }
    catch (Exception e) {
      con.RollBack();
      if (dbLocallyCreated) {
        con.Close(true);
      }
      throw e;
    }

    if (dbLocallyCreated) {
      con.Close(false);
    }
  }

  /// <summary>
  /// All objects are written in one transaction, so on failure the rollback undoes every row
  /// written so far in this call.
  /// </summary>
  public static void DoUpsert(
    BaseCharacterParameters[] objs,
    SQLiteConnection      con      = null,
    Action                progless = null)
  {
    // A null or empty array returns before a connection is opened or a transaction is started.
    if (objs == null || objs.Length <= 0) { return; }

    bool dbLocallyCreated = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      dbLocallyCreated = true;
    }

    con.BeginTransaction();
    try {
      // Both statements are prepared once and reused for every object instead of being created per
      // row.
      SQLiteQuery qrDelete = new SQLiteQuery(con,
        "DELETE " +
        "FROM character_parameters " +
        "WHERE id = ?"
      );

      SQLiteQuery qrInsert = new SQLiteQuery(con, 
        "INSERT INTO character_parameters (id, character_id, rarity, evolution_type_id, max_level, total_exp, special_skill_max_level, min_hp, min_attack, min_defense, min_magic_attack, min_magic_defense, min_dexterity, min_critical, min_agility, min_element_fire, min_element_water, min_element_wood, min_element_light, min_element_dark, max_hp, max_attack, max_defense, max_magic_attack, max_magic_defense, max_dexterity, max_critical, max_agility, max_element_fire, max_element_water, max_element_wood, max_element_light, max_element_dark, max_additional_hp, max_additional_attack, max_additional_defense, max_additional_magic_attack, max_additional_magic_defense, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)"
      );

      foreach (BaseCharacterParameters obj in objs) {
        // Deleting by id and then inserting replaces any existing row. If the same id appears
        // twice in objs, the second delete removes the first insert, so the later object wins.
        qrDelete.Bind(obj.Id());
        qrDelete.Step();
        // Reset and ClearBindings return the statement to its prepared state, so the next object's
        // values bind from the first placeholder again.
        qrDelete.Reset();
        qrDelete.ClearBindings();

        qrInsert.Bind(obj.Id());
        qrInsert.Bind(obj.CharacterId());
        qrInsert.Bind(obj.Rarity());
        qrInsert.Bind(obj.EvolutionTypeId());
        qrInsert.Bind(obj.MaxLevel());
        qrInsert.Bind(obj.TotalExp());
        qrInsert.Bind(obj.SpecialSkillMaxLevel());
        qrInsert.Bind(obj.MinHp());
        qrInsert.Bind(obj.MinAttack());
        qrInsert.Bind(obj.MinDefense());
        qrInsert.Bind(obj.MinMagicAttack());
        qrInsert.Bind(obj.MinMagicDefense());
        qrInsert.Bind(obj.MinDexterity());
        qrInsert.Bind(obj.MinCritical());
        qrInsert.Bind(obj.MinAgility());
        qrInsert.Bind(obj.MinElementFire());
        qrInsert.Bind(obj.MinElementWater());
        qrInsert.Bind(obj.MinElementWood());
        qrInsert.Bind(obj.MinElementLight());
        qrInsert.Bind(obj.MinElementDark());
        qrInsert.Bind(obj.MaxHp());
        qrInsert.Bind(obj.MaxAttack());
        qrInsert.Bind(obj.MaxDefense());
        qrInsert.Bind(obj.MaxMagicAttack());
        qrInsert.Bind(obj.MaxMagicDefense());
        qrInsert.Bind(obj.MaxDexterity());
        qrInsert.Bind(obj.MaxCritical());
        qrInsert.Bind(obj.MaxAgility());
        qrInsert.Bind(obj.MaxElementFire());
        qrInsert.Bind(obj.MaxElementWater());
        qrInsert.Bind(obj.MaxElementWood());
        qrInsert.Bind(obj.MaxElementLight());
        qrInsert.Bind(obj.MaxElementDark());
        qrInsert.Bind(obj.MaxAdditionalHp());
        qrInsert.Bind(obj.MaxAdditionalAttack());
        qrInsert.Bind(obj.MaxAdditionalDefense());
        qrInsert.Bind(obj.MaxAdditionalMagicAttack());
        qrInsert.Bind(obj.MaxAdditionalMagicDefense());
        qrInsert.Bind(obj.CreatedAt());
        qrInsert.Bind(obj.UpdatedAt());
        qrInsert.Step();
        qrInsert.Reset();
        qrInsert.ClearBindings();

        // progless, when supplied, is invoked once per object after that object's row is written
        // and before the next one starts.
        if (progless != null) {
          progless();
        }
      }
      qrDelete.Release();
      qrInsert.Release();

      con.Commit();
    }
    catch (Exception e) {
      con.RollBack();
      if (dbLocallyCreated) {
        con.Close(true);
      }
      throw e;
    }

    if (dbLocallyCreated) {
      con.Close(false);
    }
  }

  public static void DoDelete(BaseCharacterParameters obj, SQLiteConnection con = null)
  {
    bool dbLocallyCreated = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      dbLocallyCreated = true;
    }

    con.BeginTransaction();
    try {
      SQLiteQuery qr = new SQLiteQuery(con,
        "DELETE " +
        "FROM character_parameters " +
        "WHERE id = ?"
      );
      // Deleting an id that has no row matches nothing and is still committed. The entity cache is
      // not touched here, so a cached instance for this id stays cached.
      qr.Bind(obj.Id());
      qr.Step();
      qr.Release();

      con.Commit();
    }
    catch (Exception e) {
      con.RollBack();
      if (dbLocallyCreated) {
        con.Close(true);
      }
      throw e;
    }

    if (dbLocallyCreated) {
      con.Close(false);
    }
  }

  public static void DoDeleteAll(SQLiteConnection con = null)
  {
    bool dbLocallyCreated = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      dbLocallyCreated = true;
    }

    con.BeginTransaction();
    try {
      // With no WHERE clause, every row is removed. Cached entities and the RETRIEVE_ALL_CACHE_KEY
      // id array are left as they are, so cached reads can still return rows that are gone.
      SQLiteQuery qr = new SQLiteQuery(con,
        "DELETE " +
        "FROM character_parameters"
      );
      qr.Step();
      qr.Release();

      con.Commit();
    }
    catch (Exception e) {
      con.RollBack();
      if (dbLocallyCreated) {
        con.Close(true);
      }
      throw e;
    }

    if (dbLocallyCreated) {
      con.Close(false);
    }
  }
}
