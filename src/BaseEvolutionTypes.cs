using System;

// BaseEvolutionTypes
public class BaseEvolutionTypes : IEntityBase
{
	/// <summary>
	/// isModified decides whether a stored object is written; isAlreadyInSave blocks re-entrant
	/// saves.
	/// </summary>
	protected bool isInDB = false;
	protected bool isModified = false;
	protected bool isDeleted = false;
	protected bool isAlreadyInSave = false;
	
	protected ulong id;
	protected ulong gold;
	protected long created_at;
	protected long updated_at;
	
	public BaseEvolutionTypes() {}
	
	public ulong Id() { return id; }
	public ulong Gold() { return gold; }
	public long CreatedAt() { return created_at; }
	public DateTime CreatedAtDateTime() {
		// Millisecond Unix time in UTC; for example 1000 gives 1970-01-01 00:00:01 UTC.
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(created_at);
	}
	public long UpdatedAt() { return updated_at; }
	public DateTime UpdatedAtDateTime() {
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(updated_at);
	}
	
	public void SetId(ulong v)
	{
		if (id != v)
			isModified = true;
		id = v;
	}
	public void SetGold(ulong v)
	{
		if (gold != v)
			isModified = true;
		gold = v;
	}
	public void SetCreatedAt(long v)
	{
		if (created_at != v)
			isModified = true;
		created_at = v;
	}
	public void SetCreatedAt(DateTime v)
	{
		// A local time is converted to UTC first; an unspecified one is taken as UTC. Sub-millisecond
		// precision is dropped by the cast.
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

	// Deletes a row from the evolution_types table where the local key for EvolutionTypes equals the
	// this EvolutionTypes' EvolutionTypes. The object is also frozen so that it can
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
			BaseEvolutionTypesPeer.DoDelete(this, con);
			// Marked deleted before Commit, so a commit failure still leaves the object frozen
			// against Save.
			isDeleted = true;
			EntityCache.RemoveEntityForKey<EvolutionTypes>(id);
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
	
	// Replaces the row corresponding to this EvolutionTypes in the database, or if it doesn't exist, creates it.
	public void Replace(SQLiteConnection con = null)
	{
		bool shouldClose = false;
		
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		// Skipped while a save of this object is in progress.
		if (!isAlreadyInSave)
		{
			isAlreadyInSave = true;

			con.BeginTransaction();
			try
			{
				BaseEvolutionTypesPeer.DoUpsert(this, con);
				con.Commit();
			}
			catch (Exception e)
			{
				isAlreadyInSave = false;
				con.RollBack();
				
				if (shouldClose)			
					con.Close(true);
				
				// isAlreadyInSave is cleared after a failure, so later saves of this object can
				// still run.
				throw e;
			}
			
			isInDB = true;
			// Replace revives a deleted object by clearing isDeleted.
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

			if (isInDB)
			{
				if (isModified)
					BaseEvolutionTypesPeer.DoUpdate(this, con);
			}
			else
			{
				// A new object is always inserted even when unmodified; a failing insert leaves
				// isInDB false.
				BaseEvolutionTypesPeer.DoInsert(this, con);
				isInDB = true;
			}
			
			isModified = false;
			isAlreadyInSave = false;
		}
	}
	
	public void Hydrate(SQLiteQuery qr)
	{
		id = (ulong)qr.GetLongInteger("id");
		// Stored signed values are reinterpreted as ulong, so a negative gold value wraps.
		gold = (ulong)qr.GetLongInteger("gold");
		created_at = qr.GetLongInteger("created_at");
		updated_at = qr.GetLongInteger("updated_at");
		
		isInDB = true;
		isModified = false;
	}

	public override string ToString() {
		return string.Format("id: {0}, gold: {1}, created_at: {2}, updated_at: {3}",
				id, gold, created_at, updated_at);
	}
}
