/*
 * Holds one row of the missions table in memory, with flags that decide which SQL BaseMissionsPeer
 * runs for it. Setters mark the object modified only when a value actually changes, while Hydrate
 * fills the fields from a query row and marks the object as stored and unmodified. Save runs
 * DoSave inside a transaction: it inserts an unstored object, updates a stored modified one, and
 * otherwise writes nothing. Replace upserts without checking the flags. Delete removes the row and
 * the cached Missions entry, after which Save throws until Replace succeeds. Each write method
 * opens its own connection when none is passed and closes it on both success and failure.
 */
using System;
using System.Text;

[System.Serializable]
public class BaseMissions : IEntityBase
{ 		
	/// <summary>
	/// True once the row is known to exist: after Hydrate, after a DoInsert that returned, or after
	/// Replace.
	/// </summary>
	protected bool        isInDB        = false;
	/// <summary>
	/// Raised by any setter that changes a value; cleared by Hydrate, DoSave and Replace.
	/// </summary>
	protected bool        isModified    = false;
	/// <summary>
	/// Set by Delete; while true, Save and a second Delete throw, and only Replace clears it.
	/// </summary>
	protected bool        isDeleted     = false;
	/// <summary>
	/// Reentrancy guard: while true, nested Save or Replace calls on this object return without
	/// writing.
	/// </summary>
	protected bool        isAlreadyInSave = false;

	protected ulong id;
	protected ulong mission_type;
	protected ulong mission_condition;
	protected ulong condition_value;
	protected string title;
	protected long created_at;
	protected long updated_at;
	
	
	public BaseMissions()
	{
	}
	
	
	public ulong Id()
	{
		return this.id;
	}
		
	public ulong MissionType()
	{
		return this.mission_type;
	}
		
	public ulong MissionCondition()
	{
		return this.mission_condition;
	}
		
	public ulong ConditionValue()
	{
		return this.condition_value;
	}
		
	public string Title()
	{
		// The peer binds this getter, so a null title is written as string.Empty rather than as
		// null.
		return this.title != null ? this.title : string.Empty;
	}
		
	public long CreatedAt()
	{
		return this.created_at;
	}
		
	public System.DateTime CreatedAtDateTime()
	{
		// Timestamps are milliseconds since the Unix epoch in UTC; for example, 1500 gives
		// 1970-01-01 00:00:01.500 UTC.
		return new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds(this.created_at);
	}
	
	public long UpdatedAt()
	{
		return this.updated_at;
	}
		
	public System.DateTime UpdatedAtDateTime()
	{
		return new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds(this.updated_at);
	}
	
		

	public void SetId(ulong v)
	{
		// Only a real change marks the object modified; assigning the same value leaves isModified
		// as it was, and no setter ever clears it.
		if (this.id != v)
		{
			this.isModified = true;
		}
		
		this.id = v;
	}
				
	public void SetMissionType(ulong v)
	{
		if (this.mission_type != v)
		{
			this.isModified = true;
		}
		
		this.mission_type = v;
	}
				
	public void SetMissionCondition(ulong v)
	{
		if (this.mission_condition != v)
		{
			this.isModified = true;
		}
		
		this.mission_condition = v;
	}
				
	public void SetConditionValue(ulong v)
	{
		if (this.condition_value != v)
		{
			this.isModified = true;
		}
		
		this.condition_value = v;
	}
				
	public void SetTitle(string v)
	{
		if (this.title != v)
		{
			this.isModified = true;
		}
		
		this.title = v;
	}
				
	public void SetCreatedAt(long v)
	{
		if (this.created_at != v)
		{
			this.isModified = true;
		}
		
		this.created_at = v;
	}
	
	public void SetCreatedAt(System.DateTime v)
	{
		// A DateTime of local kind is converted to UTC first.
		// The fractional milliseconds are truncated by the cast.
		TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		SetCreatedAt((long)ts.TotalMilliseconds);
	}
	
	public void SetUpdatedAt(long v)
	{
		if (this.updated_at != v)
		{
			this.isModified = true;
		}
		
		this.updated_at = v;
	}
	
	public void SetUpdatedAt(System.DateTime v)
	{
		TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		SetUpdatedAt((long)ts.TotalMilliseconds);
	}
	

	/**
	 * Declares that this object should be deleted within the database.
	 * It may later be re-saved through a call to Replace().
	 */	
	public void Delete(SQLiteConnection con = null)
	{
		// Deleting twice throws before any connection is obtained.
		if (this.isDeleted)
		{
			throw new System.Exception("This object has already been deleted.");
		}
		
		bool autocon = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			autocon = true;
		}
		
		con.BeginTransaction();
		try
		{
			// The peer begins its own transaction on this same connection, inside this one.
			BaseMissionsPeer.DoDelete(this, con);
			this.isDeleted = true;
			// Dropping the cached entry makes a later RetrieveByPK query the database instead of
			// returning this object.
			EntityCache.RemoveEntityForKey<Missions>(this.id);
			con.Commit();
		} catch (System.Exception transactionex) {
			con.RollBack();
			if (autocon)
			{
				con.Close(true);
			}
			throw transactionex;
		}
		if (autocon)
		{
			con.Close(false);
		}
	}
			

	/**
	 * Inserts or replaces this object in the database.
	 */  
	public void Replace(SQLiteConnection con = null)
	{
		bool autocon = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			autocon = true;
		}
		
		// A save of this object already in progress turns Replace into a no-op; only a connection
		// opened here is closed.
		if (this.isAlreadyInSave)
		{
			if (autocon)
			{
				con.Close(false);
			}
			return;
		}
		
		this.isAlreadyInSave = true;

		con.BeginTransaction();
		try
		{
			// INSERT OR REPLACE writes the row whether or not the id already exists, so isInDB and
			// isModified are not consulted.
			BaseMissionsPeer.DoUpsert(this, con);
			con.Commit();
		} catch (System.Exception transactionex) {
			// On failure isAlreadyInSave is cleared, so later Replace or Save calls on this object
			// still write.
			this.isAlreadyInSave = false;
			con.RollBack();
			if (autocon)
			{
				con.Close(true);
			}
			throw transactionex;
		}
		
		this.isInDB = true;
		// Clearing isDeleted is what lets a deleted object be saved again.
		this.isDeleted = false;
		this.isModified = false;
		this.isAlreadyInSave = false;
		
		if (autocon)
		{
			con.Close(false);
		}
	}
		
	/**
	 * Stores the object in the database. If the object is new,
	 * it inserts; otherwise an update is performed.
	 * 
	 * @throws     Exception
	 */	
	public void Save(SQLiteConnection con = null)
	{
		if (this.isDeleted)
		{
			throw new System.Exception("You cannot save an object that has been deleted.");
		}
		
		bool autocon = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			autocon = true;
		}
		
		// DoSave changes the flags before Commit; if Commit throws, restoring these makes a retry
		// write the row again.
		bool wasInDB = this.isInDB;
		bool wasModified = this.isModified;
		con.BeginTransaction();
		try
		{
			DoSave(con);
			con.Commit();
		} catch (System.Exception transactionex) {
			this.isAlreadyInSave = false;
			this.isInDB = wasInDB;
			this.isModified = wasModified;
			con.RollBack();
			if (autocon)
			{
				con.Close(true);
			}
			throw transactionex;
		}
		
		if (autocon)
		{
			con.Close(false);
		}
	}	
	
	protected void DoSave(SQLiteConnection con)
	{
		if (this.isAlreadyInSave)
		{
			return;
		}
		
		this.isAlreadyInSave = true;
		// If this object has been modified, then save it to the database.
		if (this.isInDB)
		{
			// A stored, unchanged object produces no SQL, yet isModified is still cleared below.
			if (this.isModified)
			{
				BaseMissionsPeer.DoUpdate(this, con);
			}
		}
		else
		{
			BaseMissionsPeer.DoInsert(this, con);
			// isInDB is set only after a successful insert. If the insert throws, the flags are
			// left as they were, and Save clears isAlreadyInSave.
			this.isInDB = true; // Now it _is_ in the database.
		}

		this.isModified = false;
		this.isAlreadyInSave = false;
	}

	/// <summary>
	/// Assigns fields directly, bypassing the setters, so loading never marks the object modified;
	/// isDeleted and isAlreadyInSave keep their values.
	/// </summary>
	public void Hydrate(SQLiteQuery qr)
	{
		this.id = (ulong)(qr.GetLongInteger("id"));
		this.mission_type = (ulong)(qr.GetLongInteger("mission_type"));
		this.mission_condition = (ulong)(qr.GetLongInteger("mission_condition"));
		this.condition_value = (ulong)(qr.GetLongInteger("condition_value"));
		this.title = qr.GetString("title");
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");

		this.isInDB = true;
		this.isModified = false;
	}

	public override string ToString()
	{
		// The raw title field is formatted, so a null title prints as empty text.
		return string.Format("id: {0}, mission_type: {1}, mission_condition: {2}, condition_value: {3}, title: {4}, created_at: {5}, updated_at: {6}",
			this.id,
			this.mission_type,
			this.mission_condition,
			this.condition_value,
			this.title,
			this.created_at,
			this.updated_at);
	}

}
