/*
 * Holds one worlds row in memory along with flags recording whether it is stored, changed, deleted
 * or in the middle of a save. Setters raise the modified flag only when a value really changes,
 * and Hydrate fills the fields from a query row and marks them stored and unmodified. Save inserts
 * a new object or updates a changed one, Replace upserts whatever the flags say, and Delete
 * removes both the row and the cached Worlds entity. Each of them passes one transaction's
 * connection down to BaseWorldsPeer.
 */
using UnityEngine;
using System;

public class BaseWorlds : IEntityBase
{
  public BaseWorlds ()
  {
    // Default Constructor
  }


  // ---------- BaseWorlds Persistance Methodss -------

  protected bool isInDB;
  /// <summary>
  /// Raised by setters on a real change and cleared after a successful save; DoSave issues no
  /// UPDATE while it is false.
  /// </summary>
  protected bool isModified;
  protected bool isDeleted;
  /// <summary>
  /// Stops Save and Replace from writing again while a write is already under way for this object.
  /// </summary>
  protected bool isAlreadyInSave;
  protected ulong id;
  protected string name;
  protected ulong world_type;
  protected long created_at;
  protected long updated_at;

  // ----- BaseWorlds Public Property Methods -----
  public  UInt64 Id() {
    return id;
  }

  public  string Name() {
    // A null name reads as an empty string, which is also what the peer writes for it.
    return name != null ? name : string.Empty;
  }

  public  UInt64 WorldType() {
    return world_type;
  }

  public  Int64 CreatedAt() {
    return created_at;
  }

  public  DateTime CreatedAtDateTime() {
    // Timestamps are milliseconds since the Unix epoch in UTC; 86400000 gives 1970-01-02 00:00
    // UTC.
    return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(created_at);
  }

  public  Int64 UpdatedAt() {
    return updated_at;
  }

  public  DateTime UpdatedAtDateTime() {
    return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(updated_at);
  }

  public void SetId(UInt64 v) {
    if (this.id != v) {
      isModified = true;
    }
    this.id = v;
  }

  public void SetName(string v) {
    if (this.name != v) {
      isModified = true;
    }
    this.name = v;
  }

  public void SetWorldType(UInt64 v) {
    if (this.world_type != v) {
      isModified = true;
    }
    this.world_type = v;
  }

  public void SetCreatedAt(Int64 v) {
    if (this.created_at != v) {
      isModified = true;
    }
    this.created_at = v;
  }

  public void SetCreatedAt(DateTime v) {
    // Local times are converted to UTC, while Utc and Unspecified ones are taken as UTC; the cast
    // drops fractions, so 1.25 ms past the epoch stores 1.
    TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    SetCreatedAt((Int64)span.TotalMilliseconds);
  }

  public void SetUpdatedAt(Int64 v) {
    if (this.updated_at != v) {
      isModified = true;
    }
    this.updated_at = v;
  }

  public void SetUpdatedAt(DateTime v) {
    TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    SetUpdatedAt((Int64)span.TotalMilliseconds);
  }


  // ----- BaseWorlds Persistance Methods -----
  public void Delete (SQLiteConnection con = null)
  {
    if (isDeleted) {
      throw new Exception ("This object has already been deleted.");
    }

    bool useOwnConnection = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection ();
      useOwnConnection = true;
    }

    con.BeginTransaction ();
    try {
      BaseWorldsPeer.DoDelete (this, con);
      isDeleted = true;
      EntityCache.RemoveEntityForKey<Worlds>(id);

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

  public void Replace (SQLiteConnection con = null)
  {
    bool useOwnConnection = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection ();
      useOwnConnection = true;
    }

    // If a write is already under way, nothing is written and only an own connection is closed.
    if (!isAlreadyInSave) {
      isAlreadyInSave = true;
			
      con.BeginTransaction ();
      try {
        BaseWorldsPeer.DoUpsert (this, con);
        con.Commit ();
      } catch (Exception e) {
        isAlreadyInSave = false;
        con.RollBack ();			
        if (useOwnConnection) {
          con.Close (true);
        }
        throw e;
      }
			
      // After a successful upsert the object counts as stored, unmodified and not deleted, even if
      // it was deleted before.
      isInDB = true;
      isDeleted = false;
      isModified = false;
      isAlreadyInSave = false;
    }

    if (useOwnConnection) {
      con.Close (false);
    }
  }

  public void Save (SQLiteConnection con = null)
  {
    if (isDeleted) {
     throw new Exception ("You cannot save an object that has been deleted.");
   }
			
   bool useOwnConnection = false;
   if (con == null) {
     con = DataBaseManager.Instance.GetConnection ();
     useOwnConnection = true;
   }
			
   // DoSave may set isInDB before Commit fails, so both flags are put back to keep a failed insert
   // from looking stored.
   bool wasInDB = isInDB;
   bool wasModified = isModified;
   con.BeginTransaction ();
   try {
     DoSave (con);
     con.Commit ();
   } catch (Exception e) {
     con.RollBack ();			
     isInDB = wasInDB;
     isModified = wasModified;
     if (useOwnConnection) {
       con.Close (true);
     }
     throw e;
   }
			
   if (useOwnConnection) {
     con.Close (false);
   }
 }

 protected void DoSave (SQLiteConnection con)
 {
  if (!isAlreadyInSave) {
    isAlreadyInSave = true;

    try {
      // An object that is already stored and unmodified sends no SQL.
      if (isInDB) {
        if (isModified) {
          BaseWorldsPeer.DoUpdate (this, con);
        }
      } else {
        BaseWorldsPeer.DoInsert (this, con);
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

/// <summary>
/// Leaves the object stored and unmodified, so a following Save writes nothing until a setter
/// changes a value.
/// </summary>
public void Hydrate (SQLiteQuery qr) {
 id = (UInt64)qr.GetLongInteger ("id");
 name = qr.GetString ("name");
 world_type = (UInt64)qr.GetLongInteger ("world_type");
 created_at = qr.GetLongInteger ("created_at");
 updated_at = qr.GetLongInteger ("updated_at");
 isInDB = true;
 isModified = false;
}

public override string ToString() {
 return String.Format("id: {0}, name: {1}, world_type: {2}, created_at: {3}, updated_at: {4}", new object[] { id, name, world_type, created_at, updated_at }) ;
}
}
