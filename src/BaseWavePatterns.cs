/*
 * Keeps one wave_patterns row in memory and persists it through BaseWavePatternsPeer. A setter
 * marks the object modified only when its value differs. Hydrate fills the fields from a query and
 * flags the object as stored and clean, and Save then chooses insert, update or no write from
 * those flags. Replace upserts the object unconditionally, and Delete removes the row and drops
 * the object from EntityCache. Each of these three runs in a transaction on the caller's
 * connection or on one obtained from DataBaseManager, which it then closes.
 */
using System;

public class BaseWavePatterns : IEntityBase {
	protected bool isInDB;
	protected bool isModified;
	protected bool isDeleted;
	protected bool isAlreadyInSave;

	protected ulong id;
	protected ulong wave_id;
	protected ulong pattern;
	protected ulong rate;
	protected Int64 created_at;
	protected Int64 updated_at;

	public BaseWavePatterns(){
	}

	public ulong Id() { return this.id; }
	public ulong WaveId() { return this.wave_id; }
	public ulong Pattern() { return this.pattern; }
	public ulong Rate() { return this.rate; }
	public Int64 CreatedAt() { return this.created_at; }
	/// <summary>
	/// The value counts milliseconds after the Unix epoch in UTC, so 2500 reads back as two and a
	/// half seconds past the epoch.
	/// </summary>
	public DateTime CreatedAtDateTime() { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(this.created_at); }
	public Int64 UpdatedAt() { return this.updated_at; }
	public DateTime UpdatedAtDateTime() { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(this.updated_at); }

	/// <summary>
	/// isModified is raised only for a different value, so writing back an unchanged value does not
	/// cause an UPDATE on the next Save.
	/// </summary>
	public void SetId(ulong v) { if (this.id != v) { this.isModified = true; } this.id = v; }
	public void SetWaveId(ulong v) { if (this.wave_id != v) { this.isModified = true; } this.wave_id = v; }
	public void SetPattern(ulong v) { if (this.pattern != v) { this.isModified = true; } this.pattern = v; }
	public void SetRate(ulong v) { if (this.rate != v) { this.isModified = true; } this.rate = v; }
	public void SetCreatedAt(Int64 v) { if (this.created_at != v) { this.isModified = true; } this.created_at = v; }
	/// <summary>
	/// Fractions of a millisecond are truncated. A local time is converted to UTC first.
	/// </summary>
	public void SetCreatedAt(DateTime v) { SetCreatedAt((Int64)((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds); }
	public void SetUpdatedAt(Int64 v) { if (this.updated_at != v) { this.isModified = true; } this.updated_at = v; }
	public void SetUpdatedAt(DateTime v) { SetUpdatedAt((Int64)((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds); }

	/**
	 * Removes this object from datastore
	 */
	public void Delete(SQLiteConnection con = null) {
		// Deleting an object a second time throws before any connection is taken. Delete does not
		// change isInDB.
		if (this.isDeleted) {
			throw new Exception("This object has already been deleted.");
		}
		bool bCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			bCon = true;
		}
		con.BeginTransaction ();
		try {
			BaseWavePatternsPeer.DoDelete (this, con);
			this.isDeleted = true;
			// The object is evicted by its id so that cached lookups in BaseWavePatternsPeer no
			// longer return this instance.
			EntityCache.RemoveEntityForKey<WavePatterns>(this.id);
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			if (bCon) con.Close (true);
			throw e;
		}
		if (bCon)
			con.Close (false);
	}
	public void Replace(SQLiteConnection con = null) {
		bool bCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			bCon = true;
		}
		// isAlreadyInSave guards against re-entrant saves. It is cleared if the upsert throws, so
		// later saves of this object still write.
		if (!isAlreadyInSave) {
			isAlreadyInSave = true;

			con.BeginTransaction ();
			try {
				BaseWavePatternsPeer.DoUpsert (this, con);
				con.Commit ();
			} catch (Exception e) {
				this.isAlreadyInSave = false;
				con.RollBack ();
				if (bCon) con.Close (true);
				throw e;
			}

			// A successful upsert marks the object persisted and clean and clears isDeleted, so an
			// object that was deleted can be saved again after Replace.
			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
		if (bCon)
			con.Close (false);
	}
	public void Save(SQLiteConnection con = null) {
		if (this.isDeleted) {
			throw new Exception("You cannot save an object that has been deleted."); 
		}
		bool bCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			bCon = true;
		}

		// The flags are saved so they can be restored if the peer call or the commit fails. For
		// example, a new object whose insert ran but whose commit threw returns to isInDB false,
		// and the next Save inserts it again.
		bool wasInDB = this.isInDB;
		bool wasModified = this.isModified;
		con.BeginTransaction();
		try {
			DoSave (con);
			con.Commit ();
		} catch( Exception e) {
			// DoSave leaves isAlreadyInSave set when a peer call throws, so it is cleared here.
			// Without this, every later Save on the object would skip the write.
			this.isAlreadyInSave = false;
			con.RollBack ();
			this.isInDB = wasInDB;
			this.isModified = wasModified;
			if (bCon) con.Close (true);
			throw e;
		}
		if (bCon)
			con.Close (false);
	}
	protected void DoSave(SQLiteConnection con) {
		if (!isAlreadyInSave) {
			isAlreadyInSave = true;
			// If the object is new, insert it.
			if (isInDB) {
				if (isModified) {
					BaseWavePatternsPeer.DoUpdate (this, con);
				}

			} else {
				BaseWavePatternsPeer.DoInsert (this, con);
				this.isInDB = true;
			}
			isModified = false;
			isAlreadyInSave = false;
		}
	}
	public void Hydrate(SQLiteQuery qr) {
		// Ids and values are cast from signed to unsigned, so in the default unchecked context a
		// stored -1 would read back as 18446744073709551615.
		this.id = (ulong)qr.GetLongInteger ("id");
		this.wave_id = (ulong)qr.GetLongInteger ("wave_id");
		this.pattern = (ulong)qr.GetLongInteger ("pattern");
		this.rate = (ulong)qr.GetLongInteger ("rate");
		this.created_at = qr.GetLongInteger ("created_at");
		this.updated_at = qr.GetLongInteger ("updated_at");

		// After hydration Save runs no statement until a setter changes a value. isDeleted and
		// isAlreadyInSave keep their previous values.
		this.isInDB = true;
		this.isModified = false;
	}

	public override string ToString(){
		return string.Format ("id: {0}, wave_id: {1}, pattern: {2}, rate: {3}, created_at: {4}, updated_at: {5}", id, wave_id, pattern, rate, created_at, updated_at);
	}
}
