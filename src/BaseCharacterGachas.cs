using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// A row of character_gachas, plus flags that record whether it is stored, changed or deleted.
/// Save, Replace and Delete read these flags to choose which statement to run.
/// </summary>
public class BaseCharacterGachas : IEntityBase {

	// for internal use, keep track of modified columns, so we can update objects
	// update only what's needed & already persisted!
	protected bool isInDB = false;
	protected bool isModified = false;
	protected bool isDeleted = false;
	protected bool isAlreadyInSave = false;

	protected UInt64 id;
	protected UInt64 gacha_id;
	protected UInt64 gacha_group;
	protected UInt64 character_id;
	protected Int64 created_at;
	protected Int64 updated_at;

	public BaseCharacterGachas() {
	}

	public UInt64 Id() {
		return id; 
	}

	public UInt64 GachaId() {
		return gacha_id; 
	}

	public UInt64 GachaGroup() {
		return gacha_group; 
	}

	public UInt64 CharacterId() {
		return character_id; 
	}

	public Int64 CreatedAt() {
		return created_at; 
	}

	public DateTime CreatedAtDateTime() {
		// created_at holds milliseconds since the Unix epoch in UTC. For example, 60000 gives
		// 1970-01-01 00:01:00 UTC.
		DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(created_at);
		return dt;
	}

	public Int64 UpdatedAt() {
		return updated_at; 
	}

	public DateTime UpdatedAtDateTime() {
		DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(updated_at);
		return dt;
	}

	/// <summary>
	/// Setters mark the object modified only on a real change. Repeating a value causes no UPDATE
	/// on the next Save.
	/// </summary>
	public void SetId(UInt64 v) { 
		if (this.id != v) { 
			this.isModified = true; 
		} 

		this.id = v; 
	} 

	public void SetGachaId(UInt64 v) { 
		if (this.gacha_id != v) { 
			this.isModified = true; 
		} 

		this.gacha_id = v; 
	} 

	public void SetGachaGroup(UInt64 v) { 
		if (this.gacha_group != v) { 
			this.isModified = true; 
		} 

		this.gacha_group = v; 
	} 

	public void SetCharacterId(UInt64 v) { 
		if (this.character_id != v) { 
			this.isModified = true; 
		} 

		this.character_id = v; 
	} 

	public void SetCreatedAt(Int64 v) { 
		if (this.created_at != v) { 
			this.isModified = true; 
		} 

		this.created_at = v; 
	} 
	/// <summary>
	/// The cast truncates sub-millisecond parts. A time 0.9999 s after the epoch stores 999.
	/// A local time is converted to UTC first; an unspecified one is stored as if it were UTC.
	/// </summary>
	public void SetCreatedAt(DateTime v) { 
		TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		this.SetCreatedAt((Int64)ts.TotalMilliseconds);
	} 

	public void SetUpdatedAt(Int64 v) { 
		if (this.updated_at != v) { 
			this.isModified = true; 
		} 

		this.updated_at = v; 
	} 
	public void SetUpdatedAt(DateTime v) { 
		TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		this.SetUpdatedAt((Int64)ts.TotalMilliseconds);
	} 
	
	/// <summary>
	/// Deletes the row inside a transaction. A second call on the same object throws before any
	/// database work.
	/// </summary>
	public void Delete(SQLiteConnection con = null) {
		// if this object has already been deleted...
		// throw exception which says object has been deleted
		if (this.isDeleted) {
			throw new Exception("This object has already been deleted.");
		}

		var localCon = false;

		if (con == null) {
			// if no connection object is available then get a Connection 
			// and remember to close it
			localCon = true;
			con = DataBaseManager.Instance.GetConnection();
		} 

		// make sure to start a transaction
		con.BeginTransaction();

		// now try to create the query and execute it...
		try {
			BaseCharacterGachasPeer.DoDelete(this, con);

			// we only flag it deleted after it has been deleted from database
			this.isDeleted = true;
			EntityCache.RemoveEntityForKey<CharacterGachas>(this.id);
		
			// commit the transaction
			con.Commit();
		} catch (Exception e) {
			// rollback the transaction
			con.RollBack();
			if (localCon) {
				// you need to close the connection with rollback so the table unlock
				con.Close(true);
			}
			
			// re-throw exception to Manager
			throw e;
		}
		if (localCon) {
			con.Close();
		}
	}

	/// <summary>
	/// Writes with INSERT OR REPLACE regardless of isInDB, then marks the object stored and
	/// unmodified. A call made while a write is already running only closes its own connection.
	/// </summary>
	public void Replace(SQLiteConnection con = null) {
		var localCon = false;

		if (con == null) {
			// if no connection object is available then get a Connection 
			// and remember to close it
			localCon = true;
			con = DataBaseManager.Instance.GetConnection();
		} 

		if (!this.isAlreadyInSave) { 
			this.isAlreadyInSave = true;

			// make sure to start a transaction
			con.BeginTransaction();

			// now try to create the query and execute it...
			try {
				BaseCharacterGachasPeer.DoUpsert(this, con);

				// commit the transaction
				con.Commit();
			} catch (Exception e) {
				this.isAlreadyInSave = false;
				// rollback the transaction
				con.RollBack();
				if (localCon) {
					// you need to close the connection with rollback so the table unlock
					con.Close(force : true);
				}
			
				// re-throw exception to Manager
				throw e;
			}
			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			this.isAlreadyInSave = false;
		}

		if (localCon) {
			// if this method owns the connection, close it...
			con.Close();
		}
	}

	/// <summary>
	/// Inserts an unstored object, updates a stored and modified one, and otherwise writes nothing.
	/// A deleted object throws.
	/// </summary>
	public void Save(SQLiteConnection con = null) {
		// if a deleted object gets saved, throw an exception
		if (this.isDeleted) {
			throw new Exception("You cannot save an object that has been deleted.");
		}
		
		var localCon = false;

		if (con == null) {
			localCon = true;
			// if no connection object is available then get a Connection 
			// and remember to close it
			con = DataBaseManager.Instance.GetConnection();
		} 

		var wasInDB = this.isInDB;
		var wasModified = this.isModified;
		// make sure to start a transaction
		con.BeginTransaction();
				
		// now try to create the query and execute it...
		 
		try {
			// save a main object including any other objects it may store within
			DoSave(con);

			// commit the transaction
			con.Commit();
		} catch (Exception e) {
			this.isAlreadyInSave = false;
			this.isInDB = wasInDB;
			this.isModified = wasModified;
			// rollback the transaction
			con.RollBack();
			if (localCon) {
				// you need to close the connection with rollback so the table unlock
				con.Close(force : true);
			}
			// re-throw exception to Manager
			throw e;
		}
		if (localCon) {
			// if this method owns the connection, close it...
			con.Close();
		}
	} // save

	// save here
	protected void DoSave(SQLiteConnection con)
	{

		// The guard keeps a nested call from writing the object a second time.
		if (!isAlreadyInSave) {
			isAlreadyInSave = true;
			if (isInDB) {
				if (isModified) {
					BaseCharacterGachasPeer.DoUpdate(this, con);
				}
			} else {
				BaseCharacterGachasPeer.DoInsert(this, con);
				isInDB = true;
			}
			// This is cleared on every path, even when a stored, unmodified object ran no
			// statement.
			isModified = false;
			isAlreadyInSave = false;
		}
	}

	/// <summary>
	/// Sets fields straight from the current row, bypassing the setters, so the object reads as
	/// stored and unmodified.
	/// </summary>
	public void Hydrate(SQLiteQuery qr) {
		this.id = (UInt64)qr.GetLongInteger("id");
		this.gacha_id = (UInt64)qr.GetLongInteger("gacha_id");
		this.gacha_group = (UInt64)qr.GetLongInteger("gacha_group");
		this.character_id = (UInt64)qr.GetLongInteger("character_id");
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");
        this.isInDB = true;
		this.isModified = false;
	} // hydrate()

	public override string ToString() {
		return
			"id" + ": " + id + ", " + 
			"gacha_id" + ": " + gacha_id + ", " + 
			"gacha_group" + ": " + gacha_group + ", " + 
			"character_id" + ": " + character_id + ", " + 
			"created_at" + ": " + created_at + ", " + 
			"updated_at" + ": " + updated_at
		;
	}

} // BaseCharacterGachas
