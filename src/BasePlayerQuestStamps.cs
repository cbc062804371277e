/*
 * Holds one player_quest_stamps row in memory and tracks its save state with four flags. Setters
 * set isModified only when a value actually changes, and Hydrate fills the fields from a query row
 * and marks the object as stored and unmodified. Save inserts or updates through
 * BasePlayerQuestStampsPeer depending on isInDB and isModified, while Replace always upserts.
 * Delete removes the row and its EntityCache entry, and isAlreadyInSave stops a write already
 * under way on this object from starting a second one.
 */
using UnityEngine;
using System;


/// <summary>
/// XMLファイルから自動生成された抽象的なクラスです。直接XMLを編集する場合は、生成後に再度カスタマイズが必要です。
/// </summary>
public class BasePlayerQuestStamps : IEntityBase {
	// boolean to see if this situation is really in existence
	protected bool isInDB;
	/// <summary>
	/// Set by the setters when a field value changes, and cleared by a successful save or by
	/// Hydrate.
	/// </summary>
	protected bool isModified;
	// boolean to see if this situation got deleted
	protected bool isDeleted;
	
	/// <summary>
	/// True while DoSave or Replace is writing, so a nested call on the same object writes nothing.
	/// </summary>
	protected bool isAlreadyInSave;
	
	// member variables
	protected ulong id;
	protected ulong player_id;
	protected ulong quest_id;
	protected ulong count;
	/// <summary>
	/// Timestamps are milliseconds since 1970-01-01 UTC.
	/// </summary>
	protected long created_at;
	protected long updated_at;
	
	public BasePlayerQuestStamps() {}

	// setter and getter for each member variable
	public ulong Id() {
		return id;
	}

	public ulong PlayerId() {
		return player_id;
	}

	public ulong QuestId() {
		return quest_id;
	}

	public ulong Count() {
		return count;
	}

	public long CreatedAt() {
		return created_at;
	}

	public DateTime CreatedAtDateTime() {
		// Example: a created_at of 86400000 gives 1970-01-02 00:00 UTC.
		return new DateTime(1970,1,1,0,0,0,System.DateTimeKind.Utc).AddMilliseconds(created_at);
	}

	public long UpdatedAt() {
		return updated_at;
	}

	public DateTime UpdatedAtDateTime() {
		return new DateTime(1970,1,1,0,0,0,System.DateTimeKind.Utc).AddMilliseconds(updated_at);
	}



	
	public void SetId(ulong v) {
		// Setting the same value leaves isModified alone, so an unchanged value does not make Save
		// issue an UPDATE.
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


	public void SetQuestId(ulong v) {
		if (this.quest_id != v) {
			this.isModified = true;
		}
		this.quest_id = v;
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
		// Converts to epoch milliseconds with fractions dropped; a DateTime of Local kind is
		// converted to UTC first, one of Unspecified kind is subtracted as is.
		TimeSpan ts = (v.Kind == System.DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970,1,1,0,0,0,0,System.DateTimeKind.Utc);
		this.SetCreatedAt((long)ts.TotalMilliseconds);
	}


	public void SetUpdatedAt(long v) {
		if (this.updated_at != v) {
			this.isModified = true;
		}
		this.updated_at = v;
	}

	public void SetUpdatedAt(DateTime v) {
		// Uses the same conversion as SetCreatedAt(DateTime); for example, 1970-01-01 00:00:01.5
		// UTC stores 1500.
		TimeSpan ts = (v.Kind == System.DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970,1,1,0,0,0,0,System.DateTimeKind.Utc);
		this.SetUpdatedAt((long)ts.TotalMilliseconds);
	}


	

	/**
	 * Delete this object from the repository
	 */
	public void Delete(SQLiteConnection con = null)
	{
		// A second Delete on the same object throws instead of issuing another DELETE.
		if (this.isDeleted) {
			throw new Exception("This object has already been deleted.");
		}
		bool shouldClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		con.BeginTransaction();
		try {
			BasePlayerQuestStampsPeer.DoDelete(this, con);
			this.isDeleted = true;
			// The cached object is removed so that RetrieveByPK reloads from the table instead of
			// returning it.
			EntityCache.RemoveEntityForKey<PlayerQuestStamps>(this.id);
			con.Commit();
			
		} catch (Exception e) {
			con.RollBack();
			if (shouldClose) {
				con.Close(true);
			}
			throw e;
		}


		if (shouldClose) {
			con.Close();
		}
	}

	/**
	 * Replace this object to the repository
	 */
	public void Replace(SQLiteConnection con = null)
	{
		bool shouldClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		// When a write on this object is already under way, Replace skips the write and only
		// closes the connection it opened.
		if (!this.isAlreadyInSave) {
		
			this.isAlreadyInSave = true;
			con.BeginTransaction();
			try {
				// Upserts regardless of isInDB and isModified, unlike Save.
				BasePlayerQuestStampsPeer.DoUpsert(this, con);
				
				con.Commit();
			
			} catch (Exception e) {
				con.RollBack();
				this.isAlreadyInSave = false;
				if (shouldClose) {
					con.Close(true);
				}
				// On failure isAlreadyInSave is cleared, so later Replace and DoSave calls on this
				// object can write again.
				throw e;
			}
	
			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			
			this.isAlreadyInSave = false;
		}

		if (shouldClose) {
			con.Close();
		}
	}
	
	/**
	 * Save this object to the repository
	 */
	public void Save(SQLiteConnection con = null)
	{
		if (this.isDeleted) {
			throw new Exception("You cannot save an object that has been deleted.");
		}
		bool shouldClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		// The flags are saved so that a failed write leaves the object in its earlier state, and a
		// retry repeats the same insert or update.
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
			if (shouldClose) {
				con.Close(true);
			}
			throw e;
		}

		if (shouldClose) {
			con.Close();
		}
	}

	/// 実際にインサートかアップデートのSQLを実行する。
	protected void DoSave(SQLiteConnection con)
	{
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
			try {
			// An object that is already stored and unchanged causes no SQL at all. An object that
			// is not stored gets an INSERT, after which isInDB is set so the next Save issues an
			// UPDATE.
			if (this.isInDB) {
				if (this.isModified) {
					BasePlayerQuestStampsPeer.DoUpdate(this, con);
				}
				

			} else {
				BasePlayerQuestStampsPeer.DoInsert(this, con);
				this.isInDB = true;
			}
			} finally {
				// The finally block clears the guard even when the peer call throws, so the object
				// can be saved again.
				this.isAlreadyInSave = false;
			}
			this.isModified = false;
		}
	}

	public void Hydrate(SQLiteQuery qr)
	{
		// Columns are read as signed 64-bit values and cast to ulong.
		this.id = (ulong)qr.GetLongInteger("id");
		this.player_id = (ulong)qr.GetLongInteger("player_id");
		this.quest_id = (ulong)qr.GetLongInteger("quest_id");
		this.count = (ulong)qr.GetLongInteger("count");
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");
		
		// A hydrated object counts as stored and clean, so calling Save on it without changes
		// writes nothing. isDeleted is left untouched.
		this.isInDB = true;
		this.isModified = false;
	}

	public override string ToString()
	{
		return string.Format("id: {0}, player_id: {1}, quest_id: {2}, count: {3}, created_at: {4}, updated_at: {5}", id, player_id, quest_id, count, created_at, updated_at);
	}
}
