/*
 * Loads and stores AcquireItemEachEquipments entities in the acquire_item_each_equipments table
 * through SQLiteQuery, with EntityCache in front of the keyed reads. Cached read methods try
 * EntityCache, send misses to their WithoutCache counterparts that query the table directly, and
 * then cache what came back. A connection may be passed in; without one, a connection is taken
 * from DataBaseManager for the call and closed at its end. Writes run their statement between
 * BeginTransaction and Commit, and on an exception roll back, close a self-opened connection and
 * rethrow.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// This class is base class of AcquireItemEachEquipmentsPeer.
/// Do not override this class, override AcquireItemEachEquipmentsPeer.
/// </summary>
public class BaseAcquireItemEachEquipmentsPeer : EntityPeerBase<AcquireItemEachEquipments>
{
  
  
  /// <summary>
  /// ???????PRIMARY KEY?????????????.
  /// 
  /// </summary>
  /// <return>AcquireItemEachEquipments </return>
  public static AcquireItemEachEquipments RetrieveByPK(UInt64 pk, SQLiteConnection con = null)
  {
    // The cache is checked before any connection is opened; a hit is returned as is.
    AcquireItemEachEquipments ret = EntityCache.EntityForKey<AcquireItemEachEquipments>(pk);
    if (ret == null) {
      ret = RetrieveByPKWithoutCache(pk, con);
      if (ret != null) {
        // Only found rows are cached, keyed by the pk that was asked for.
        EntityCache.SetEntityForKey<AcquireItemEachEquipments>(ret, pk);
      }
    }
    return ret;
  }
  
  /// <summary>
  /// ???????PRIMARY KEY?????????????.
  /// キャッシュを使わずに{0}オブジェクトを返します。
  /// </summary>
  /// <return>AcquireItemEachEquipments</return>
  public static AcquireItemEachEquipments RetrieveByPKWithoutCache(UInt64 pk, SQLiteConnection con = null)
  {
    // The flag marks a connection obtained here; only that one is closed before returning.
    bool hasTransaction = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      hasTransaction = true;
    }
    AcquireItemEachEquipments ret = null;
    SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM acquire_item_each_equipments WHERE id = ? LIMIT 1 ;");
    qr.Bind(pk);
    ret = Fetch(qr);
    qr.Release();
    if (hasTransaction) {
      con.Close();
    }
    return ret;
  }
  
  
  /// <summary>
  /// ???????PRIMARY KEY?????List?????.
  /// 
  /// </summary>
  /// <return>List<AcquireItemEachEquipments></return>
  public static List<AcquireItemEachEquipments> RetrieveByPKs(UInt64[] pks, SQLiteConnection con = null)
  {
    if (pks == null || pks.Length <= 0) {
      return new List<AcquireItemEachEquipments>();
    }
    List<AcquireItemEachEquipments> ret = new List<AcquireItemEachEquipments>();
    List<UInt64> reqPks = new List<UInt64>();

    // Each pk is sorted into a cached hit, added to ret now, or a miss, collected into reqPks for
    // a single query. If pks holds a cached id twice, ret gets that entity twice.
    foreach (UInt64 i in pks)
    {
      AcquireItemEachEquipments item = EntityCache.EntityForKey<AcquireItemEachEquipments>(i);
      if (item != null) {
        ret.Add(item);
      } else {
        reqPks.Add(i);
      }   
    }
    // Loaded rows are appended after the cached ones, so ret is ordered cached-first rather than
    // by pks; with nothing to load, no connection is opened.
    List<AcquireItemEachEquipments> reqResult = RetrieveByPKsWithoutCache(reqPks.ToArray(), con);
    ret.AddRange(reqResult);
    foreach (AcquireItemEachEquipments item in reqResult)
    {
      EntityCache.SetEntityForKey<AcquireItemEachEquipments>(item, item.Id());
    }

    return ret;
  }
  /// <summary>
  /// ???????PRIMARY KEY?????List?????.
  /// キャッシュを使わずに{0}オブジェクトを返します。
  /// </summary>
  /// <return>List<AcquireItemEachEquipments></return>
  public static List<AcquireItemEachEquipments> RetrieveByPKsWithoutCache(UInt64[] pks, SQLiteConnection con = null)
  {
    if (pks == null || pks.Length <= 0) {
      return new List<AcquireItemEachEquipments>();
    }
    bool hasTransaction = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      hasTransaction = true;
    }

    // Putting the ids into one IN list means a single query per call however many ids are missing;
    // an id with no row adds nothing to the result.
    string[] k = Array.ConvertAll<UInt64, string>(pks, i => i.ToString());
    SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM acquire_item_each_equipments WHERE id IN ("+string.Join(",", k)+") ;");
    List<AcquireItemEachEquipments> ret = FetchAll(qr);
    qr.Release();
    qr = null;
    if (hasTransaction) {
      con.Close();
    }
    return ret;
  }

  public static List<AcquireItemEachEquipments> RetrieveAll(SQLiteConnection con = null)
  {
    // On a miss the ids are read with a query selecting only id, cached under
    // RETRIEVE_ALL_CACHE_KEY, and the entities are then loaded through RetrieveByPKs, which
    // consults the entity cache as well.
    UInt64[] pks = EntityCache.PrimaryKeyArrayForKey<AcquireItemEachEquipments>(RETRIEVE_ALL_CACHE_KEY);
    if (pks == null) {
      bool hasTransaction = false;
      if (con == null) {
        con = DataBaseManager.Instance.GetConnection();
        hasTransaction = true;
      }
      List<UInt64> tpks = new List<UInt64>();
      SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM acquire_item_each_equipments ;");
      while (qr.Step()) {
        tpks.Add((UInt64)qr.GetLongInteger("id"));
      }
      qr.Release();
      qr = null;
      pks = tpks.ToArray();
      EntityCache.SetPrimaryKeyArrayForKey<AcquireItemEachEquipments>(pks, RETRIEVE_ALL_CACHE_KEY);
      if (hasTransaction) {
        con.Close();
        // The self-opened connection is closed before the entity load, and nulling it makes
        // RetrieveByPKs get its own.
        con = null;
      }
    }
    List<AcquireItemEachEquipments> ret = RetrieveByPKs(pks, con);
    // Sorting by Id ascending gives the same order as RetrieveAllWithoutCache, whatever mix of
    // cached and loaded entities came back.
    ret.Sort(delegate(AcquireItemEachEquipments a, AcquireItemEachEquipments b) { return a.Id().CompareTo(b.Id()); });
    return ret;
  }
  /// <summary>
  /// テーブルからすべてを抽出してList<T>で返します。
  /// キャッシュを使わずに{0}オブジェクトを返します。
  /// </summary>
  /// <return> List<AcquireItemEachEquipments> </return>
  public static List<AcquireItemEachEquipments> RetrieveAllWithoutCache(SQLiteConnection con = null)
  {
    bool hasTransaction = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      hasTransaction = true;
    }
    // Every row is loaded in one query, bypassing the entity cache and the cached id list, and
    // nothing is stored in the cache.
    SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM acquire_item_each_equipments ORDER BY id ;");
    List<AcquireItemEachEquipments> ret = FetchAll(qr);
    qr.Release();
    qr = null;
    if (hasTransaction) {
      con.Close();
    }
    return ret;
  }
  
  public static void DoInsert(BaseAcquireItemEachEquipments obj, SQLiteConnection con = null)
  {
    bool hasTransaction = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      hasTransaction = true;
    }
    con.BeginTransaction();    
    try {
      SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO acquire_item_each_equipments (id, equipment_id, item_id, count, rate, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
      qr.Bind(obj.Id());
      qr.Bind(obj.EquipmentId());
      // ItemId is a nullable UInt64, so a missing item id is bound as null; the seven Bind calls
      // must follow the column order of the statement.
      qr.Bind(obj.ItemId());
      qr.Bind(obj.Count());
      qr.Bind(obj.Rate());
      qr.Bind(obj.CreatedAt());
      qr.Bind(obj.UpdatedAt());
      
      qr.Step();
      qr.Release();
      con.Commit();
    } catch (Exception e) {
      con.RollBack();
      if (hasTransaction) {
        con.Close(true);
      }
      throw e;
    }
    if (hasTransaction) {
      con.Close();
    }
  }
  
  public static void DoUpdate(BaseAcquireItemEachEquipments obj, SQLiteConnection con = null)
  {
    bool hasTransaction = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      hasTransaction = true;
    }
    con.BeginTransaction();    
    try {
      // The six SET placeholders come first and id is bound last for the WHERE clause, so the Bind
      // calls follow that order.
      SQLiteQuery qr = new SQLiteQuery(con, "UPDATE acquire_item_each_equipments SET equipment_id = ?, item_id = ?, count = ?, rate = ?, created_at = ?, updated_at = ? WHERE id = ?");
      qr.Bind(obj.EquipmentId());
      qr.Bind(obj.ItemId());
      qr.Bind(obj.Count());
      qr.Bind(obj.Rate());
      qr.Bind(obj.CreatedAt());
      qr.Bind(obj.UpdatedAt());
      qr.Bind(obj.Id());
      qr.Step();
      qr.Release();
      
      con.Commit();
    } catch (Exception e) {
      con.RollBack();
      if (hasTransaction) {
        con.Close(true);
      }
      throw e;
    }
    if (hasTransaction) {
      con.Close();
    }
  }
  
  public static void DoUpsert(BaseAcquireItemEachEquipments obj, SQLiteConnection con = null)
  {
    bool hasTransaction = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      hasTransaction = true;
    }
    con.BeginTransaction();    
    try {
      // A row with the same id is replaced by this one; otherwise a new row is inserted.
      SQLiteQuery qr = new SQLiteQuery(con, "INSERT OR REPLACE INTO acquire_item_each_equipments (id, equipment_id, item_id, count, rate, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
      qr.Bind(obj.Id());
      qr.Bind(obj.EquipmentId());
      qr.Bind(obj.ItemId());
      qr.Bind(obj.Count());
      qr.Bind(obj.Rate());
      qr.Bind(obj.CreatedAt());
      qr.Bind(obj.UpdatedAt());
      
      qr.Step();
      qr.Release();
      con.Commit();
    } catch (Exception e) {
      con.RollBack();
      if (hasTransaction) {
        con.Close(true);
      }
      throw e;
    }
    if (hasTransaction) {
      con.Close();
    }
  }
  
  public static void DoUpsert(BaseAcquireItemEachEquipments[] objs, SQLiteConnection con = null, Action progless = null)
  {
    if (objs == null || objs.Length <= 0) {
      return;
    }
    bool hasTransaction = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      hasTransaction = true;
    }
    con.BeginTransaction();    
    try {
      // The batch form uses an explicit delete followed by a plain insert per item instead of
      // INSERT OR REPLACE, with both statements prepared once for the whole array.
      SQLiteQuery qrDel = new SQLiteQuery(con, "DELETE FROM acquire_item_each_equipments WHERE id = ?");
      SQLiteQuery qrIns = new SQLiteQuery(con, "INSERT INTO acquire_item_each_equipments (id, equipment_id, item_id, count, rate, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");

      foreach (BaseAcquireItemEachEquipments item in objs) {
        // For objs with ids {4, 4}, the second pass deletes the row just inserted for the first
        // and inserts again, so the second item's values remain.
        qrDel.Bind(item.Id());
        qrDel.Step();
        qrDel.Reset();
        qrDel.ClearBindings();
        
        qrIns.Bind(item.Id());
        qrIns.Bind(item.EquipmentId());
        qrIns.Bind(item.ItemId());
        qrIns.Bind(item.Count());
        qrIns.Bind(item.Rate());
        qrIns.Bind(item.CreatedAt());
        qrIns.Bind(item.UpdatedAt());
        qrIns.Step();
        qrIns.Reset();
        qrIns.ClearBindings();
        // progless runs after each item is written, so a caller can count finished items; it may
        // be null.
        if (progless != null) progless();
      }

      // The statements are released and the transaction committed only after the last item; an
      // exception midway goes to the rollback below instead.
      qrDel.Release();
      qrIns.Release();
      con.Commit();
    } catch (Exception e) {
      con.RollBack();
      if (hasTransaction) {
        con.Close(true);
      }
      throw e;
    }
    if (hasTransaction) {
      con.Close();
    }
  }

  public static void DoDelete(BaseAcquireItemEachEquipments obj, SQLiteConnection con = null)
  {
    bool hasTransaction = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      hasTransaction = true;
    }
    con.BeginTransaction();    
    try {
      SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM acquire_item_each_equipments WHERE id = ?");
      // An id with no row deletes nothing and raises no error.
      qr.Bind(obj.Id());
      qr.Step();
      qr.Release();
      con.Commit();
    } catch (Exception e) {
      con.RollBack();
      if (hasTransaction) {
        con.Close(true);
      }
      throw e;
    }
    if (hasTransaction) {
      con.Close();
    }
  }

  public static void DoDeleteAll(SQLiteConnection con = null)
  {
    bool hasTransaction = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      hasTransaction = true;
    }
    con.BeginTransaction();    
    try {
      // The table is emptied, but neither the entity cache nor the cached id list is cleared.
      SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM acquire_item_each_equipments");
      qr.Step();
      qr.Release();
      con.Commit();
    } catch (Exception e) {
      con.RollBack();
      if (hasTransaction) {
        con.Close(true);
      }
      throw e;
    }
    if (hasTransaction) {
      con.Close();
    }
  }

}
