/*
 * Holds one row of the gambits table in memory and tracks whether it is stored, changed, deleted
 * or in the middle of a save. The setters mark the object modified only when a value changes, and
 * Hydrate fills it from a query row and marks it stored and clean. Save writes through
 * BaseGambitsPeer, inserting if the row is not stored and updating only if it was modified.
 * Replace upserts, and Delete removes the row and the cached Gambits entry. Each runs inside a
 * transaction on the given connection or on one it opens.
 */
using System;
using UnityEngine;


public class BaseGambits : IEntityBase {
	/// <summary>
	/// isInDB decides between insert and update in DoSave; Hydrate and successful saves set it.
	/// </summary>
	protected bool isInDB = false;
	/// <summary>
	/// Set by any setter whose value differs; cleared by Hydrate and by successful saves.
	/// </summary>
	protected bool isModified = false;
	/// <summary>
	/// Once Delete sets this, Save and Delete throw; only Replace clears it.
	/// </summary>
	protected bool isDeleted = false;
	/// <summary>
	/// Guards DoSave and Replace against running again while one is already in progress.
	/// </summary>
	protected bool isAlreadyInSave = false;
	
	protected ulong id;
	protected ulong? category;
	protected ulong priority;
	protected ulong condition_id;
	protected ulong condition_value;
	protected long max_count;
	protected ulong rate;
	protected ulong skill_id;
	protected ulong skill_level;
	/// <summary>
	/// Milliseconds since the Unix epoch in UTC, as the DateTime accessors and setters read and
	/// write it.
	/// </summary>
	protected long created_at;
	protected long updated_at;
	

	
	public BaseGambits() {}

	public ulong Id() { return this.id; }
	
	public ulong? Category() { return this.category; }
	
	public ulong Priority() { return this.priority; }
	
	public ulong ConditionId() { return this.condition_id; }
	
	public ulong ConditionValue() { return this.condition_value; }
	
	public long MaxCount() { return this.max_count; }
	
	public ulong Rate() { return this.rate; }
	
	public ulong SkillId() { return this.skill_id; }
	
	public ulong SkillLevel() { return this.skill_level; }
	
	public long CreatedAt() { return this.created_at; }
	public DateTime CreatedAtDateTime() {
		// Example: created_at 1500 gives 1.5 seconds after the epoch, in UTC.
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(created_at);
	}

	public long UpdatedAt() { return this.updated_at; }
	public DateTime UpdatedAtDateTime() {
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(updated_at);
	}

	

	
	// Mutators
	public void SetId(ulong v) {
		// Setting the same value leaves isModified as it was, so a setter never clears the flag.
		if(this.id != v) this.isModified = true;
		this.id = v;
	}
	
	public void SetCategory(ulong? v) {
		if(this.category != v) this.isModified = true;
		this.category = v;
	}
	
	public void SetPriority(ulong v) {
		if(this.priority != v) this.isModified = true;
		this.priority = v;
	}
	
	public void SetConditionId(ulong v) {
		if(this.condition_id != v) this.isModified = true;
		this.condition_id = v;
	}
	
	public void SetConditionValue(ulong v) {
		if(this.condition_value != v) this.isModified = true;
		this.condition_value = v;
	}
	
	public void SetMaxCount(long v) {
		if(this.max_count != v) this.isModified = true;
		this.max_count = v;
	}
	
	public void SetRate(ulong v) {
		if(this.rate != v) this.isModified = true;
		this.rate = v;
	}
	
	public void SetSkillId(ulong v) {
		if(this.skill_id != v) this.isModified = true;
		this.skill_id = v;
	}
	
	public void SetSkillLevel(ulong v) {
		if(this.skill_level != v) this.isModified = true;
		this.skill_level = v;
	}
	
	public void SetCreatedAt(long v) {
		if(this.created_at != v) this.isModified = true;
		this.created_at = v;
	}
	public void SetCreatedAt(DateTime v) {
		// The cast drops fractional milliseconds. A Local DateTime is converted to UTC first.
		TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - (new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		this.SetCreatedAt((long)ts.TotalMilliseconds);
	}

	
	public void SetUpdatedAt(long v) {
		if(this.updated_at != v) this.isModified = true;
		this.updated_at = v;
	}
	public void SetUpdatedAt(DateTime v) {
		TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - (new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		this.SetUpdatedAt((long)ts.TotalMilliseconds);
	}


	
	public void Delete(SQLiteConnection con = null) {
		if(this.isDeleted) throw new Exception("This object has already been deleted.");
		
		bool conIsMine = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection();
			conIsMine = true;
		}
		
		con.BeginTransaction();
		try {
			BaseGambitsPeer.DoDelete(this, con);
			
			this.isDeleted = true;
			// Removing the cache entry means RetrieveByPK stops returning this instance.
			EntityCache.RemoveEntityForKey<Gambits>(this.id);
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			if(conIsMine) {
				con.Close(true);
			}
			throw e;
		}
		if(conIsMine) {
			con.Close();
		}
	}
	
	public void Replace(SQLiteConnection con = null) {
		bool conIsMine = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection();
			conIsMine = true;
		}

		// Replace upserts regardless of isInDB or isModified and does not check isDeleted. On
		// success it resets the flags, so a deleted object can be saved again. If a save is
		// already running on this object, it writes nothing.
		if(!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;

			// This one cannot use base's DoSave, due to errors that
			// might occur within conflict handlers.
			// Save the main object
			con.BeginTransaction();
			try {
				BaseGambitsPeer.DoUpsert(this, con);
				con.Commit();
			} catch (Exception e) {
				con.RollBack();
				// On failure isAlreadyInSave is cleared so that later saves are not skipped; the
				// other flags keep their old values.
				this.isAlreadyInSave = false;
				if(conIsMine) {
					con.Close(true);
				}
				throw e;
			}

			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			this.isAlreadyInSave = false;
		}


		if(conIsMine) {
			con.Close();
		}
		
	}
	
	
	public void Save(SQLiteConnection con = null) {
		if(this.isDeleted)
			throw new Exception("You cannot save an object that has been deleted.");
		
		bool conIsMine = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection();
			conIsMine = true;
		}
		
		// The flags are saved first because DoSave may set isInDB and clear isModified before
		// Commit fails. Restoring them keeps the object matching the rolled-back table.
		bool wasInDB = this.isInDB;
		bool wasModified = this.isModified;
		con.BeginTransaction();
		try {
			this.DoSave(con);			
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			this.isInDB = wasInDB;
			this.isModified = wasModified;
			if(conIsMine) {
				con.Close(true);
			}
			throw e;
		}
		if(conIsMine) {
			con.Close();
		}
	}
	
	protected void DoSave(SQLiteConnection con) {
		if(!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
			
			try {
				// A stored, unmodified object writes nothing. The finally clears the guard even
				// when the peer call throws.
				if(this.isInDB) {
					if(this.isModified) {
						BaseGambitsPeer.DoUpdate(this, con);
					}
				} else {
					BaseGambitsPeer.DoInsert(this, con);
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
		{
			long? val = qr.GetNullableLongInteger("category");
			// A NULL category stays null instead of becoming 0.
			this.category = val != null ? (ulong?)val : null;
		}
		this.priority = (ulong)qr.GetLongInteger("priority");
		this.condition_id = (ulong)qr.GetLongInteger("condition_id");
		this.condition_value = (ulong)qr.GetLongInteger("condition_value");
		this.max_count = qr.GetLongInteger("max_count");
		this.rate = (ulong)qr.GetLongInteger("rate");
		this.skill_id = (ulong)qr.GetLongInteger("skill_id");
		this.skill_level = (ulong)qr.GetLongInteger("skill_level");
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");

		// Marking the object stored and clean makes a later Save write nothing unless a setter
		// changes a value.
		this.isInDB = true;
		this.isModified = false;
	}
	
	public override string ToString() {
		// A null category formats as an empty string.
		return string.Format("id: {0}, category: {1}, priority: {2}, condition_id: {3}, condition_value: {4}, max_count: {5}, rate: {6}, skill_id: {7}, skill_level: {8}, created_at: {9}, updated_at: {10}",
			this.id, this.category, this.priority, this.condition_id, this.condition_value, this.max_count, this.rate, this.skill_id, this.skill_level, this.created_at, this.updated_at);
	}
}
