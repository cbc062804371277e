/*
 * Holds one guerrilla event record in memory: an event chapter id, an open hour, a close hour and
 * two millisecond timestamps. Alongside them are flags that track whether it is stored, changed,
 * deleted or in the middle of a save. It follows the same scheme as the payload entity. Setters
 * raise isModified only when a value changes, and Hydrate loads by column name and marks the
 * object clean. Save, Replace and Delete run BaseGuerrillaEventsPeer calls inside a transaction
 * and open their own connection when given none.
 */
using System;


public class BaseGuerrillaEvents : IEntityBase {
	protected  bool isInDB;
	protected  bool isModified;
	protected  bool isDeleted;
	protected  bool isAlreadyInSave;
	
	protected ulong id;
	protected ulong event_chapter_id;
	/// <summary>
	/// The setters accept any ulong for both hours; this class checks no relation between open_hour
	/// and close_hour.
	/// </summary>
	protected ulong open_hour;
	protected ulong close_hour;
	protected long created_at;
	protected long updated_at;
	
	// constructor
	public BaseGuerrillaEvents()
	{
	}
	
	
	//----------------------------------------
	// getter
	//----------------------------------------
	public ulong Id() {
		return id;
	}
	public ulong EventChapterId() {
		return event_chapter_id;
	}
	public ulong OpenHour() {
		return open_hour;
	}
	public ulong CloseHour() {
		return close_hour;
	}
	public long CreatedAt() {
		return created_at;
	}
	public DateTime CreatedAtDateTime() {
		DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// Example: created_at 86400000 gives the epoch plus one day, with Kind Utc.
		return epoch.AddMilliseconds(created_at);
	}
	public long UpdatedAt() {
		return updated_at;
	}
	public DateTime UpdatedAtDateTime() {
		DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return epoch.AddMilliseconds(updated_at);
	}

	
	//----------------------------------------
	// setter
	//----------------------------------------
	public void SetId(ulong v) {
		// An equal value leaves isModified untouched, so DoSave issues no UPDATE when nothing has
		// changed.
		if (this.id != v) {
			this.isModified = true;
		}
		this.id = v;
	}
	public void SetEventChapterId(ulong v) {
		if (this.event_chapter_id != v) {
			this.isModified = true;
		}
		this.event_chapter_id = v;
	}
	public void SetOpenHour(ulong v) {
		if (this.open_hour != v) {
			this.isModified = true;
		}
		this.open_hour = v;
	}
	public void SetCloseHour(ulong v) {
		if (this.close_hour != v) {
			this.isModified = true;
		}
		this.close_hour = v;
	}
	public void SetCreatedAt(long v) {
		if (this.created_at != v) {
			this.isModified = true;
		}
		this.created_at = v;
	}
	/// <summary>
	/// A Local v is converted to UTC before subtracting the UTC epoch.
	/// </summary>
	public void SetCreatedAt(DateTime v) {
		DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// Unspecified and Utc values are used as they are; the cast drops any fraction of a
		// millisecond, so 1.9 ms becomes 1.
		TimeSpan span = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - epoch);
		this.SetCreatedAt((long)span.TotalMilliseconds);
	}
	public void SetUpdatedAt(long v) {
		if (this.updated_at != v) {
			this.isModified = true;
		}
		this.updated_at = v;
	}
	public void SetUpdatedAt(DateTime v) {
		DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		TimeSpan span = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - epoch);
		this.SetUpdatedAt((long)span.TotalMilliseconds);
	}
	
	
	//----------------------------------------
	// Persistant Object IO
	//----------------------------------------
	public void Delete(SQLiteConnection con = null) {
		// Deleting twice throws before any connection is opened.
		if (this.isDeleted) {
			throw new System.Exception("This object has already been deleted.");
		}
		
		bool isSelfConnected = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isSelfConnected = true;
		}
		con.BeginTransaction();
		try {
			BaseGuerrillaEventsPeer.DoDelete(this, con);
			// The flag is set and the cache entry removed before Commit, so a later Save on this
			// object throws.
			this.isDeleted = true;
			EntityCache.RemoveEntityForKey<GuerrillaEvents>(this.id);
			con.Commit();
		} catch (System.Exception ex) {
			con.RollBack();
			if (isSelfConnected) {
				con.Close(true);
			}
			throw ex;
		}
		if (isSelfConnected) {
			con.Close();
		}
	}
	
	public void Replace(SQLiteConnection con = null) {
		bool isSelfConnected = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isSelfConnected = true;
		}
		// Skips the write on re-entry; the flags reset after a successful commit, and after a
		// failure isAlreadyInSave is cleared so later Replace or Save calls still write.
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
			con.BeginTransaction();
			try {
				BaseGuerrillaEventsPeer.DoUpsert(this, con);
				con.Commit();
			} catch (System.Exception ex) {
				// The guard is cleared before the exception leaves, so a failed Replace does not
				// block later writes.
				this.isAlreadyInSave = false;
				con.RollBack();
				if (isSelfConnected) {
					con.Close(true);
				}
				throw ex;
			}
			// After the commit the object counts as stored and unchanged, even if it had been
			// deleted, because the upsert rewrote the row.
			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
		if (isSelfConnected) {
			con.Close();
		}
	}
	
	public void Save(SQLiteConnection con = null) {
		if (this.isDeleted) {
			throw new System.Exception("You cannot save an object that has been deleted.");
		}

		bool isSelfConnected = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isSelfConnected = true;
		}
		// The snapshot is restored on failure, because DoSave sets isInDB and clears isModified
		// before Commit runs.
		bool wasInDB = this.isInDB;
		bool wasModified = this.isModified;
		con.BeginTransaction();
		try {
			DoSave(con);
			con.Commit();
		} catch (System.Exception ex) {
			con.RollBack();
			this.isInDB = wasInDB;
			this.isModified = wasModified;
			if (isSelfConnected) {
				con.Close(true);
			}
			throw ex;
		}
		if (isSelfConnected) {
			con.Close();
		}
	}
	
	protected void DoSave(SQLiteConnection con) {
		// A nested Save on this object while DoSave runs writes nothing.
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
			try {
				// If the object is in DB,
				if (this.isInDB) {
					// A stored, unchanged object issues no SQL, but the transaction in Save still
					// begins and commits.
					if (this.isModified) {
						BaseGuerrillaEventsPeer.DoUpdate(this, con);
					}
				} else {
					BaseGuerrillaEventsPeer.DoInsert(this, con);
					// Set the flag isInDB to true to ensure that the next time
					// we call save() on the same object, we don't end up doing
					// another insert.
					this.isInDB = true;
				}
				this.isModified = false;
			} finally {
				// Cleared in finally, so an insert or update that throws cannot leave the object
				// stuck mid-save.
				this.isAlreadyInSave = false;
			}
		}
	}

	public void Hydrate(SQLiteQuery qr) {
		// Fields are set directly and bypass the setters, so loading never raises isModified.
		this.id = (ulong)qr.GetLongInteger("id");
		this.event_chapter_id = (ulong)qr.GetLongInteger("event_chapter_id");
		this.open_hour = (ulong)qr.GetLongInteger("open_hour");
		this.close_hour = (ulong)qr.GetLongInteger("close_hour");
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");
		this.isInDB = true;
		this.isModified = false;
	}

	public override string ToString() {
    // Timestamps print as raw millisecond counts, not as dates.
    return string.Format ("id: {0}, event_chapter_id: {1}, open_hour: {2}, close_hour: {3}, created_at: {4}, updated_at: {5}", this.id, this.event_chapter_id, this.open_hour, this.close_hour, this.created_at, this.updated_at);
	}
}
