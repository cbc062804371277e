/*
 * Holds one google_developer_payloads row in memory, plus four flags that record whether it is
 * stored, changed, deleted or in the middle of a save. Setters raise isModified only when a value
 * really changes. Hydrate loads a row by column name and marks the object as stored and unchanged.
 * Save, Replace and Delete each run a BaseGoogleDeveloperPayloadsPeer call inside a transaction,
 * and open and close their own connection when the caller passes none. Timestamps are kept as
 * milliseconds since the Unix epoch, and DateTime getters and setters convert in both directions.
 */
using System;
using System.Data;
using System.Text;


public class BaseGoogleDeveloperPayloads : IEntityBase {
	/// <summary>
	/// Set by Hydrate, by a successful insert in DoSave, and by Replace; DoSave uses it to choose
	/// UPDATE over INSERT.
	/// </summary>
	protected  bool isInDB;
	protected  bool isModified;
	protected  bool isDeleted;
	/// <summary>
	/// Re-entry guard: while it is set, DoSave and Replace skip their write, so a nested call on
	/// the same object writes nothing.
	/// </summary>
	protected  bool isAlreadyInSave;
	
	protected ulong id;
	protected ulong player_id;
	protected string developer_payload;
	protected long created_at;
	protected long updated_at;
	
	// constructor
	public BaseGoogleDeveloperPayloads()
	{
	}
	
	
	//----------------------------------------
	// getter
	//----------------------------------------
	public ulong Id() {
		return id;
	}
	public ulong PlayerId() {
		return player_id;
	}
	public string DeveloperPayload() {
		// A null payload comes back as an empty string, so the peer's Bind calls always receive a
		// non-null string.
		return this.developer_payload ?? String.Empty;
	}
	public long CreatedAt() {
		return created_at;
	}
	public DateTime CreatedAtDateTime() {
		DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// Example: created_at 1500 gives the epoch plus 1.5 seconds, with Kind Utc.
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
		// Assigning an equal value leaves isModified as it was, so DoSave can skip the UPDATE for
		// an unchanged object.
		if (this.id != v) {
			this.isModified = true;
		}
		this.id = v;
	}
	public void SetPlayerId(ulong v) {
		if (this.player_id != v) {
			this.isModified = true;
		}
		this.player_id = v;
	}
	public void SetDeveloperPayload(string v) {
		// Strings are compared by content; null and an empty string count as different here, even
		// though the getter returns both as empty.
		if (this.developer_payload != v) {
			this.isModified = true;
		}
		this.developer_payload = v;
	}
	public void SetCreatedAt(long v) {
		if (this.created_at != v) {
			this.isModified = true;
		}
		this.created_at = v;
	}
	/// <summary>
	/// The DateTime is subtracted from a UTC epoch, a Local one converted to UTC first;
	/// fractions of a millisecond are truncated by the cast.
	/// </summary>
	public void SetCreatedAt(DateTime v) {
		DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// Example: a Utc value one second after the epoch stores 1000; an Unspecified value is
		// treated as if it were already UTC.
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
		// A second Delete on the same object throws before any connection is opened.
		if (this.isDeleted) {
			throw new System.Exception("This object has already been deleted.");
		}
		
		// Only a connection opened here is closed here; a connection passed in by the caller stays
		// open for the caller.
		bool isSelfConnected = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isSelfConnected = true;
		}
		con.BeginTransaction();
		try {
			BaseGoogleDeveloperPayloadsPeer.DoDelete(this, con);
			// The flag is set and the cache entry dropped before Commit, so Save refuses this
			// object from then on.
			this.isDeleted = true;
			EntityCache.RemoveEntityForKey<GoogleDeveloperPayloads>(this.id);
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
		// When a save on this object is already running, the write and the flag updates are
		// skipped and only a self-opened connection is closed.
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
			con.BeginTransaction();
			try {
				// The upsert writes the row whether or not it already exists, so no isInDB check
				// is needed, and an object marked deleted becomes live again.
				BaseGoogleDeveloperPayloadsPeer.DoUpsert(this, con);
				con.Commit();
			} catch (System.Exception ex) {
				con.RollBack();
				this.isAlreadyInSave = false;
				if (isSelfConnected) {
					con.Close(true);
				}
				throw ex;
			}
			// Flags are reset only after a successful commit; on failure only isAlreadyInSave is
			// cleared before the exception is rethrown.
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
		// DoSave changes isInDB and isModified before Commit runs; restoring them on failure lets
		// a retry repeat the same INSERT or UPDATE.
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
		// Example: a new object runs DoInsert and becomes isInDB; saving it again unchanged issues
		// no SQL; after one setter changes a value, the next Save runs DoUpdate.
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
			try {
			// If the object is in DB,
			if (this.isInDB) {
				if (this.isModified) {
					BaseGoogleDeveloperPayloadsPeer.DoUpdate(this, con);
				}
			} else {
				BaseGoogleDeveloperPayloadsPeer.DoInsert(this, con);
				// Set the flag isInDB to true to ensure that the next time
				// we call save() on the same object, we don't end up doing
				// another insert.
				this.isInDB = true;
			}
			this.isModified = false;
			} finally {
				// Cleared in finally, so a peer call that throws cannot block later saves.
				this.isAlreadyInSave = false;
			}
		}
	}

	public void Hydrate(SQLiteQuery qr) {
		// Fields are assigned directly and bypass the setters, so loading never raises isModified.
		this.id = (ulong)qr.GetLongInteger("id");
		this.player_id = (ulong)qr.GetLongInteger("player_id");
		this.developer_payload = qr.GetString("developer_payload");
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");
		this.isInDB = true;
		this.isModified = false;
	}

	public override string ToString() {
    // Prints raw field values, so a null payload shows as empty text and timestamps show as
    // millisecond counts.
    return string.Format ("id: {0}, player_id: {1}, developer_payload: {2}, created_at: {3}, updated_at: {4}", this.id, this.player_id, this.developer_payload, this.created_at, this.updated_at);
	}
}
