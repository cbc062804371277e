/*
 * Maps the worlds table to Worlds entities, with reads that pass through EntityCache and writes
 * that go straight to SQL. RetrieveByPK, RetrieveByPKs and RetrieveAll check the cache, call the
 * matching WithoutCache method for what is missing and store what it returns. BaseWorlds calls
 * DoInsert, DoUpdate, DoUpsert and DoDelete with its transaction's connection from Save, Replace
 * and Delete. Each method borrows a connection from DataBaseManager when given none and closes
 * only that one. Each write wraps its statement in a transaction that is rolled back and rethrown
 * on an exception.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BaseWorldsPeer : EntityPeerBase<Worlds>
{
  public BaseWorldsPeer ()
  {
  }

  // ----- PeerBase Methods -----
  public static Worlds RetrieveByPK (UInt64 pk, SQLiteConnection con = null)
  {
    Worlds obj = EntityCache.EntityForKey<Worlds> (pk);
    if (obj == null) {
      obj = RetrieveByPKWithoutCache (pk, con);
      // Only a non-null load is cached, so an id with no row is looked up in the database on every
      // call.
      if (obj != null) {
        EntityCache.SetEntityForKey (obj, pk);
      }
    }
    return obj;
  }

  /// <summary>
  /// Reads one row by id directly and does not put the result into EntityCache.
  /// </summary>
  public static Worlds RetrieveByPKWithoutCache (UInt64 pk, SQLiteConnection con = null)
  {
    // Without a caller's connection one is opened here and closed before returning; a connection
    // passed in is never closed by this method.
    bool useOwnConnection = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection ();
      useOwnConnection = true;
    }

    Worlds objs = null;
    SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM worlds WHERE id = ? LIMIT 1 ;");
    qr.Bind (pk);

    objs = Fetch (qr);
    qr.Release ();

    if (useOwnConnection) {
      con.Close (false);
    }

    return objs;
  }

  /// <summary>
  /// The result holds cached entities first, in pks order, then freshly loaded ones in database
  /// order, so it is not sorted by id. Ids with no row are missing from it. Example: pks {8, 1, 4}
  /// with 4 cached gives [4] followed by the rows for 8 and 1.
  /// </summary>
  public static List<Worlds> RetrieveByPKs (UInt64[] pks, SQLiteConnection con = null)
  {
    if (null == pks || pks.Length <= 0) {
      return new List<Worlds> ();
    }

    List<Worlds> cacheObjs = new List<Worlds> ();
    List<UInt64> noCacheObjPks = new List<UInt64> ();
    // A cached id repeated in pks appears once per occurrence, but a repeated uncached id is
    // returned once by the IN query.
    for (int i = 0; i < pks.Length; i++) {
      UInt64 pk = pks [i];
      Worlds entity = EntityCache.EntityForKey<Worlds> (pk);
      if (null != entity) {
        cacheObjs.Add (entity);
        continue;
      }
      noCacheObjPks.Add (pk);
    }

    // When every id was cached, the empty array makes RetrieveByPKsWithoutCache return an empty
    // list without opening a connection, so a full cache hit does no database work.
    List<Worlds> objs = RetrieveByPKsWithoutCache (noCacheObjPks.ToArray (), con);
    cacheObjs.AddRange (objs);

    for (int i = 0; i < objs.Count; i++) {
      Worlds obj = objs[i];
      EntityCache.SetEntityForKey (obj, obj.Id());
    }

    return cacheObjs;
  }

  public static List<Worlds> RetrieveByPKsWithoutCache (UInt64[] pks, SQLiteConnection con = null)
  {
    if (null == pks || pks.Length <= 0) {
      return new List<Worlds> ();
    }

    bool useOwnConnection = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection ();
      useOwnConnection = true;
    }

    // Ids go into the SQL as plain decimal text, e.g. {10, 12} gives WHERE id IN (10,12), with no
    // bound parameters.
    string[] pkStrings = Array.ConvertAll<UInt64, string> (pks, (i) => {
      return i.ToString ();
    });
    SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM worlds WHERE id IN (" + String.Join (",", pkStrings) + ") ;");
    List<Worlds> objs = FetchAll (qr);
    qr.Release ();
    qr = null;
    
    if (useOwnConnection) {
      con.Close (false);
    }

    return objs;
  }
	
  public static List<Worlds> RetrieveAll (SQLiteConnection con = null)
  {
    // The ids of all worlds are cached under RETRIEVE_ALL_CACHE_KEY after the first call; later
    // inserts and deletes in this class leave that list unchanged.
    UInt64[] pks = EntityCache.PrimaryKeyArrayForKey<Worlds> (RETRIEVE_ALL_CACHE_KEY);
    if (null == pks) {
      bool useOwnConnection = false;
      if (con == null) {
        con = DataBaseManager.Instance.GetConnection ();
        useOwnConnection = true;
      }

      List<UInt64> tempPks = new List<UInt64> ();
      SQLiteQuery qr = new SQLiteQuery (con, "SELECT id FROM worlds ;");
      while (qr.Step()) {
        tempPks.Add((UInt64)qr.GetLongInteger ("id"));
      }
      qr.Release ();
      qr = null;

      pks = tempPks.ToArray();
      EntityCache.SetPrimaryKeyArrayForKey<Worlds> (pks, RETRIEVE_ALL_CACHE_KEY);

      if (useOwnConnection) {
        con.Close (false);
        // Cleared so that RetrieveByPKs opens a fresh connection rather than receiving the closed
        // one.
        con = null;
      }
    }

    List<Worlds> objs = BaseWorldsPeer.RetrieveByPKs (pks, con);
    // Sorting by Id restores ascending order, which RetrieveByPKs does not give when part of the
    // list came from the cache.
    objs.Sort (delegate(Worlds a, Worlds b) {
      return a.Id().CompareTo(b.Id());
    });
    return objs;
  }

  /// <summary>
  /// One ORDER BY id query over the whole table that bypasses EntityCache in both directions.
  /// </summary>
  public static List<Worlds> RetrieveAllWithoutCache (SQLiteConnection con = null)
  {
    bool useOwnConnection = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection ();
      useOwnConnection = true;
    }

    SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM worlds ORDER BY id ;");

    List<Worlds> objs = FetchAll (qr);
    qr.Release ();
    qr = null;

    if (useOwnConnection) {
      con.Close (false);
    }

    return objs;
  }

  public static void DoInsert (BaseWorlds obj, SQLiteConnection con = null)
  {
    bool useOwnConnection = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection ();
      useOwnConnection = true;
    }

    con.BeginTransaction ();
    try {
      SQLiteQuery qrInsert = new SQLiteQuery (con, "INSERT INTO worlds (" +
        "id, " +
        "name, " +
        "world_type, " +
        "created_at, " +
        "updated_at" +
        ") VALUES (?, ?, ?, ?, ?)");
      qrInsert.Bind (obj.Id());
      // Name() turns a null name into an empty string, so a null name is stored as empty text.
      qrInsert.Bind (obj.Name());
      qrInsert.Bind (obj.WorldType());
      qrInsert.Bind (obj.CreatedAt());
      qrInsert.Bind (obj.UpdatedAt());
      qrInsert.Step ();
      qrInsert.Release ();

      con.Commit ();
    } catch (Exception e) {
      con.RollBack ();
      if (useOwnConnection) {
        con.Close (true);
      }
      throw e;
    }

    if (useOwnConnection) {
      con.Close (false);
    }
  }

  public static void DoUpdate (BaseWorlds obj, SQLiteConnection con = null)
  {
    bool useOwnConnection = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection ();
      useOwnConnection = true;
    }
		
    con.BeginTransaction ();
    try {
      SQLiteQuery qrUpdate = new SQLiteQuery (con, "UPDATE worlds SET " +
        "name = ?, " +
        "world_type = ?, " +
        "created_at = ?, " +
        "updated_at = ? " + 
        "WHERE id = ?");
      // The four SET values come first and the id last, following the placeholder order in the
      // SQL; an id with no row updates nothing.
      qrUpdate.Bind (obj.Name());
      qrUpdate.Bind (obj.WorldType());
      qrUpdate.Bind (obj.CreatedAt());
      qrUpdate.Bind (obj.UpdatedAt());
      qrUpdate.Bind (obj.Id());
      qrUpdate.Step ();
      qrUpdate.Release ();

      con.Commit ();
    } catch (Exception e) {
      con.RollBack ();
      if (useOwnConnection) {
        con.Close (true);
      }
      throw e;
    }

    if (useOwnConnection) {
      con.Close (false);
    }
  }

  public static void DoUpsert (BaseWorlds obj, SQLiteConnection con = null)
  {
    bool useOwnConnection = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection ();
      useOwnConnection = true;
    }

    con.BeginTransaction ();
    try {
      // INSERT OR REPLACE swaps out a row that conflicts on a unique key, so this call works
      // whether or not the world is already stored.
      SQLiteQuery qrUpsert = new SQLiteQuery (con, "INSERT OR REPLACE INTO worlds (" +
        "id, " +
        "name, " +
        "world_type, " +
        "created_at, " +
        "updated_at" +
        ") VALUES (?, ?, ?, ?, ?)");
      qrUpsert.Bind (obj.Id());
      qrUpsert.Bind (obj.Name());
      qrUpsert.Bind (obj.WorldType());
      qrUpsert.Bind (obj.CreatedAt());
      qrUpsert.Bind (obj.UpdatedAt());
      qrUpsert.Step ();
      qrUpsert.Release ();

      con.Commit ();
    } catch (Exception e) {
      con.RollBack ();
      if (useOwnConnection) {
        con.Close (true);
      }
      throw e;
    }

    if (useOwnConnection) {
      con.Close (false);
    }
  }

  /// <summary>
  /// Replaces a batch of worlds inside a single transaction, deleting and reinserting each id with
  /// two reused statements; any exception rolls back the entire batch. Null or empty input returns
  /// before a connection is opened. A repeated id ends up with the values of its last object.
  /// </summary>
  public static void DoUpsert (BaseWorlds[] objs, SQLiteConnection con = null, Action progless = null)
  {
    if (null == objs || objs.Length <= 0) {
      return;
    }

    bool useOwnConnection = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection ();
      useOwnConnection = true;
    }

    con.BeginTransaction ();
    try {
      SQLiteQuery qrDelete = new SQLiteQuery (con, "DELETE FROM worlds WHERE id = ?");
      SQLiteQuery qrInsert = new SQLiteQuery (con, "INSERT INTO worlds (" +
        "id, " +
        "name, " +
        "world_type, " +
        "created_at, " +
        "updated_at" +
        ") VALUES (?, ?, ?, ?, ?)");

      for (int i = 0; i < objs.Length; i++) {
        BaseWorlds obj = objs [i];

        qrDelete.Bind (obj.Id());
        qrDelete.Step ();
        // Resetting and clearing bindings lets the same statement be bound again from its first
        // placeholder for the next object.
        qrDelete.Reset ();
        qrDelete.ClearBindings ();
        
        qrInsert.Bind (obj.Id());
        qrInsert.Bind (obj.Name());
        qrInsert.Bind (obj.WorldType());
        qrInsert.Bind (obj.CreatedAt());
        qrInsert.Bind (obj.UpdatedAt());
        qrInsert.Step ();
        qrInsert.Reset ();
        qrInsert.ClearBindings ();
        

        // progless is optional and runs once after each object is written, e.g. three calls for
        // three worlds.
        if (null != progless) {
          progless ();
        }
      }

      qrDelete.Release ();
      qrInsert.Release ();

      con.Commit ();
    } catch (Exception e) {
      con.RollBack ();
      if (useOwnConnection) {
        con.Close (true);
      }
      throw e;
    }

    if (useOwnConnection) {
      con.Close (false);
    }
  }

  /// <summary>
  /// Removes only the database row; BaseWorlds.Delete removes the cached entity itself.
  /// </summary>
  public static void DoDelete (BaseWorlds obj, SQLiteConnection con = null)
  {
    bool useOwnConnection = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection ();
      useOwnConnection = true;
    }

    con.BeginTransaction ();
    try {
      SQLiteQuery qrDelete = new SQLiteQuery (con, "DELETE FROM worlds WHERE id = ?");
      qrDelete.Bind (obj.Id());
      qrDelete.Step ();
      qrDelete.Release ();

      con.Commit ();
    } catch (Exception e) {
      con.RollBack ();
      if (useOwnConnection) {
        con.Close (true);
      }
      throw e;
    }

    if (useOwnConnection) {
      con.Close (false);
    }
  }
	
  /// <summary>
  /// Deletes every row; cached Worlds entities and cached id lists are not touched.
  /// </summary>
  public static void DoDeleteAll (SQLiteConnection con = null)
  {
    bool useOwnConnection = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection ();
      useOwnConnection = true;
    }

    con.BeginTransaction ();
    try {
      SQLiteQuery qrDeleteAll = new SQLiteQuery (con, "DELETE FROM worlds");
      qrDeleteAll.Step ();
      qrDeleteAll.Release ();

      con.Commit ();
    } catch (Exception e) {
      con.RollBack ();
      if (useOwnConnection) {
        con.Close (true);
      }
      throw e;
    }

    if (useOwnConnection) {
      con.Close (false);
    }
  }

}
