using System;
/// <summary>
/// In-memory copy of one item_evolution_requirements row. The flags isInDB, isModified and
/// isDeleted decide whether Save inserts, updates or does nothing.
/// </summary>
public class BaseItemEvolutionRequirements : IEntityBase
{
	public BaseItemEvolutionRequirements ()
	{
	}


	/// <summary>
	/// Whether this instance is stored in the database.
	/// </summary>
	protected bool isInDB;
	/// <summary>
	/// Determines whether this instance is modified.
	/// Allows save to bypass
	/// </summary>
	/// <returns><c>true</c> if this instance is modified; otherwise, <c>false</c>.</returns>
	protected bool isModified;

	/// <summary>
	/// Has the object been deleted. Saves from happening
	/// </summary>
	protected bool isDeleted;

	/// <summary>
	/// Is Already In Save - prevents recusive save calls
	/// </summary>
	protected bool isAlreadyInSave;

	/// <summary>
	/// Unsigned columns are stored as SQLite signed 64-bit integers, and Hydrate casts them back to
	/// ulong.
	/// </summary>
	protected ulong id;
	protected ulong item_id;
	protected ulong source_item_id;
	protected ulong count;
	/// <summary>
	/// Timestamps are milliseconds since the Unix epoch in UTC.
	/// </summary>
	protected long created_at;
	protected long updated_at;

	public ulong Id()
	{
	  	return id;
	}
	
	public ulong ItemId()
	{
	  	return item_id;
	}
	
	public ulong SourceItemId()
	{
	  	return source_item_id;
	}
	
	public ulong Count()
	{
	  	return count;
	}
	
	public long CreatedAt()
	{
	  	return created_at;
	}

    public DateTime CreatedAtDateTime ()
    {
        // For example, created_at = 86400000 gives 1970-01-02 00:00 UTC.
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(created_at);
    }
	
	public long UpdatedAt()
	{
	  	return updated_at;
	}

    public DateTime UpdatedAtDateTime ()
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(updated_at);
    }
	
	/// <summary>
	/// The modified flag is set only when the value actually changes. Setting the same value keeps
	/// a loaded object clean, so Save skips the update.
	/// </summary>
	public void SetId( ulong val)
	{
		if( id != val)
		{
	    		isModified = true;
		}
		id = val;
	}
	
	public void SetItemId( ulong val)
	{
		if( item_id != val)
		{
	    		isModified = true;
		}
		item_id = val;
	}
	
	public void SetSourceItemId( ulong val)
	{
		if( source_item_id != val)
		{
	    		isModified = true;
		}
		source_item_id = val;
	}
	
	public void SetCount( ulong val)
	{
		if( count != val)
		{
	    		isModified = true;
		}
		count = val;
	}
	
	public void SetCreatedAt(long val)
	{
		if( created_at != val)
		{
	    		isModified = true;
		}
		created_at = val;
	}

	public void SetCreatedAt(DateTime val)
	{
		// A DateTime whose Kind is Local is converted to UTC first. The cast to long drops
		// fractions of a millisecond.
		TimeSpan ts = (val.Kind == DateTimeKind.Local ? val.ToUniversalTime() : val) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		SetCreatedAt((long)ts.TotalMilliseconds);
	}
	
	public void SetUpdatedAt(long val)
	{
		if( updated_at != val)
		{
	    		isModified = true;
		}
		updated_at = val;
	}

	public void SetUpdatedAt(DateTime val)
	{
		TimeSpan ts = (val.Kind == DateTimeKind.Local ? val.ToUniversalTime() : val) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		SetUpdatedAt((long)ts.TotalMilliseconds);
	}

    /// <summary>
    /// Deletes this instance.
    ///     Wraps the DoDelete method in a transaction.
    /// </summary>
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    public void Delete(SQLiteConnection con = null)
    {
        // A second Delete call on the same instance throws before any database work is done.
        if (isDeleted)
        {
            throw new Exception("This object has already been deleted.");
        }
        bool isConXNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            isConXNull = true;
        }
        con.BeginTransaction();
        try
        {
            BaseItemEvolutionRequirementsPeer.DoDelete(this, con);
            // The flag is set before Commit. If Commit throws, the flag stays true even though the
            // row is rolled back.
            this.isDeleted = true;
            EntityCache.RemoveEntityForKey<ItemEvolutionRequirements>(this.id);
            con.Commit();
        }
        catch(Exception e)
        {
            con.RollBack();
            if(isConXNull)
            {
				con.Close(true);
			}
            throw e;
        }
        if (isConXNull)
        {
            con.Close();
        }
    }


    /// <summary>
    /// Replace - Inserts or Replaces this ItemEvolutionRequirements in the item_evolution_requirements Table
    /// </summary>
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    public void Replace(SQLiteConnection con = null)
    {
        bool isConXNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            isConXNull = true; ;
        }
        // When a save is already in progress on this instance, nothing is written, and the method
        // only closes a connection it opened itself.
        if (!isAlreadyInSave)
        {
            isAlreadyInSave = true;
            con.BeginTransaction();
            try
            {
                BaseItemEvolutionRequirementsPeer.DoUpsert(this, con);
                con.Commit();
            }
            catch (Exception err)
            {
                con.RollBack();
                isAlreadyInSave = false;
                if (isConXNull)
                {
                    con.Close(true);
                }
                // After a failure isAlreadyInSave is cleared, so later Replace and Save calls on
                // this instance can write again.
                throw err;
            }
            this.isInDB = true;
            // A successful replace also clears isDeleted, which lets a previously deleted instance
            // be saved again.
            this.isDeleted = false;
            this.isModified = false;
            isAlreadyInSave = false;
        }
        if (isConXNull)
        {
            //if connection exists then it will be closed by the method that passed it
            con.Close();
        }
    }

    /// <summary>
    /// Save - Inserts or Updates a ItemEvolutionRequirements object
    /// </summary>
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    public void Save(SQLiteConnection con = null)
    {
        // A deleted instance cannot be saved, but Replace may still be used on it.
        if (isDeleted)
        {
            throw new Exception("You cannot save an object that has been deleted.");
        }

        bool isConXNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            isConXNull = true; ;
        }
        bool wasInDB = isInDB;
        bool wasModified = isModified;
        con.BeginTransaction();
        try
        {
            DoSave(con);
            con.Commit();
        }
        catch(Exception err)
        {
            con.RollBack();
            isInDB = wasInDB;
            isModified = wasModified;
            if(isConXNull)
            {
                con.Close(true);
            }
            throw err;
        }
        if (isConXNull)
        {
            con.Close();
        }
    }

    /// <summary>
    /// DoSave - Inserts or Updates a ItemEvolutionRequirements object
    /// </summary>
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    protected void DoSave(SQLiteConnection con)
    {
        if (this.isAlreadyInSave == false)
        {
            this.isAlreadyInSave = true;
            try
            {
            // A stored row that has not been modified is not written at all.
            if (isInDB == true)
            {
                if(this.isModified == true)
                {
                    BaseItemEvolutionRequirementsPeer.DoUpdate(this, con);
                }
            }
            else
            {
                BaseItemEvolutionRequirementsPeer.DoInsert(this, con);
                isInDB = true; // set saved mode...
            }
            }
            catch
            {
                isAlreadyInSave = false;
                throw;
            }
            // isModified is cleared even when no update ran. If the peer call throws,
            // isAlreadyInSave is cleared before the exception is rethrown.
            this.isModified =false;
            isAlreadyInSave = false;
        }
    }

    /// <summary>
    /// Hydrate - hydrates the properties of the ItemEvolutionRequirements object from a sqlquery (in that order)
    /// </summary>
    /// <param name="qr">SQLiteQyery - a SQL Query for selecting item_evolution_requirements results that can filled into this object.</param>
    public void Hydrate(SQLiteQuery qr)
    {
		// The column names must match the SELECT * result. The flags mark the object as stored and
		// clean, so a following Save does nothing.
		id = (ulong)qr.GetLongInteger("id");
		item_id = (ulong)qr.GetLongInteger("item_id");
		source_item_id = (ulong)qr.GetLongInteger("source_item_id");
		count = (ulong)qr.GetLongInteger("count");
		created_at= qr.GetLongInteger("created_at");
		updated_at= qr.GetLongInteger("updated_at");
		isInDB = true;
		isModified = false;
    }

    public override string ToString()
    {
		return string.Format("id: {0}, item_id: {1}, source_item_id: {2}, count: {3}, created_at: {4}, updated_at: {5}",id,item_id,source_item_id,count,created_at,updated_at); 
	}
}
