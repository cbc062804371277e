/*
 * Holds one record handled through BaseContinueLogsPeer: ids of a player, a room and a battle,
 * plus a wave number, a count and millisecond timestamps. Setters flag the object as modified only
 * on a real change. Save, Replace and Delete persist it through the peer inside a transaction, and
 * Delete also evicts it from EntityCache under its id. Hydrate loads all fields from a query row
 * and marks the object as stored and unmodified, which lets a later Save choose an update over an
 * insert.
 */
using System;
using UnityEngine;

public class BaseContinueLogs : IEntityBase {
	protected bool isInDB;
	protected bool isModified;
	protected bool isDeleted;
	protected bool isAlreadyInSave;
	protected ulong id;
	protected ulong player_id;
	protected ulong room_id;
	protected ulong battle_id;
	protected ulong wave_number;
	protected ulong count;
	protected long created_at;
	protected long updated_at;
	public BaseContinueLogs() {

	}

	public ulong Id() {
		return id;
	}

	public ulong PlayerId() {
		return player_id;
	}

	public ulong RoomId() {
		return room_id;
	}

	public ulong BattleId() {
		return battle_id;
	}

	public ulong WaveNumber() {
		return wave_number;
	}

	public ulong Count() {
		return count;
	}

	public long CreatedAt() {
		return created_at;
	}

	/// <summary>
	/// Adds created_at as milliseconds to the UTC Unix epoch; a stored value of -1000 gives one
	/// second before the epoch.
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
		if (this.id != v) {
			this.isModified = true;
		}
		this.id = v;
	}

	public void SetPlayerId(ulong v) {
		// As with every setter here, isModified is raised only when the new value differs and is
		// never cleared by a setter; only a successful save, a replace or Hydrate clears it.
		if (this.player_id != v) {
			this.isModified = true;
		}
		this.player_id = v;
	}

	public void SetRoomId(ulong v) {
		if (this.room_id != v) {
			this.isModified = true;
		}
		this.room_id = v;
	}

	public void SetBattleId(ulong v) {
		if (this.battle_id != v) {
			this.isModified = true;
		}
		this.battle_id = v;
	}

	public void SetWaveNumber(ulong v) {
		if (this.wave_number != v) {
			this.isModified = true;
		}
		this.wave_number = v;
	}

	public void SetCount(ulong v) {
		if (this.count != v) {
			this.isModified = true;
		}
		this.count = v;
	}

	public void SetCreatedAt(long v) {
		if (this.created_at != v) {
			this.isModified = true;
		}
		this.created_at = v;
	}

	public void SetCreatedAt(DateTime v) {
		// A local DateTime is converted to UTC before subtracting, so it is stored unshifted.
		// Sub-millisecond parts are dropped.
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
	/// With Kind Utc or Unspecified the value is used as is; a UTC time 90 seconds after the epoch
	/// stores 90000.
	/// </summary>
	public void SetUpdatedAt(DateTime v) {
		TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - (new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		this.SetUpdatedAt ((long)ts.TotalMilliseconds);
	}

	public void Delete(SQLiteConnection con = null) {
		if (this.isDeleted) {
			throw new Exception ("This object has already been deleted.");
		}

		bool implicitConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			implicitConnection = true;
		}

		con.BeginTransaction ();
		try {
			// The peer's delete and the cache eviction run between BeginTransaction and Commit on
			// the same connection; any exception rolls back and is rethrown to the caller.
			BaseContinueLogsPeer.DoDelete (this, con);
			this.isDeleted = true;
			EntityCache.RemoveEntityForKey<ContinueLogs>(this.id);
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

		// Replace does not check isDeleted as Save does, so it can write a deleted object back,
		// and it then clears isDeleted.
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
			con.BeginTransaction();
			try {
				BaseContinueLogsPeer.DoUpsert(this, con);
				con.Commit();
			} catch (Exception e) {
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

		// Restored on failure because DoSave sets isInDB once the insert returns, before the
		// commit that may still fail.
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
		
		// Re-entrant calls while a save is in progress return without writing; the finally block
		// clears the flag even when the peer throws.
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
			try {
				if (this.isInDB) {
					if (this.isModified) {
						BaseContinueLogsPeer.DoUpdate (this, con);
					}
				} else {
					BaseContinueLogsPeer.DoInsert (this, con);
					this.isInDB = true;
				}

				this.isModified = false;
			} finally {
				this.isAlreadyInSave = false;
			}
		}
	}

	public void Hydrate(SQLiteQuery qr) {
		// Integer columns are read as long and cast to ulong, so a stored -1 becomes
		// 18446744073709551615.
		this.id = (ulong)qr.GetLongInteger("id");
		this.player_id = (ulong)qr.GetLongInteger("player_id");
		this.room_id = (ulong)qr.GetLongInteger("room_id");
		this.battle_id = (ulong)qr.GetLongInteger("battle_id");
		this.wave_number = (ulong)qr.GetLongInteger("wave_number");
		this.count = (ulong)qr.GetLongInteger("count");
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");
		this.isInDB = true;
		// Clearing isModified after loading means a Save right after Hydrate issues no statement
		// until a setter changes a value.
		this.isModified = false;
	}

	public override string ToString () {
		return string.Format ("id: {0}, player_id: {1}, room_id: {2}, battle_id: {3}, wave_number: {4}, count: {5}, created_at: {6}, updated_at: {7}", this.id, this.player_id, this.room_id, this.battle_id, this.wave_number, this.count, this.created_at, this.updated_at);
	}
}
