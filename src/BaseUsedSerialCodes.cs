/*
 * Holds one used_serial_codes row in memory and writes it back through BaseUsedSerialCodesPeer.
 * Setters raise isModified only when a value actually changes. Hydrate loads a query row and marks
 * the object as stored and clean, and Save then picks insert, update or no write from isInDB and
 * isModified. Replace writes the object by upsert whatever its flags, and Delete removes the row
 * and evicts the object from EntityCache. Delete, Replace and Save each run in a transaction on
 * the passed connection, or on one they get from DataBaseManager and close themselves.
 */
using System;

public class BaseUsedSerialCodes : IEntityBase {
	protected bool isInDB;
	protected bool isModified;
	protected bool isDeleted;
	protected bool isAlreadyInSave;

	protected ulong id;
	protected ulong serial_code_id;
	protected ulong player_id;
	protected Int64 created_at;
	protected Int64 updated_at;

	public BaseUsedSerialCodes(){
	}

	public ulong Id() { return this.id; }
	public ulong SerialCodeId() { return this.serial_code_id; }
	public ulong PlayerId() { return this.player_id; }
	public Int64 CreatedAt() { return this.created_at; }
	/// <summary>
	/// The field holds milliseconds since the Unix epoch in UTC, so a stored 90000 reads back as
	/// one minute thirty seconds past the epoch.
	/// </summary>
	public DateTime CreatedAtDateTime() { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(this.created_at); }
	public Int64 UpdatedAt() { return this.updated_at; }
	public DateTime UpdatedAtDateTime() { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(this.updated_at); }

	/// <summary>
	/// Each setter marks the object modified only when the new value differs, so assigning an equal
	/// value leaves a clean object clean and Save then skips the UPDATE.
	/// </summary>
	public void SetId(ulong v) { if (this.id != v) { this.isModified = true; } this.id = v; }
	public void SetSerialCodeId(ulong v) { if (this.serial_code_id != v) { this.isModified = true; } this.serial_code_id = v; }
	public void SetPlayerId(ulong v) { if (this.player_id != v) { this.isModified = true; } this.player_id = v; }
	public void SetCreatedAt(Int64 v) { if (this.created_at != v) { this.isModified = true; } this.created_at = v; }
	/// <summary>
	/// Converts to epoch milliseconds and drops any fraction of a millisecond. A DateTime with
	/// Local kind is converted to UTC first.
	/// </summary>
	public void SetCreatedAt(DateTime v) { SetCreatedAt((Int64)((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds); }
	public void SetUpdatedAt(Int64 v) { if (this.updated_at != v) { this.isModified = true; } this.updated_at = v; }
	public void SetUpdatedAt(DateTime v) { SetUpdatedAt((Int64)((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds); }

	/**
	 * Removes this object from datastore
	 */
	public void Delete(SQLiteConnection con = null) {
		// Calling Delete twice on the same object throws before any connection is opened. Delete
		// leaves isInDB unchanged.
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
			BaseUsedSerialCodesPeer.DoDelete (this, con);
			this.isDeleted = true;
			// The object is evicted by id so that RetrieveByPK and RetrieveByPKs stop handing out
			// this instance from the cache.
			EntityCache.RemoveEntityForKey<UsedSerialCodes>(this.id);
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
		// isAlreadyInSave makes a nested save on the same object do nothing. If the upsert throws,
		// the flag is cleared before the exception is rethrown.
		if (!isAlreadyInSave) {
			isAlreadyInSave = true;

			con.BeginTransaction ();
			try {
				BaseUsedSerialCodesPeer.DoUpsert (this, con);
				con.Commit ();
			} catch (Exception e) {
				this.isAlreadyInSave = false;
				con.RollBack ();
				if (bCon) con.Close (true);
				throw e;
			}

			// After a successful upsert the object counts as stored and clean, and isDeleted is
			// cleared, so Save works again on an object that was deleted and then replaced.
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

		// The flags are saved first so that a failure in the peer call or the commit restores
		// them. For example, if a new object's insert runs but Commit throws, isInDB goes back to
		// false and the next Save inserts again.
		bool wasInDB = this.isInDB;
		bool wasModified = this.isModified;
		con.BeginTransaction();
		try {
			DoSave (con);
			con.Commit ();
		} catch( Exception e) {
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
			try {
				// If the object is new, insert it.
				if (isInDB) {
					if (isModified) {
						BaseUsedSerialCodesPeer.DoUpdate (this, con);
					}

				} else {
					BaseUsedSerialCodesPeer.DoInsert (this, con);
					this.isInDB = true;
				}
			} catch (Exception) {
				isAlreadyInSave = false;
				throw;
			}
			// Both flags are reset after the peer call returns; an exception clears only
			// isAlreadyInSave.
			isModified = false;
			isAlreadyInSave = false;
		}
	}
	public void Hydrate(SQLiteQuery qr) {
		// Columns are read by name, and ids are cast from signed to unsigned, so in the default
		// unchecked context a stored -1 would become 18446744073709551615.
		this.id = (ulong)qr.GetLongInteger ("id");
		this.serial_code_id = (ulong)qr.GetLongInteger ("serial_code_id");
		this.player_id = (ulong)qr.GetLongInteger ("player_id");
		this.created_at = qr.GetLongInteger ("created_at");
		this.updated_at = qr.GetLongInteger ("updated_at");

		// A hydrated object counts as stored and clean, so Save runs no statement until a setter
		// changes a value. isDeleted and isAlreadyInSave are not touched.
		this.isInDB = true;
		this.isModified = false;
	}

	public override string ToString(){
		return string.Format ("id: {0}, serial_code_id: {1}, player_id: {2}, created_at: {3}, updated_at: {4}", id, serial_code_id, player_id, created_at, updated_at);
	}
}
