/*
 * Holds one row of the client_versions table in memory and tracks its persistence state with four
 * flags: stored in the database, modified, deleted, and in the middle of a save. Setters raise the
 * modified flag only on a real change. Save then writes through BaseClientVersionsPeer, with an
 * insert for new objects or an update for modified stored ones. Replace writes with an
 * insert-or-replace whatever the state, Delete removes the row and evicts the object from
 * EntityCache, and Hydrate fills the fields from a query row. Timestamps are milliseconds since
 * the Unix epoch in UTC.
 */
using System;
using UnityEngine;

public class BaseClientVersions : IEntityBase {
	protected bool isInDB;
	protected bool isModified;
	protected bool isDeleted;
	protected bool isAlreadyInSave;
	protected ulong id;
	protected string version;
	protected ulong platform;
	protected bool is_in_review;
	protected string memo;
	protected long created_at;
	protected long updated_at;
	public BaseClientVersions() {

	}

	public ulong Id() {
		return id;
	}

	public string Version() {
		// Null is returned as an empty string, so the peer's insert and update bind an empty
		// string rather than a null for an unset version.
		return (version == null)? (string.Empty) : version;
	}

	public ulong Platform() {
		return platform;
	}

	public bool IsInReview() {
		return is_in_review;
	}

	public string Memo() {
		return (memo == null)? (string.Empty) : memo;
	}

	public long CreatedAt() {
		return created_at;
	}

	/// <summary>
	/// created_at is read as milliseconds after the Unix epoch in UTC; a value of 1500 gives a
	/// DateTime 1.5 seconds after the epoch with Kind Utc.
	/// </summary>
	public DateTime CreatedAtDateTime() {
		return (new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds ((double)created_at);
	}

	public long UpdatedAt() {
		return updated_at;
	}

	public DateTime UpdatedAtDateTime() {
		return (new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds ((double)updated_at);
	}

	public void SetId(ulong v) {
		// Assigning the value already held leaves isModified untouched, so an unchanged stored
		// object is not rewritten by Save.
		if (this.id != v) {
			this.isModified = true;
		}
		this.id = v;
	}

	public void SetVersion(string v) {
		if (this.version != v) {
			this.isModified = true;
		}
		this.version = v;
	}

	public void SetPlatform(ulong v) {
		if (this.platform != v) {
			this.isModified = true;
		}
		this.platform = v;
	}

	public void SetIsInReview(bool v) {
		if (this.is_in_review != v) {
			this.isModified = true;
		}
		this.is_in_review = v;
	}

	public void SetMemo(string v) {
		if (this.memo != v) {
			this.isModified = true;
		}
		this.memo = v;
	}

	public void SetCreatedAt(long v) {
		if (this.created_at != v) {
			this.isModified = true;
		}
		this.created_at = v;
	}

	public void SetCreatedAt(DateTime v) {
		// A DateTime with Kind Local is converted to UTC first, one with Kind Unspecified is taken
		// as UTC, and the fraction below one millisecond is truncated by the cast.
		TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - (new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		this.SetCreatedAt ((long)ts.TotalMilliseconds);
	}

	public void SetUpdatedAt(long v) {
		if (this.updated_at != v) {
			this.isModified = true;
		}
		this.updated_at = v;
	}

	/// <summary>
	/// Same conversion as SetCreatedAt(DateTime): a UTC time 2.0004 seconds after the epoch is
	/// stored as 2000, and a time before the epoch gives a negative value.
	/// </summary>
	public void SetUpdatedAt(DateTime v) {
		TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - (new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		this.SetUpdatedAt ((long)ts.TotalMilliseconds);
	}

	public void Delete(SQLiteConnection con = null) {
		if (this.isDeleted) {
			throw new Exception ("This object has already been deleted.");
		}

		// When no connection is passed in, one is taken from DataBaseManager and closed here on
		// both the success and the failure path; a passed-in connection is left open for the
		// caller.
		bool implicitConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			implicitConnection = true;
		}

		con.BeginTransaction ();
		try {
			BaseClientVersionsPeer.DoDelete (this, con);
			this.isDeleted = true;
			EntityCache.RemoveEntityForKey<ClientVersions>(this.id);
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			if (implicitConnection) {
				con.Close (true);
			}
			throw e;
		}
		if (implicitConnection) {
			con.Close (false);
		}
	}

	public void Replace (SQLiteConnection con = null) {
		
		bool implicitConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			implicitConnection = true;
		}

		// The flag skips the write when a save or replace of this object is already under way, but
		// a connection opened here is still closed.
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
			con.BeginTransaction();
			try {
				BaseClientVersionsPeer.DoUpsert(this, con);
				con.Commit();
			} catch (Exception e) {
				// Cleared before rethrowing so a failed replace does not block later saves; the
				// state flags below change only after a successful commit.
				this.isAlreadyInSave = false;
				con.RollBack();
				if (implicitConnection) {
					con.Close(true);
				}
				throw e;
			}

			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
		if (implicitConnection) {
			con.Close(false);
		}
	}

	public void Save (SQLiteConnection con = null) {
		if (this.isDeleted) {
			throw new Exception ("You cannot save an object that has been deleted.");
		}

		bool implicitConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			implicitConnection = true;
		}

		// Captured before DoSave because it sets isInDB after the insert; if the commit then fails
		// they are restored to match the rolled-back database.
		bool wasInDB = this.isInDB;
		bool wasModified = this.isModified;
		con.BeginTransaction ();
		try {
			this.DoSave (con);
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			this.isInDB = wasInDB;
			this.isModified = wasModified;
			if (implicitConnection) {
				con.Close (true);
			}
			throw e;
		}
		if (implicitConnection) {
			con.Close (false);
		}
	}

	protected void DoSave (SQLiteConnection con) {
		
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
			try {
				// A stored object that is not modified gets no statement at all, yet isModified is
				// still cleared below.
				if (this.isInDB) {
					if (this.isModified) {
						BaseClientVersionsPeer.DoUpdate (this, con);
					}
				} else {
					BaseClientVersionsPeer.DoInsert (this, con);
					this.isInDB = true;
				}

				this.isModified = false;
			} finally {
				this.isAlreadyInSave = false;
			}
		}
	}

	public void Hydrate(SQLiteQuery qr) {
		this.id = (ulong)qr.GetLongInteger("id");
		this.version = qr.GetString("version");
		this.platform = (ulong)qr.GetLongInteger("platform");
		// Any non-zero integer in is_in_review reads as true.
		this.is_in_review = qr.GetInteger("is_in_review")==0?false:true;
		this.memo = qr.GetString("memo");
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");
		this.isInDB = true;
		this.isModified = false;
	}

	public override string ToString () {
		return string.Format ("id: {0}, version: {1}, platform: {2}, is_in_review: {3}, memo: {4}, created_at: {5}, updated_at: {6}", this.id, this.version, this.platform, this.is_in_review, this.memo, this.created_at, this.updated_at);
	}
}
