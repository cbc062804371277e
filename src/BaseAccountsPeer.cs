/*
 * Reads and writes rows of the accounts table for Accounts entities through SQLiteQuery, keeping
 * single entities and the table's id list in EntityCache. Each read method with a cached form
 * checks the cache first and hands misses to its WithoutCache partner, which queries the table
 * without calling EntityCache itself; the cached form then stores what came back. Every method
 * takes an optional connection: when none is passed it gets one from DataBaseManager and closes it
 * before returning, otherwise the caller's connection is left open. Each write runs between
 * BeginTransaction and Commit, and on an exception rolls back and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// This class is base class of AccountsPeer.
/// Do not override this class, override AccountsPeer.
/// </summary>
public class BaseAccountsPeer : EntityPeerBase<Accounts>
{
  
  
  /// <summary>
  /// ???????PRIMARY KEY?????????????.
  /// 
  /// </summary>
  /// <return>Accounts </return>
  public static Accounts RetrieveByPK(UInt64 pk, SQLiteConnection con = null)
  {
    // A cache hit returns at once with no database access; only a non-null result is stored, so an
    // id with no row is queried again on every call.
    Accounts ret = EntityCache.EntityForKey<Accounts>(pk);
    if (ret == null) {
      ret = RetrieveByPKWithoutCache(pk, con);
      if (ret != null) {
        EntityCache.SetEntityForKey<Accounts>(ret, pk);
      }
    }
    return ret;
  }
  
  /// <summary>
  /// ???????PRIMARY KEY?????????????.
  /// キャッシュを使わずに{0}オブジェクトを返します。
  /// </summary>
  /// <return>Accounts</return>
  public static Accounts RetrieveByPKWithoutCache(UInt64 pk, SQLiteConnection con = null)
  {
    // hasTransaction is true only when this method opened the connection itself, and only then is
    // the connection closed at the end.
    bool hasTransaction = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      hasTransaction = true;
    }
    Accounts ret = null;
    SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM accounts WHERE id = ? LIMIT 1 ;");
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
  /// <return>List<Accounts></return>
  public static List<Accounts> RetrieveByPKs(UInt64[] pks, SQLiteConnection con = null)
  {
    if (pks == null || pks.Length <= 0) {
      return new List<Accounts>();
    }
    // Cached entities are added first, in input order, and loaded ones follow, so the result is
    // not in pks order and ids with no row are simply absent. For pks {5, 2, 9} with only 2
    // cached, the result is [2] followed by whatever rows exist for 5 and 9.
    List<Accounts> ret = new List<Accounts>();
    List<UInt64> reqPks = new List<UInt64>();

    foreach (UInt64 i in pks)
    {
      Accounts item = EntityCache.EntityForKey<Accounts>(i);
      if (item != null) {
        ret.Add(item);
      } else {
        reqPks.Add(i);
      }   
    }
    // When every key was cached, reqPks is empty and RetrieveByPKsWithoutCache returns an empty
    // list without opening a connection.
    List<Accounts> reqResult = RetrieveByPKsWithoutCache(reqPks.ToArray(), con);
    ret.AddRange(reqResult);
    foreach (Accounts item in reqResult)
    {
      EntityCache.SetEntityForKey<Accounts>(item, item.Id());
    }

    return ret;
  }
  /// <summary>
  /// ???????PRIMARY KEY?????List?????.
  /// キャッシュを使わずに{0}オブジェクトを返します。
  /// </summary>
  /// <return>List<Accounts></return>
  public static List<Accounts> RetrieveByPKsWithoutCache(UInt64[] pks, SQLiteConnection con = null)
  {
    if (pks == null || pks.Length <= 0) {
      return new List<Accounts>();
    }
    bool hasTransaction = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      hasTransaction = true;
    }

    // The ids are written into the SQL text rather than bound; UInt64 values format as plain
    // digits, so pks {3, 7} give "SELECT * FROM accounts WHERE id IN (3,7) ;". A repeated id still
    // matches its row once, and without ORDER BY the row order is left to SQLite.
    string[] k = Array.ConvertAll<UInt64, string>(pks, i => i.ToString());
    SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM accounts WHERE id IN ("+string.Join(",", k)+") ;");
    List<Accounts> ret = FetchAll(qr);
    qr.Release();
    qr = null;
    if (hasTransaction) {
      con.Close();
    }
    return ret;
  }

  public static List<Accounts> RetrieveAll(SQLiteConnection con = null)
  {
    // Once the id list is cached under RETRIEVE_ALL_CACHE_KEY it is reused; none of the write
    // methods here update it, so rows inserted later are not listed while that entry stays.
    UInt64[] pks = EntityCache.PrimaryKeyArrayForKey<Accounts>(RETRIEVE_ALL_CACHE_KEY);
    if (pks == null) {
      bool hasTransaction = false;
      if (con == null) {
        con = DataBaseManager.Instance.GetConnection();
        hasTransaction = true;
      }
      List<UInt64> tpks = new List<UInt64>();
      SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM accounts ;");
      while (qr.Step()) {
        tpks.Add((UInt64)qr.GetLongInteger("id"));
      }
      qr.Release();
      qr = null;
      pks = tpks.ToArray();
      EntityCache.SetPrimaryKeyArrayForKey<Accounts>(pks, RETRIEVE_ALL_CACHE_KEY);
      if (hasTransaction) {
        con.Close();
        // Nulling con after closing it makes RetrieveByPKs open a fresh connection for the rows it
        // still has to load instead of using the closed one.
        con = null;
      }
    }
    List<Accounts> ret = RetrieveByPKs(pks, con);
    // RetrieveByPKs puts cached entities before loaded ones, so the list is sorted by Id ascending
    // here, the same order RetrieveAllWithoutCache gets from ORDER BY id.
    ret.Sort(delegate(Accounts a, Accounts b) { return a.Id().CompareTo(b.Id()); });
    return ret;
  }
  /// <summary>
  /// テーブルからすべてを抽出してList<T>で返します。
  /// キャッシュを使わずに{0}オブジェクトを返します。
  /// </summary>
  /// <return> List<Accounts> </return>
  public static List<Accounts> RetrieveAllWithoutCache(SQLiteConnection con = null)
  {
    bool hasTransaction = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      hasTransaction = true;
    }
    SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM accounts ORDER BY id ;");
    List<Accounts> ret = FetchAll(qr);
    qr.Release();
    qr = null;
    if (hasTransaction) {
      con.Close();
    }
    return ret;
  }
  
  public static void DoInsert(BaseAccounts obj, SQLiteConnection con = null)
  {
    bool hasTransaction = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      hasTransaction = true;
    }
    con.BeginTransaction();    
    try {
      SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO accounts (id, uuid, token, secret, expires_at, authority, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)");
      qr.Bind(obj.Id());
      qr.Bind(obj.Uuid());
      qr.Bind(obj.Token());
      qr.Bind(obj.Secret());
      qr.Bind(obj.ExpiresAt());
      // Authority is stored as its integer value; the Bind calls must follow the column order of
      // the statement, one per placeholder.
      qr.Bind((int)obj.Authority());
      qr.Bind(obj.CreatedAt());
      qr.Bind(obj.UpdatedAt());
      
      qr.Step();
      qr.Release();
      con.Commit();
    } catch (Exception e) {
      con.RollBack();
      if (hasTransaction) {
        // Only a connection opened here is closed on failure, after the rollback; the exception
        // then goes back to the caller.
        con.Close(true);
      }
      throw e;
    }
    if (hasTransaction) {
      con.Close();
    }
  }
  
  public static void DoUpdate(BaseAccounts obj, SQLiteConnection con = null)
  {
    bool hasTransaction = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      hasTransaction = true;
    }
    con.BeginTransaction();    
    try {
      // The id is bound last because its placeholder sits in the WHERE clause at the end; if no
      // row has this id, nothing changes.
      SQLiteQuery qr = new SQLiteQuery(con, "UPDATE accounts SET uuid = ?, token = ?, secret = ?, expires_at = ?, authority = ?, created_at = ?, updated_at = ? WHERE id = ?");
      qr.Bind(obj.Uuid());
      qr.Bind(obj.Token());
      qr.Bind(obj.Secret());
      qr.Bind(obj.ExpiresAt());
      qr.Bind((int)obj.Authority());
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
  
  public static void DoUpsert(BaseAccounts obj, SQLiteConnection con = null)
  {
    bool hasTransaction = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      hasTransaction = true;
    }
    con.BeginTransaction();    
    try {
      // INSERT OR REPLACE writes the row whether or not the id exists: a row already holding this
      // id is replaced by these values.
      SQLiteQuery qr = new SQLiteQuery(con, "INSERT OR REPLACE INTO accounts (id, uuid, token, secret, expires_at, authority, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)");
      qr.Bind(obj.Id());
      qr.Bind(obj.Uuid());
      qr.Bind(obj.Token());
      qr.Bind(obj.Secret());
      qr.Bind(obj.ExpiresAt());
      qr.Bind((int)obj.Authority());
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
  
  public static void DoUpsert(BaseAccounts[] objs, SQLiteConnection con = null, Action progless = null)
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
      // Both statements are prepared once and reused for every item; Reset and ClearBindings after
      // each Step let the next item bind fresh values.
      SQLiteQuery qrDel = new SQLiteQuery(con, "DELETE FROM accounts WHERE id = ?");
      SQLiteQuery qrIns = new SQLiteQuery(con, "INSERT INTO accounts (id, uuid, token, secret, expires_at, authority, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)");

      // Each item is deleted by id and then inserted, so an existing row is overwritten and a new
      // one added; if an id repeats in objs, the last item with it remains. All items share the
      // one transaction begun above, so an exception reaches the rollback before Commit.
      foreach (BaseAccounts item in objs) {
        qrDel.Bind(item.Id());
        qrDel.Step();
        qrDel.Reset();
        qrDel.ClearBindings();
        
        qrIns.Bind(item.Id());
        qrIns.Bind(item.Uuid());
        qrIns.Bind(item.Token());
        qrIns.Bind(item.Secret());
        qrIns.Bind(item.ExpiresAt());
        qrIns.Bind((int)item.Authority());
        qrIns.Bind(item.CreatedAt());
        qrIns.Bind(item.UpdatedAt());
        qrIns.Step();
        qrIns.Reset();
        qrIns.ClearBindings();
        // progless is optional and is called once per finished item, for example 3 times for 3
        // items.
        if (progless != null) progless();
      }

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

  public static void DoDelete(BaseAccounts obj, SQLiteConnection con = null)
  {
    bool hasTransaction = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      hasTransaction = true;
    }
    con.BeginTransaction();    
    try {
      SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM accounts WHERE id = ?");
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
      // With no WHERE clause every row is removed; neither the entity cache nor the cached id list
      // is touched.
      SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM accounts");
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
