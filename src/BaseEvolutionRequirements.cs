using System;

// BaseEvolutionRequirements
public class BaseEvolutionRequirements : IEntityBase
{
	/// <summary>
	/// isInDB chooses insert versus update in DoSave; isAlreadyInSave guards against re-entering a
	/// save of the same object.
	/// </summary>
	protected bool isInDB = false;
	protected bool isModified = false;
	protected bool isDeleted = false;
	protected bool isAlreadyInSave = false;
	
	protected ulong id;
	protected ulong evolution_type_id;
	protected ulong item_id;
	protected ulong value;
	protected long created_at;
	protected long updated_at;
	
	public BaseEvolutionRequirements() {}
	
	public ulong Id() { return id; }
	public ulong EvolutionTypeId() { return evolution_type_id; }
	public ulong ItemId() { return item_id; }
	public ulong Value() { return value; }
	public long CreatedAt() { return created_at; }
	public DateTime CreatedAtDateTime() {
		// Timestamps are milliseconds since the Unix epoch in UTC; for example 86400000 gives
		// 1970-01-02 00:00 UTC.
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(created_at);
	}
	public long UpdatedAt() { return updated_at; }
	public DateTime UpdatedAtDateTime() {
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(updated_at);
	}
	
	/// <summary>
	/// Each setter flags the object modified only when the value actually changes, so setting an
	/// equal value causes no update on Save.
	/// </summary>
	public void SetId(ulong v)
	{
		if (id != v)
			isModified = true;
		id = v;
	}
	public void SetEvolutionTypeId(ulong v)
	{
		if (evolution_type_id != v)
			isModified = true;
		evolution_type_id = v;
	}
	public void SetItemId(ulong v)
	{
		if (item_id != v)
			isModified = true;
		item_id = v;
	}
	public void SetValue(ulong v)
	{
		if (value != v)
			isModified = true;
		value = v;
	}
	public void SetCreatedAt(long v)
	{
		if (created_at != v)
			isModified = true;
		created_at = v;
	}
	public void SetCreatedAt(DateTime v)
	{
		// A local-kind DateTime is converted to UTC first, so its offset is removed.
		// Fractional milliseconds are truncated by the cast.
		TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		SetCreatedAt((long)ts.TotalMilliseconds);
	}
	public void SetUpdatedAt(long v)
	{
		if (updated_at != v)
			isModified = true;
		updated_at = v;
	}
	public void SetUpdatedAt(DateTime v)
	{
		TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		SetUpdatedAt((long)ts.TotalMilliseconds);
	}

	// Deletes a row from the evolution_requirements table where the local key for EvolutionRequirements equals the
	// this EvolutionRequirements' EvolutionRequirements. The object is also frozen so that it can
	// no longer be saved.
	public void Delete(SQLiteConnection con = null)
	{
		if (isDeleted)
			throw new Exception("This object has already been deleted.");
		
		bool shouldClose = false;
		
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		con.BeginTransaction();
		
		try
		{
			BaseEvolutionRequirementsPeer.DoDelete(this, con);
			// Set before Commit, so if Commit throws the object still counts as deleted.
			isDeleted = true;
			EntityCache.RemoveEntityForKey<EvolutionRequirements>(id);
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			
			if (shouldClose)			
				con.Close(true);
			
			throw e;
		}
		
		if (shouldClose)
			con.Close();
	}
	
	// Replaces the row corresponding to this EvolutionRequirements in the database, or if it doesn't exist, creates it.
	public void Replace(SQLiteConnection con = null)
	{
		bool shouldClose = false;
		
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		// A re-entrant call during an active save does nothing except close a connection it opened
		// itself.
		if (!isAlreadyInSave)
		{
			isAlreadyInSave = true;

			con.BeginTransaction();
			try
			{
				BaseEvolutionRequirementsPeer.DoUpsert(this, con);
				con.Commit();
			}
			catch (Exception e)
			{
				isAlreadyInSave = false;
				con.RollBack();
				
				if (shouldClose)			
					con.Close(true);
				
				// isAlreadyInSave is cleared after a failure, so later Replace and DoSave calls on
				// this object can still run.
				throw e;
			}
			
			// Replace clears isDeleted, so a deleted object can be written again through Replace,
			// though not through Save.
			isInDB = true;
			isDeleted = false;
			isModified = false;
			isAlreadyInSave = false;
		}
		
		if (shouldClose)
			con.Close();
	}
	
	// Saves the object to the database
	public void Save(SQLiteConnection con = null)
	{
		if (isDeleted)
			throw new Exception("You cannot save an object that has been deleted.");
		
		bool shouldClose = false;
		
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();	
			shouldClose = true;
		}
		
		bool wasInDB = isInDB;
		bool wasModified = isModified;
		con.BeginTransaction();
		try
		{
			DoSave(con);
			con.Commit();
		}
		catch (Exception e)
		{
			isAlreadyInSave = false;
			isInDB = wasInDB;
			isModified = wasModified;
			con.RollBack();
			if (shouldClose)
				con.Close(true);
			
			throw e;
		}
		
		if (shouldClose)
			con.Close();
	}
	
	protected void DoSave(SQLiteConnection con)
	{
		if (!isAlreadyInSave)
		{
			isAlreadyInSave = true;

			// A stored, unmodified object causes no database write.
			if (isInDB)
			{
				if (isModified)
					BaseEvolutionRequirementsPeer.DoUpdate(this, con);
			}
			else
			{
				BaseEvolutionRequirementsPeer.DoInsert(this, con);
				isInDB = true;
			}
			
			// Not reached when the peer call throws; Save then clears isAlreadyInSave so later
			// saves of this object still write.
			isModified = false;
			isAlreadyInSave = false;
		}
	}
	
	public void Hydrate(SQLiteQuery qr)
	{
		// Columns read as signed 64-bit values are cast to ulong, so a negative stored value wraps
		// to a very large number.
		id = (ulong)qr.GetLongInteger("id");
		evolution_type_id = (ulong)qr.GetLongInteger("evolution_type_id");
		item_id = (ulong)qr.GetLongInteger("item_id");
		value = (ulong)qr.GetLongInteger("value");
		created_at = qr.GetLongInteger("created_at");
		updated_at = qr.GetLongInteger("updated_at");
		
		isInDB = true;
		isModified = false;
	}

	public override string ToString() {
		return string.Format("id: {0}, evolution_type_id: {1}, item_id: {2}, value: {3}, created_at: {4}, updated_at: {5}",
				id, evolution_type_id, item_id, value, created_at, updated_at);
	}
}
