/*
 * Holds one daily_missions row in memory and tracks whether it is stored, changed or deleted,
 * handing the SQL itself to BaseDailyMissionsPeer. Timestamps are kept as milliseconds since the
 * Unix epoch in UTC and exposed both raw and as UTC DateTime values. Setters flag the object
 * modified only when a value changes; Save then chooses an insert or an update from those flags,
 * Replace upserts, Delete removes the row and its cache entry, and Hydrate loads the fields from a
 * query row and marks the object stored and unmodified.
 */
using System;

public class BaseDailyMissions : IEntityBase
{
    /// <summary>
    /// isInDB chooses insert versus update in DoSave; isAlreadyInSave stops a save from running
    /// again while one is in progress.
    /// </summary>
    protected bool isInDB = false;
    protected bool isModified = false;
    protected bool isDeleted = false;
    protected bool isAlreadyInSave = false;

    protected UInt64 id;
    protected UInt64 mission_id;
    protected Int64 starts_at;
    protected Int64 ends_at;
    protected UInt64 weekday;
    protected Int64 created_at;
    protected Int64 updated_at;

    public BaseDailyMissions() {}

    public UInt64 Id() { return id; }
    public UInt64 MissionId() { return mission_id; }
    public Int64 StartsAt() { return starts_at; }
    /// <summary>
    /// Example: starts_at 86400000 is one day of milliseconds, so this returns the epoch plus one
    /// day at midnight UTC.
    /// </summary>
    public DateTime StartsAtDateTime() { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds( (double)starts_at ); }
    public Int64 EndsAt() { return ends_at; }
    public DateTime EndsAtDateTime() { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds( (double)ends_at ); }
    public UInt64 Weekday() { return weekday; }
    public Int64 CreatedAt() { return created_at; }
    public DateTime CreatedAtDateTime() { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds( (double)created_at ); }
    public Int64 UpdatedAt() { return updated_at; }
    public DateTime UpdatedAtDateTime() { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds( (double)updated_at ); }

    /// <summary>
    /// Assigning the value already held leaves isModified unchanged, so a Save after such calls
    /// issues no update.
    /// </summary>
    public void SetId(UInt64 v) { if (this.id != v) { this.isModified = true; } this.id = v; }
    public void SetMissionId(UInt64 v) { if (this.mission_id != v) { this.isModified = true; } this.mission_id = v; }
    public void SetStartsAt(Int64 v) { if (this.starts_at != v) { this.isModified = true; } this.starts_at = v; }
    /// <summary>
    /// A DateTime of Local kind is converted to UTC first; one of Unspecified kind is taken as UTC.
    /// Sub-millisecond ticks are truncated by the cast.
    /// </summary>
    public void SetStartsAt(DateTime v) { TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v).Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)); SetStartsAt( (Int64)(span.TotalMilliseconds) ); }
    public void SetEndsAt(Int64 v) { if (this.ends_at != v) { this.isModified = true; } this.ends_at = v; }
    public void SetEndsAt(DateTime v) { TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v).Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)); SetEndsAt( (Int64)(span.TotalMilliseconds) ); }
    public void SetWeekday(UInt64 v) { if (this.weekday != v) { this.isModified = true; } this.weekday = v; }
    public void SetCreatedAt(Int64 v) { if (this.created_at != v) { this.isModified = true; } this.created_at = v; }
    public void SetCreatedAt(DateTime v) { TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v).Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)); SetCreatedAt( (Int64)(span.TotalMilliseconds) ); }
    public void SetUpdatedAt(Int64 v) { if (this.updated_at != v) { this.isModified = true; } this.updated_at = v; }
    public void SetUpdatedAt(DateTime v) { TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v).Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)); SetUpdatedAt( (Int64)(span.TotalMilliseconds) ); }


	/// <summary>
	/// Deleting twice throws. The peer runs the DELETE inside this transaction, and the cached
	/// DailyMissions for this id is dropped.
	/// </summary>
	public void Delete(SQLiteConnection con = null) {
		if (this.isDeleted) {
			throw new Exception("This object has already been deleted.");
		}
		bool localCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		}

		con.BeginTransaction();
		try {
			BaseDailyMissionsPeer.DoDelete(this, con);			
			this.isDeleted = true;
			EntityCache.RemoveEntityForKey<DailyMissions>(this.id);
			
			con.Commit();
		} catch(Exception ex) {
			con.RollBack();
			if (localCon) {
				con.Close(true);
			}
			
			throw ex;
		}

		if (localCon) {
			con.Close();
		}
    }


	/// <summary>
	/// Upserts whatever isModified and isInDB say, then marks the object stored, unmodified and not
	/// deleted, so a deleted object can be written back this way.
	/// </summary>
	public void Replace(SQLiteConnection con = null)
	{
		bool localCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		}
		// isAlreadyInSave blocks re-entry while a save is in progress. After an exception it is
		// cleared, so later Replace and Save calls write again.
		if (!isAlreadyInSave) {
			this.isAlreadyInSave = true;
			con.BeginTransaction();
			try {
				BaseDailyMissionsPeer.DoUpsert(this, con);			
				con.Commit();
			} catch(Exception ex) {
				this.isAlreadyInSave = false;
				con.RollBack();
				if (localCon) {
					con.Close(true);
				}
				
				throw ex;
			}

			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
		if (localCon) {
			con.Close();
		}
	}

    /// <summary>
    /// Throws for a deleted object. wasInDB and wasModified are captured before DoSave changes
    /// them, so a failed write restores them and a retry again picks insert or update as before.
    /// </summary>
    public void Save(SQLiteConnection con = null)
	{
		if (isDeleted) {
			throw new Exception("You cannot save an object that has been deleted.");
		}

		bool localCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		}

		bool wasInDB = this.isInDB;
		bool wasModified = this.isModified;
		con.BeginTransaction();
		try {
			
			DoSave(con);	
			con.Commit();
		} catch(Exception ex) {
			this.isAlreadyInSave = false;
			this.isInDB = wasInDB;
			this.isModified = wasModified;
			con.RollBack();
			if (localCon) {
				con.Close(true);
			}
			
			throw ex;
		}

		if (localCon) {
			con.Close();
		}
	}


    /// <summary>
    /// Cases: not in the database inserts and sets isInDB; stored and modified updates; stored and
    /// unmodified writes nothing but still clears isModified. If the peer throws, the flags are
    /// left as they are here and Save restores them.
    /// </summary>
    protected void DoSave(SQLiteConnection con)
	{
		if (!isAlreadyInSave) {
			this.isAlreadyInSave = true;
			if (isInDB) {
				if (isModified) {
					BaseDailyMissionsPeer.DoUpdate(this, con);
				}
			} else {
				BaseDailyMissionsPeer.DoInsert(this, con);
				this.isInDB = true;
			}
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
	}



    /// <summary>
    /// Reads each column by name from the current row, casting the unsigned fields from the signed
    /// 64-bit value. The object then counts as stored and clean, so a later Save updates only after
    /// a setter changes a field.
    /// </summary>
    public void Hydrate(SQLiteQuery qr)
    {
		this.id = (UInt64)(qr.GetLongInteger( "id" ));
		this.mission_id = (UInt64)(qr.GetLongInteger( "mission_id" ));
		this.starts_at = qr.GetLongInteger( "starts_at" );
		this.ends_at = qr.GetLongInteger( "ends_at" );
		this.weekday = (UInt64)(qr.GetLongInteger( "weekday" ));
		this.created_at = qr.GetLongInteger( "created_at" );
		this.updated_at = qr.GetLongInteger( "updated_at" );
		this.isInDB = true;
		this.isModified = false;
    }

    public override string ToString()
    {
		return String.Format("id: {0}, mission_id: {1}, starts_at: {2}, ends_at: {3}, weekday: {4}, created_at: {5}, updated_at: {6}",this.id, this.mission_id, this.starts_at, this.ends_at, this.weekday, this.created_at, this.updated_at);
    }
}
