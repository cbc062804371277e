/*
 * Holds one login-bonus row in memory as plain fields and tracks its persistence state with the
 * four flags isInDB, isModified, isDeleted and isAlreadyInSave. Setters raise isModified only when
 * the new value differs. Save combines that flag with isInDB to choose between an insert, an
 * update or nothing, and hands the SQL to BaseLoginBonusesPeer inside a transaction. Replace
 * writes through an upsert whatever the flags say, Delete removes the row, and Hydrate fills the
 * fields from a query row and marks the object as stored. Time fields are kept as milliseconds
 * since the Unix epoch and exposed both raw and as UTC DateTime values.
 */
using System;

public class BaseLoginBonuses : IEntityBase
{
      /// <summary>
      /// True once the row is known to exist in the table, set by Hydrate, by a successful insert
      /// in DoSave, or by Replace; while false, DoSave inserts instead of updating.
      /// </summary>
      protected bool isInDB;
      /// <summary>
      /// Raised by any setter that changes a value and cleared after a successful write or Hydrate;
      /// DoSave skips the update while it is false.
      /// </summary>
      protected bool isModified;
      protected bool isDeleted;
      /// <summary>
      /// While true, DoSave and Replace return at once without touching the database, so a nested
      /// write on the same object does nothing.
      /// </summary>
      protected bool isAlreadyInSave;
      protected   ulong id;
      protected   ulong present_id;
      /// <summary>
      /// Milliseconds since 1970-01-01 UTC, the same unit as ends_at, created_at and updated_at.
      /// </summary>
      protected   long starts_at;
      protected   long ends_at;
      protected   Nullable<ulong> limited_number;
      protected   long created_at;
      protected   long updated_at;
      
          public ulong Id() {
              return this.id;
          }
      
          public ulong PresentId() {
              return this.present_id;
          }
      
          public long StartsAt() {
              return this.starts_at;
          }
      
          public DateTime StartsAtDateTime() {
                // Adds the stored milliseconds to the Unix epoch, so starts_at = 86400000 gives
                // 1970-01-02 00:00 UTC; the result always has DateTimeKind.Utc.
                return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(this.starts_at);
          }
      
          public long EndsAt() {
              return this.ends_at;
          }
      
          public DateTime EndsAtDateTime() {
                return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(this.ends_at);
          }
      
          public Nullable<ulong> LimitedNumber() {
              return this.limited_number;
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
              // Comparing before assigning keeps isModified false when the same value is set
              // again, so Save then skips the UPDATE.
              if (this.id != v) {
                  this.isModified = true;
              }
              this.id = v;
          }
      
          public void SetPresentId(ulong v) {
              if (this.present_id != v) {
                  this.isModified = true;
              }
              this.present_id = v;
          }
      
          public void SetStartsAt( long v ) {
              if (this.starts_at != v) {
                  this.isModified = true;
              }
              this.starts_at = v;
          }
      
          public void SetStartsAt(DateTime v) {
              // A local DateTime is converted to UTC before the subtraction. Sub-millisecond ticks
              // are cut off by the cast to long.
              TimeSpan span = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
              SetStartsAt((long)span.TotalMilliseconds);
          }
      
          public void SetEndsAt( long v ) {
              if (this.ends_at != v) {
                  this.isModified = true;
              }
              this.ends_at = v;
          }
      
          public void SetEndsAt(DateTime v) {
              // A DateTime of Kind Unspecified is used as if it were already UTC. Example: UTC
              // 1970-01-01 00:00:01.5009 gives TotalMilliseconds 1500.9, stored as 1500.
              TimeSpan span = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
              SetEndsAt((long)span.TotalMilliseconds);
          }
      
          public void SetLimitedNumber(Nullable<ulong> v) {
              // Nullable comparison treats null against null as equal and null against any value
              // as different, so switching to or from null marks the object modified.
              if (this.limited_number != v) {
                  this.isModified = true;
              }
              this.limited_number = v;
          }
      
          public void SetCreatedAt( long v ) {
              if (this.created_at != v) {
                  this.isModified = true;
              }
              this.created_at = v;
          }
      
          public void SetCreatedAt(DateTime v) {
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
            
            // doClose records that this method opened the connection and must close it; a
            // connection passed in by the caller is left open.
            bool doClose = false;
            if (con == null) {
                con = DataBaseManager.Instance.GetConnection();
                doClose = true;
            }
            
            con.BeginTransaction();
            try {
                BaseLoginBonusesPeer.DoDelete(this, con);
                // Once the DELETE has run, isDeleted makes any later Save or Delete on this object
                // throw.
                this.isDeleted = true;
                EntityCache.RemoveEntityForKey<LoginBonuses>(this.id);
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
            
            // The connection is still closed on this early return when this method opened it.
            if (this.isAlreadyInSave) {
                if (doClose) con.Close();
                return;
            }
            
            this.isAlreadyInSave = true;
            
            con.BeginTransaction();
            try {
                // INSERT OR REPLACE writes the row whether or not it already exists, so isInDB is
                // not consulted here.
                BaseLoginBonusesPeer.DoUpsert(this, con);
                con.Commit();
            }
            catch (Exception e) {
                // On failure isAlreadyInSave is cleared, so later Replace and Save calls on this
                // object write again.
                this.isAlreadyInSave = false;
                con.RollBack();
                if (doClose) con.Close(true);
                throw e;
            }
            
            // After a successful upsert the object counts as stored and unchanged, and a
            // previously deleted object can be saved again.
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
            
            // The flags are captured before DoSave so a rollback can restore them; otherwise a
            // failed insert would leave isInDB true and the next Save would issue an UPDATE for a
            // row that was never committed.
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
                if (doClose) con.Close(true);
                throw e;
            }
            
            if (doClose) con.Close();
        }
      
      protected void DoSave(SQLiteConnection con) {
            if (this.isAlreadyInSave) return;
            
            this.isAlreadyInSave = true;
            
            try {
                // A missing row leads to an INSERT, a stored and changed row to an UPDATE, and a
                // stored, unchanged row to no statement at all.
                if (this.isInDB != true) {
                    BaseLoginBonusesPeer.DoInsert(this, con);
                    this.isInDB = true;
                } else if (this.isModified == true) {
                    BaseLoginBonusesPeer.DoUpdate(this, con);
                }
            }
            catch {
                // Clearing the flag before rethrowing lets a later Save run again; Save itself
                // restores isInDB and isModified.
                this.isAlreadyInSave = false;
                throw;
            }
            
            this.isModified = false;
            this.isAlreadyInSave = false;
        }
      
      
      
      public void Hydrate(SQLiteQuery qr) {
            this.id = (ulong) qr.GetLongInteger("id");
            this.present_id = (ulong) qr.GetLongInteger("present_id");
            this.starts_at = qr.GetLongInteger("starts_at");
            this.ends_at = qr.GetLongInteger("ends_at");
            Nullable<long> limitedNumber = qr.GetNullableLongInteger("limited_number");
            // A NULL column stays null; any other value is cast from long to ulong into the
            // nullable field.
            this.limited_number = limitedNumber.HasValue ? (ulong?)(ulong) limitedNumber.Value : default(ulong?);
            this.created_at = qr.GetLongInteger("created_at");
            this.updated_at = qr.GetLongInteger("updated_at");
            
            // Loaded objects count as stored and unchanged, so a following Save writes nothing
            // unless a setter changes a value.
            this.isInDB = true;
            this.isModified = false;
        }
      
    public override string ToString() {
        return String.Format("id: {0}, present_id: {1}, starts_at: {2}, ends_at: {3}, limited_number: {4}, created_at: {5}, updated_at: {6}", this.id, this.present_id, this.starts_at, this.ends_at, this.limited_number, this.created_at, this.updated_at);
    }
}
