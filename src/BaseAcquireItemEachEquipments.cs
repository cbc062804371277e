/*
 * Holds one acquire_item_each_equipments row in memory, tracks whether it exists in the database,
 * has unsaved changes or was deleted, and passes the SQL work to
 * BaseAcquireItemEachEquipmentsPeer. Setters mark the object modified only when a value actually
 * changes; Save then inserts or updates according to those flags, Replace upserts regardless of
 * isInDB and isModified, and Delete removes the row and its EntityCache entry. Hydrate fills the
 * fields from a query row and marks the object as stored and unmodified.
 */
using System;

public class BaseAcquireItemEachEquipments : IEntityBase
{

  
#region private property
  /// <summary>
  /// isInDB chooses insert or update in DoSave, isModified decides whether an update runs,
  /// isDeleted blocks Save and a second Delete, and isAlreadyInSave stops a save or replace already
  /// under way from starting again.
  /// </summary>
  protected bool isInDB;
  protected bool isModified;
  protected bool isDeleted;
  protected bool isAlreadyInSave;
  protected UInt64 id;
  protected UInt64 equipment_id;
  protected UInt64? item_id;
  protected UInt64 count;
  protected UInt64 rate;
  /// <summary>
  /// Timestamps are milliseconds since 1970-01-01 UTC; a value of 86400000 reads back as 1970-01-02
  /// 00:00 UTC.
  /// </summary>
  protected long created_at;
  protected long updated_at;
#endregion

#region Constractor
  public BaseAcquireItemEachEquipments()
  {
  }
#endregion

#region Getter and Setter
  public UInt64 Id() {
    return id;
  }
  public UInt64 EquipmentId() {
    return equipment_id;
  }
  public UInt64? ItemId() {
    return item_id;
  }
  public UInt64 Count() {
    return count;
  }
  public UInt64 Rate() {
    return rate;
  }
  public long CreatedAt() {
    return created_at;
  }
  public DateTime CreatedAtDateTime() {
    DateTime dtBase = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    return dtBase.AddMilliseconds(created_at);
  }
  public long UpdatedAt() {
    return updated_at;
  }
  public DateTime UpdatedAtDateTime() {
    DateTime dtBase = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    return dtBase.AddMilliseconds(updated_at);
  }

  public void SetId(UInt64 v) {
    // The flag is only raised here, never cleared; setting the current value again leaves it
    // unchanged.
    if (this.id != v) { isModified = true; }
    this.id = v;
  }
  ///<summary>
  ///装備ID
  ///</summary>
  public void SetEquipmentId(UInt64 v) {
    if (this.equipment_id != v) { isModified = true; }
    this.equipment_id = v;
  }
  ///<summary>
  ///アイテムID
  ///</summary>
  public void SetItemId(UInt64? v) {
    if (this.item_id != v) { isModified = true; }
    this.item_id = v;
  }
  ///<summary>
  ///アイテム割合
  ///</summary>
  public void SetCount(UInt64 v) {
    if (this.count != v) { isModified = true; }
    this.count = v;
  }
  ///<summary>
  ///確率
  ///</summary>
  public void SetRate(UInt64 v) {
    if (this.rate != v) { isModified = true; }
    this.rate = v;
  }
  public void SetCreatedAt(long v) {
    if (this.created_at != v) { isModified = true; }
    this.created_at = v;
  }  
  public void SetCreatedAt(DateTime v) {
    // A Local DateTime is converted to UTC first; an Unspecified one is taken as UTC.
    TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    // The cast to long drops any fraction of a millisecond.
    SetCreatedAt((long)ts.TotalMilliseconds);
  }
  public void SetUpdatedAt(long v) {
    if (this.updated_at != v) { isModified = true; }
    this.updated_at = v;
  }  
  public void SetUpdatedAt(DateTime v) {
    TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    SetUpdatedAt((long)ts.TotalMilliseconds);
  }
#endregion
#region Delete, Save, Insert, Update
  public void Delete(SQLiteConnection con = null)
  {
    if (isDeleted) {
      throw new Exception("This object has already been deleted.");
    }
        
    bool hasTransaction = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      hasTransaction = true;
    }
    con.BeginTransaction();
    try {
      BaseAcquireItemEachEquipmentsPeer.DoDelete(this, con);
      isDeleted = true;
      // The cache entry, keyed by id, is removed before Commit.
      EntityCache.RemoveEntityForKey<AcquireItemEachEquipments>(id);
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
  /// <summary>
  /// insert or replace your object.
  /// </summary>
  public void Replace(SQLiteConnection con = null)
  {
    bool hasTransaction = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      hasTransaction = true;
    }
    // While isAlreadyInSave is set, Replace writes nothing and only closes a connection it opened.
    if (!isAlreadyInSave) {
      isAlreadyInSave = true;
      con.BeginTransaction();
      try {
        BaseAcquireItemEachEquipmentsPeer.DoUpsert(this, con);
        con.Commit();
      } catch (Exception e) {
        con.RollBack();
        if (hasTransaction) {
          con.Close(true);
        }
        // On failure isAlreadyInSave is cleared, so later Replace and Save calls on this object
        // write again.
        isAlreadyInSave = false;
        throw e;
      }
      // After a successful upsert the row exists, so the flags are reset, isDeleted included,
      // which lets a deleted object be written back through Replace.
      isInDB = true;
      isDeleted = false;
      isModified = false;
      isAlreadyInSave = false;
    }
    if (hasTransaction) {
      con.Close();
    }
  }  
  
  /// <summary>
  /// save your object.
  /// </summary>
  public void Save(SQLiteConnection con = null)
  {
    if (isDeleted) {
      throw new Exception("You cannot save an object that has been deleted.");
    }
    bool hasTransaction = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      hasTransaction = true;
    }
    // The flags are kept because DoSave may set isInDB and clear isModified; on failure they are
    // restored so a retry performs the same insert or update.
    bool wasInDB = isInDB;
    bool wasModified = isModified;
    con.BeginTransaction();
    try {
      DoSave(con);
      con.Commit();
    } catch (Exception e) {
      con.RollBack();
      isInDB = wasInDB;
      isModified = wasModified;
      if (hasTransaction) {
        con.Close(true);
      }
      throw e;
    }
    if (hasTransaction) {
      con.Close();
    }
  }
  protected void DoSave(SQLiteConnection con)
  {
    if (!isAlreadyInSave) {
      isAlreadyInSave = true;
      try {
            
      // Not in the database means insert, then isInDB becomes true; stored and modified means
      // update; stored and unmodified writes nothing.
      if (isInDB) {
        // UPDATE
        if (isModified) {
          BaseAcquireItemEachEquipmentsPeer.DoUpdate(this, con);
        }
      } else {
        // INSERT
        BaseAcquireItemEachEquipmentsPeer.DoInsert(this, con);
        isInDB = true;
      }
      } catch (Exception) {
        isAlreadyInSave = false;
        throw;
      }
      isModified = false;
      isAlreadyInSave = false;
    }   
  }
#endregion

#region SqliteHelper implementation
  public void Hydrate(SQLiteQuery qr)
  {
    id = (UInt64)qr.GetLongInteger("id");
    equipment_id = (UInt64)qr.GetLongInteger("equipment_id");
    var item_id_tmp = qr.GetNullableLongInteger("item_id");
    // A NULL item_id column stays null instead of becoming 0.
    this.item_id = item_id_tmp == null ? null : (ulong?)item_id_tmp.Value;
    count = (UInt64)qr.GetLongInteger("count");
    rate = (UInt64)qr.GetLongInteger("rate");
    created_at = qr.GetLongInteger("created_at");
    updated_at = qr.GetLongInteger("updated_at");
    isInDB = true;
    isModified = false;
  }

  public override string ToString()
  {
    // A null item_id prints as an empty field.
    string ret = string.Format("id: {0}, equipment_id: {1}, item_id: {2}, count: {3}, rate: {4}, created_at: {5}, updated_at: {6}", id, equipment_id, item_id, count, rate, created_at, updated_at);
    return ret;
  }
#endregion
}
