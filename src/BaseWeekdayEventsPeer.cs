/*
 * Reads and writes rows of the weekday_events table as WeekdayEvents objects, with a cache layer
 * in front of the reads. The cached lookups ask EntityCache first, fall back to the matching
 * WithoutCache method for whatever is missing and store what comes back; RetrieveAll also caches
 * the list of all ids. Every method takes an optional connection. When none is given it opens one
 * from DataBaseManager and closes it before returning, and it leaves a caller's connection open.
 * Each write runs its statement in a transaction that is rolled back on an exception before
 * rethrowing, and none of the write methods touch EntityCache.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BaseWeekdayEventsPeer : EntityPeerBase<WeekdayEvents>
{
  public BaseWeekdayEventsPeer ()
  {
  }

  // ----- PeerBase Methods -----
  public static WeekdayEvents RetrieveByPK (UInt64 pk, SQLiteConnection con = null)
  {
    // A cache hit returns at once without using the connection; on a miss the row is loaded and
    // stored under pk.
    WeekdayEvents obj = EntityCache.EntityForKey<WeekdayEvents> (pk);
    if (obj == null) {
      obj = RetrieveByPKWithoutCache (pk, con);
      // A null result is not cached, so asking again for an id with no row goes back to the
      // database each time.
      if (obj != null) {
        EntityCache.SetEntityForKey (obj, pk);
      }
    }
    return obj;
  }

  /// <summary>
  /// Loads one row by id straight from the database through Fetch, neither reading nor filling
  /// EntityCache.
  /// </summary>
  public static WeekdayEvents RetrieveByPKWithoutCache (UInt64 pk, SQLiteConnection con = null)
  {
    // A connection is opened here only when the caller passed none, and only such a connection is
    // closed at the end; a caller's connection stays open for its further work.
    bool useOwnConnection = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection ();
      useOwnConnection = true;
    }

    WeekdayEvents objs = null;
    SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM weekday_events WHERE id = ? LIMIT 1 ;");
    // The single placeholder takes the id as a bound value, so it is not written into the SQL
    // text.
    qr.Bind (pk);

    objs = Fetch (qr);
    qr.Release ();

    if (useOwnConnection) {
      con.Close (false);
    }

    return objs;
  }

  /// <summary>
  /// Cached entities come first, in the order of pks, followed by the ones loaded in one IN query
  /// in whatever order the database returns them, so callers that need id order must sort, as
  /// RetrieveAll does. Ids with no row are left out. Example: pks {5, 2, 9} with only 2 cached
  /// gives [2] followed by the rows for 5 and 9.
  /// </summary>
  public static List<WeekdayEvents> RetrieveByPKs (UInt64[] pks, SQLiteConnection con = null)
  {
    // Null or empty input gives an empty list without touching the cache or any connection.
    if (null == pks || pks.Length <= 0) {
      return new List<WeekdayEvents> ();
    }

    List<WeekdayEvents> cacheObjs = new List<WeekdayEvents> ();
    List<UInt64> noCacheObjPks = new List<UInt64> ();
    // A cached id listed twice is added twice, while an uncached id listed twice comes back only
    // once from the IN query.
    for (int i = 0; i < pks.Length; i++) {
      UInt64 pk = pks [i];
      WeekdayEvents entity = EntityCache.EntityForKey<WeekdayEvents> (pk);
      if (null != entity) {
        cacheObjs.Add (entity);
        continue;
      }
      noCacheObjPks.Add (pk);
    }

    List<WeekdayEvents> objs = RetrieveByPKsWithoutCache (noCacheObjPks.ToArray (), con);
    cacheObjs.AddRange (objs);

    // Only the newly loaded entities are stored, each keyed by its own Id.
    for (int i = 0; i < objs.Count; i++) {
      WeekdayEvents obj = objs[i];
      EntityCache.SetEntityForKey (obj, obj.Id());
    }

    return cacheObjs;
  }

  public static List<WeekdayEvents> RetrieveByPKsWithoutCache (UInt64[] pks, SQLiteConnection con = null)
  {
    if (null == pks || pks.Length <= 0) {
      return new List<WeekdayEvents> ();
    }

    bool useOwnConnection = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection ();
      useOwnConnection = true;
    }

    // The ids are written into the IN list as decimal text with nothing bound, so {3, 7} becomes
    // WHERE id IN (3,7).
    string[] pkStrings = Array.ConvertAll<UInt64, string> (pks, (i) => {
      return i.ToString ();
    });
    SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM weekday_events WHERE id IN (" + String.Join (",", pkStrings) + ") ;");
    List<WeekdayEvents> objs = FetchAll (qr);
    qr.Release ();
    qr = null;
    
    if (useOwnConnection) {
      con.Close (false);
    }

    return objs;
  }
	
  /// <summary>
  /// The id list is cached under RETRIEVE_ALL_CACHE_KEY on first use and reused afterwards; nothing
  /// in this class refreshes it when rows are inserted or deleted.
  /// </summary>
  public static List<WeekdayEvents> RetrieveAll (SQLiteConnection con = null)
  {
    UInt64[] pks = EntityCache.PrimaryKeyArrayForKey<WeekdayEvents> (RETRIEVE_ALL_CACHE_KEY);
    if (null == pks) {
      bool useOwnConnection = false;
      if (con == null) {
        con = DataBaseManager.Instance.GetConnection ();
        useOwnConnection = true;
      }

      List<UInt64> tempPks = new List<UInt64> ();
      SQLiteQuery qr = new SQLiteQuery (con, "SELECT id FROM weekday_events ;");
      while (qr.Step()) {
        tempPks.Add((UInt64)qr.GetLongInteger ("id"));
      }
      qr.Release ();
      qr = null;

      pks = tempPks.ToArray();
      EntityCache.SetPrimaryKeyArrayForKey<WeekdayEvents> (pks, RETRIEVE_ALL_CACHE_KEY);

      if (useOwnConnection) {
        con.Close (false);
        // Set to null so RetrieveByPKs below opens its own connection instead of being handed the
        // one just closed.
        con = null;
      }
    }

    List<WeekdayEvents> objs = BaseWeekdayEventsPeer.RetrieveByPKs (pks, con);
    // RetrieveByPKs does not keep id order, so the list is sorted by Id here, matching the order
    // RetrieveAllWithoutCache gets from ORDER BY id.
    objs.Sort (delegate(WeekdayEvents a, WeekdayEvents b) {
      return a.Id().CompareTo(b.Id());
    });
    return objs;
  }

  /// <summary>
  /// Loads every row in one query and neither reads nor fills EntityCache.
  /// </summary>
  public static List<WeekdayEvents> RetrieveAllWithoutCache (SQLiteConnection con = null)
  {
    bool useOwnConnection = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection ();
      useOwnConnection = true;
    }

    SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM weekday_events ORDER BY id ;");

    List<WeekdayEvents> objs = FetchAll (qr);
    qr.Release ();
    qr = null;

    if (useOwnConnection) {
      con.Close (false);
    }

    return objs;
  }

  /// <summary>
  /// Each Bind fills the next placeholder in turn, so the bind order must follow the column list
  /// exactly.
  /// </summary>
  public static void DoInsert (BaseWeekdayEvents obj, SQLiteConnection con = null)
  {
    bool useOwnConnection = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection ();
      useOwnConnection = true;
    }

    // On any exception the transaction is rolled back, an own connection is closed with true and
    // the exception is rethrown; the other writes below follow the same steps.
    con.BeginTransaction ();
    try {
      SQLiteQuery qrInsert = new SQLiteQuery (con, "INSERT INTO weekday_events (" +
        "id, " +
        "event_chapter_id, " +
        "weekday, " +
        "created_at, " +
        "updated_at" +
        ") VALUES (?, ?, ?, ?, ?)");
      qrInsert.Bind (obj.Id());
      qrInsert.Bind (obj.EventChapterId());
      qrInsert.Bind (obj.Weekday());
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

  /// <summary>
  /// The id is bound last because its placeholder sits in the WHERE clause after the four SET
  /// values; if no row has that id, nothing changes.
  /// </summary>
  public static void DoUpdate (BaseWeekdayEvents obj, SQLiteConnection con = null)
  {
    bool useOwnConnection = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection ();
      useOwnConnection = true;
    }
		
    con.BeginTransaction ();
    try {
      SQLiteQuery qrUpdate = new SQLiteQuery (con, "UPDATE weekday_events SET " +
        "event_chapter_id = ?, " +
        "weekday = ?, " +
        "created_at = ?, " +
        "updated_at = ? " + 
        "WHERE id = ?");
      qrUpdate.Bind (obj.EventChapterId());
      qrUpdate.Bind (obj.Weekday());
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

  /// <summary>
  /// INSERT OR REPLACE makes SQLite replace a row that conflicts on a unique key instead of failing
  /// the insert.
  /// </summary>
  public static void DoUpsert (BaseWeekdayEvents obj, SQLiteConnection con = null)
  {
    bool useOwnConnection = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection ();
      useOwnConnection = true;
    }

    con.BeginTransaction ();
    try {
      SQLiteQuery qrUpsert = new SQLiteQuery (con, "INSERT OR REPLACE INTO weekday_events (" +
        "id, " +
        "event_chapter_id, " +
        "weekday, " +
        "created_at, " +
        "updated_at" +
        ") VALUES (?, ?, ?, ?, ?)");
      qrUpsert.Bind (obj.Id());
      qrUpsert.Bind (obj.EventChapterId());
      qrUpsert.Bind (obj.Weekday());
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
  /// Writes a whole batch in one transaction by deleting each id and inserting it again with two
  /// reused statements, so an exception rolls back every object. Null or empty input returns before
  /// any connection is opened. When an id appears twice, the later object wins, because its delete
  /// removes the earlier insert.
  /// </summary>
  public static void DoUpsert (BaseWeekdayEvents[] objs, SQLiteConnection con = null, Action progless = null)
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
      SQLiteQuery qrDelete = new SQLiteQuery (con, "DELETE FROM weekday_events WHERE id = ?");
      SQLiteQuery qrInsert = new SQLiteQuery (con, "INSERT INTO weekday_events (" +
        "id, " +
        "event_chapter_id, " +
        "weekday, " +
        "created_at, " +
        "updated_at" +
        ") VALUES (?, ?, ?, ?, ?)");

      for (int i = 0; i < objs.Length; i++) {
        BaseWeekdayEvents obj = objs [i];

        qrDelete.Bind (obj.Id());
        qrDelete.Step ();
        // Reset and ClearBindings ready the statement for the next object, so its binds start
        // again at the first placeholder.
        qrDelete.Reset ();
        qrDelete.ClearBindings ();
        
        qrInsert.Bind (obj.Id());
        qrInsert.Bind (obj.EventChapterId());
        qrInsert.Bind (obj.Weekday());
        qrInsert.Bind (obj.CreatedAt());
        qrInsert.Bind (obj.UpdatedAt());
        qrInsert.Step ();
        qrInsert.Reset ();
        qrInsert.ClearBindings ();
        

        // When given, progless is called once per object after that object is written, e.g. five
        // times for five objects.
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
  /// Removes the row with obj's id; any cached entity for that id is left in EntityCache.
  /// </summary>
  public static void DoDelete (BaseWeekdayEvents obj, SQLiteConnection con = null)
  {
    bool useOwnConnection = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection ();
      useOwnConnection = true;
    }

    con.BeginTransaction ();
    try {
      SQLiteQuery qrDelete = new SQLiteQuery (con, "DELETE FROM weekday_events WHERE id = ?");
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
  /// Empties the table in one statement; cached entities and cached id lists stay as they are.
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
      SQLiteQuery qrDeleteAll = new SQLiteQuery (con, "DELETE FROM weekday_events");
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
