/*
 * Holds one master-data version row, made of an id, a version number, a memo and two millisecond
 * timestamps, and tracks whether it is stored, changed, deleted or being written. Setters mark the
 * object modified only on a real change. Save inserts or updates through
 * BaseMasterDataVersionsPeer in a transaction, Replace upserts, Delete removes the row, and
 * Hydrate loads a query row and marks it stored.
 */
using System;
using System.Text;

public class BaseMasterDataVersions : IEntityBase
{
      protected bool isInDB;
      protected bool isModified;
      protected bool isDeleted;
      protected bool isAlreadyInSave;
      protected   ulong id;
      protected   ulong version;
      /// <summary>
      /// May be null; Memo() reports a null memo as an empty string.
      /// </summary>
      protected   string memo;
      protected   long created_at;
      protected   long updated_at;
      
          public ulong Id() {
              return this.id;
          }
      
          public ulong Version() {
              return this.version;
          }
      
          public string Memo() {
              // Callers never receive null here: a null memo reads as string.Empty.
              return (this.memo != null ? this.memo : string.Empty);
          }
      
          public long CreatedAt() {
              return this.created_at;
          }
      
          public DateTime CreatedAtDateTime() {
                return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(this.created_at);
          }
      
          public long UpdatedAt() {
              return this.updated_at;
          }
      
          public DateTime UpdatedAtDateTime() {
                return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(this.updated_at);
          }
      
          public void SetId(ulong v) {
              if (this.id != v) {
                  this.isModified = true;
              }
              this.id = v;
          }
      
          public void SetVersion(ulong v) {
              if (this.version != v) {
                  this.isModified = true;
              }
              this.version = v;
          }
      
          public void SetMemo(string v) {
              // String != compares content, so setting an equal string leaves isModified alone,
              // but setting "" over a null memo still counts as a change even though Memo()
              // returns the same value.
              if (this.memo != v) {
                  this.isModified = true;
              }
              this.memo = v;
          }
      
          public void SetCreatedAt( long v ) {
              if (this.created_at != v) {
                  this.isModified = true;
              }
              this.created_at = v;
          }
      
          public void SetCreatedAt(DateTime v) {
              // A local time is shifted to UTC, the span from the epoch is taken, and the cast
              // drops any fraction of a millisecond.
              TimeSpan span = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
              SetCreatedAt((long)span.TotalMilliseconds);
          }
      
          public void SetUpdatedAt( long v ) {
              if (this.updated_at != v) {
                  this.isModified = true;
              }
              this.updated_at = v;
          }
      
          public void SetUpdatedAt(DateTime v) {
              TimeSpan span = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
              SetUpdatedAt((long)span.TotalMilliseconds);
          }
      
    
      public void Delete(SQLiteConnection con=null) {
            if (this.isDeleted) {
                throw new Exception("This object has already been deleted.");
            }
            
            bool doClose = false;
            if (con == null) {
                con = DataBaseManager.Instance.GetConnection();
                doClose = true;
            }
            
            con.BeginTransaction();
            try {
                BaseMasterDataVersionsPeer.DoDelete(this, con);
                // Once isDeleted is set, any later Save or Delete on this object throws.
                this.isDeleted = true;
                EntityCache.RemoveEntityForKey<MasterDataVersions>(this.id);
                con.Commit();
            }
            catch (Exception e) {
                con.RollBack();
                if (doClose) con.Close(true);
                throw e;
            }
            
            if (doClose) con.Close();
        }
      
      public void Replace(SQLiteConnection con=null) {
            bool doClose = false;
            if (con == null) {
                con = DataBaseManager.Instance.GetConnection();
                doClose = true;
            }
            
            // This flag is true only while a Replace or Save on the object is running; a nested
            // write during that time returns without doing anything.
            if (this.isAlreadyInSave) {
                if (doClose) con.Close();
                return;
            }
            
            this.isAlreadyInSave = true;
            
            con.BeginTransaction();
            try {
                BaseMasterDataVersionsPeer.DoUpsert(this, con);
                con.Commit();
            }
            catch (Exception e) {
                con.RollBack();
                this.isAlreadyInSave = false;
                if (doClose) con.Close(true);
                throw e;
            }
            
            // A successful upsert leaves the object stored, unmodified and no longer deleted.
            this.isInDB = true;
            this.isDeleted = false;
            this.isModified = false;
            this.isAlreadyInSave = false;
            
            if (doClose) con.Close();
        }
      
      public void Save(SQLiteConnection con=null) {
            if (this.isDeleted) {
                throw new Exception("You cannot save an object that has been deleted.");
            }
            
            bool doClose = false;
            if (con == null) {
                con = DataBaseManager.Instance.GetConnection();
                doClose = true;
            }
            
            // Captured so that a failed DoSave can be undone in the flags as well as in the
            // database.
            bool wasInDB = this.isInDB;
            bool wasModified = this.isModified;
            con.BeginTransaction();
            try {
                this.DoSave(con);
                con.Commit();
            }
            catch (Exception e) {
                con.RollBack();
                this.isInDB = wasInDB;
                this.isModified = wasModified;
                // DoSave has no handler of its own, so the flag it set is cleared here; without
                // this, every later Save would return early from DoSave and write nothing.
                this.isAlreadyInSave = false;
                if (doClose) con.Close(true);
                throw e;
            }
            
            if (doClose) con.Close();
        }
      
      protected void DoSave(SQLiteConnection con) {
            if (this.isAlreadyInSave) return;
            
            this.isAlreadyInSave = true;
            
            // A missing row leads to an INSERT, a stored and changed row to an UPDATE, and a
            // stored, unchanged row to no statement.
            if (this.isInDB != true) {
                BaseMasterDataVersionsPeer.DoInsert(this, con);
                this.isInDB = true;
            } else if (this.isModified == true) {
                BaseMasterDataVersionsPeer.DoUpdate(this, con);
            }
            
            this.isModified = false;
            this.isAlreadyInSave = false;
        }
      
      
      
      public void Hydrate(SQLiteQuery qr) {
            this.id = (ulong) qr.GetLongInteger("id");
            this.version = (ulong) qr.GetLongInteger("version");
            this.memo = qr.GetString("memo");
            this.created_at = qr.GetLongInteger("created_at");
            this.updated_at = qr.GetLongInteger("updated_at");
            
            // A loaded row is marked stored and unchanged, so Save writes nothing until a setter
            // changes a value.
            this.isInDB = true;
            this.isModified = false;
        }
      
    public override string ToString() {
        return String.Format("id: {0}, version: {1}, memo: {2}, created_at: {3}, updated_at: {4}", this.id, this.version, this.memo, this.created_at, this.updated_at);
    }
}
