/*
 * Represents one database row of optional equipment as an object with change-tracking flags,
 * persisted through BaseOptionalEquipmentsPeer. Changing a field through a setter marks the object
 * modified, while Hydrate loads a row and marks it stored and clean. Save inserts when the object
 * is not yet stored, updates when it is stored and modified, and otherwise only clears the
 * modified flag. Replace always upserts and also revives a deleted object. The stock equipment id
 * is the one nullable column, held as null when the row has no value. Write methods either join a
 * connection the caller passes or open and close their own.
 */
using System;

[System.Serializable]
public class BaseOptionalEquipments : IEntityBase
{ 		
	protected bool        isInDB        = false;
	protected bool        isModified    = false;
	protected bool        isDeleted     = false;
	protected bool        isAlreadyInSave = false;

	protected ulong id;
	protected ulong player_id;
	/// <summary>
	/// The only nullable field: null means the column had no value, which is distinct from 0.
	/// </summary>
	protected Nullable<ulong> stock_equipment_id;
	protected ulong equipment_type;
	protected ulong number;
	protected long created_at;
	protected long updated_at;
	
	
	public BaseOptionalEquipments()
	{
	}
	
	
	public ulong Id()
	{
		return this.id;
	}
		
	public ulong PlayerId()
	{
		return this.player_id;
	}
		
	public Nullable<ulong> StockEquipmentId()
	{
		return this.stock_equipment_id;
	}
		
	public ulong EquipmentType()
	{
		return this.equipment_type;
	}
		
	public ulong Number()
	{
		return this.number;
	}
		
	public long CreatedAt()
	{
		return this.created_at;
	}
		
	public System.DateTime CreatedAtDateTime()
	{
		// Both timestamps count milliseconds from 1970-01-01 UTC; a created_at of 60000 gives
		// 00:01:00 on that day.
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
		// isModified is raised only on an actual change and never lowered by setters, so setting a
		// value back does not undo it.
		if (this.id != v)
		{
			this.isModified = true;
		}
		
		this.id = v;
	}
				
	public void SetPlayerId(ulong v)
	{
		if (this.player_id != v)
		{
			this.isModified = true;
		}
		
		this.player_id = v;
	}
				
	public void SetStockEquipmentId(Nullable<ulong> v)
	{
		// Lifted comparison: null against 0 counts as a change, as does any value against null.
		if (this.stock_equipment_id != v)
		{
			this.isModified = true;
		}
		
		this.stock_equipment_id = v;
	}
				
	public void SetEquipmentType(ulong v)
	{
		if (this.equipment_type != v)
		{
			this.isModified = true;
		}
		
		this.equipment_type = v;
	}
				
	public void SetNumber(ulong v)
	{
		if (this.number != v)
		{
			this.isModified = true;
		}
		
		this.number = v;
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
		// Local DateTime values are converted to UTC before the subtraction; unspecified ones are taken as UTC.
		// The cast drops sub-millisecond fractions.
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
		// A second Delete throws without touching the database.
		if (this.isDeleted)
		{
			throw new System.Exception("This object has already been deleted.");
		}
		
		bool autocon = false;
		// Without a caller's connection, one is obtained here and closed on every exit path.
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			autocon = true;
		}
		
		con.BeginTransaction();
		try
		{
			BaseOptionalEquipmentsPeer.DoDelete(this, con);
			this.isDeleted = true;
			// Removing the cached OptionalEquipments entry keeps key lookups from returning this
			// deleted object.
			EntityCache.RemoveEntityForKey<OptionalEquipments>(this.id);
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
		
		// A save already running for this object makes Replace return at once.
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
			// Upserts by id regardless of isInDB or isModified.
			BaseOptionalEquipmentsPeer.DoUpsert(this, con);
			con.Commit();
		} catch (System.Exception transactionex) {
			// After a failure isAlreadyInSave is cleared, so later Save or Replace calls on this
			// object run normally.
			this.isAlreadyInSave = false;
			con.RollBack();
			if (autocon)
			{
				con.Close(true);
			}
			throw transactionex;
		}
		
		this.isInDB = true;
		// This is the only path back from Delete; Save throws while isDeleted is set.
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
		
		// The flags are snapshotted because DoSave changes them before Commit; if Commit fails,
		// they are restored so a retry writes again.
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
		// Guards against re-entering a save of the same object.
		if (this.isAlreadyInSave)
		{
			return;
		}
		
		this.isAlreadyInSave = true;
		// If this object has been modified, then save it to the database.
		if (this.isInDB)
		{
			// Stored and unmodified: no UPDATE runs, and the flags below are still reset.
			if (this.isModified)
			{
				BaseOptionalEquipmentsPeer.DoUpdate(this, con);
			}
		}
		else
		{
			BaseOptionalEquipmentsPeer.DoInsert(this, con);
			// Set only after DoInsert returns, so an insert that throws leaves isInDB false.
			this.isInDB = true; // Now it _is_ in the database.
		}

		this.isModified = false;
		this.isAlreadyInSave = false;
	}

	/// <summary>
	/// Loads straight into the fields without setters, leaving isModified false and isDeleted and
	/// isAlreadyInSave unchanged.
	/// </summary>
	public void Hydrate(SQLiteQuery qr)
	{
		this.id = (ulong)(qr.GetLongInteger("id"));
		this.player_id = (ulong)(qr.GetLongInteger("player_id"));
		// GetNullableLongInteger can return null, and the cast to ulong? keeps a null as null.
		this.stock_equipment_id = (ulong?)(qr.GetNullableLongInteger("stock_equipment_id"));
		this.equipment_type = (ulong)(qr.GetLongInteger("equipment_type"));
		this.number = (ulong)(qr.GetLongInteger("number"));
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");

		this.isInDB = true;
		this.isModified = false;
	}

	public override string ToString()
	{
		// Formats the raw fields; a null stock equipment id appears as empty text.
		return string.Format("id: {0}, player_id: {1}, stock_equipment_id: {2}, equipment_type: {3}, number: {4}, created_at: {5}, updated_at: {6}",
			this.id,
			this.player_id,
			this.stock_equipment_id,
			this.equipment_type,
			this.number,
			this.created_at,
			this.updated_at);
	}

}
