using System;
/// <summary>
/// In-memory copy of one item_gachas row. The flags isInDB, isModified and isDeleted drive whether
/// Save inserts, updates or skips.
/// </summary>
public class BaseItemGachas : IEntityBase
{
	public BaseItemGachas ()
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
	/// These ulong fields round-trip through SQLite signed 64-bit integers.
	/// </summary>
	protected ulong id;
	protected ulong gacha_id;
	protected ulong gacha_group;
	protected ulong item_id;
	/// <summary>
	/// Timestamps are milliseconds since the Unix epoch in UTC.
	/// </summary>
	protected long created_at;
	protected long updated_at;

	public ulong Id()
	{
	  	return id;
	}
	
	public ulong GachaId()
	{
	  	return gacha_id;
	}
	
	public ulong GachaGroup()
	{
	  	return gacha_group;
	}
	
	public ulong ItemId()
	{
	  	return item_id;
	}
	
	public long CreatedAt()
	{
	  	return created_at;
	}

    public DateTime CreatedAtDateTime ()
    {
        // For example, a value of 3600000 gives 1970-01-01 01:00 UTC.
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
	/// The modified flag is set only when the value changes, so an unchanged object stays clean.
	/// </summary>
	public void SetId( ulong val)
	{
		if( id != val)
		{
	    		isModified = true;
		}
		id = val;
	}
	
	public void SetGachaId( ulong val)
	{
		if( gacha_id != val)
		{
	    		isModified = true;
		}
		gacha_id = val;
	}
	
	public void SetGachaGroup( ulong val)
	{
		if( gacha_group != val)
		{
	    		isModified = true;
		}
		gacha_group = val;
	}
	
	public void SetItemId( ulong val)
	{
		if( item_id != val)
		{
	    		isModified = true;
		}
		item_id = val;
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
		// A Local val is converted to UTC before subtracting, and fractions of a millisecond are
		// truncated.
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
        // A repeated Delete throws before any database work.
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
            BaseItemGachasPeer.DoDelete(this, con);
            // The flag is set before Commit, so a failed commit leaves it true while the row is
            // restored.
            this.isDeleted = true;
            EntityCache.RemoveEntityForKey<ItemGachas>(this.id);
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
    /// Replace - Inserts or Replaces this ItemGachas in the item_gachas Table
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
        // When a save is already in progress on this instance, nothing is written.
        if (!isAlreadyInSave)
        {
            isAlreadyInSave = true;
            con.BeginTransaction();
            try
            {
                BaseItemGachasPeer.DoUpsert(this, con);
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
                // After a failure isAlreadyInSave is cleared, so later saves on this instance
                // still write.
                throw err;
            }
            this.isInDB = true;
            // A successful replace clears isDeleted, so Save works again afterwards.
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
    /// Save - Inserts or Updates a ItemGachas object
    /// </summary>
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    public void Save(SQLiteConnection con = null)
    {
        // Only Save is blocked after a delete. Replace still writes the row.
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
            isAlreadyInSave = false;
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
    /// DoSave - Inserts or Updates a ItemGachas object
    /// </summary>
    /// <param name="con">SQLiteConnection - a user defined connection. Can be given a null value to system handle connections.</param>
    protected void DoSave(SQLiteConnection con)
    {
        if (this.isAlreadyInSave == false)
        {
            this.isAlreadyInSave = true;
            // A stored row that has not been modified is skipped without any write.
            if (isInDB == true)
            {
                if(this.isModified == true)
                {
                    BaseItemGachasPeer.DoUpdate(this, con);
                }
            }
            else
            {
                BaseItemGachasPeer.DoInsert(this, con);
                isInDB = true; // set saved mode...
            }
            // If the peer call throws, these lines are skipped and Save clears isAlreadyInSave.
            this.isModified =false;
            isAlreadyInSave = false;
        }
    }

    /// <summary>
    /// Hydrate - hydrates the properties of the ItemGachas object from a sqlquery (in that order)
    /// </summary>
    /// <param name="qr">SQLiteQyery - a SQL Query for selecting item_gachas results that can filled into this object.</param>
    public void Hydrate(SQLiteQuery qr)
    {
		// The column names must match the table. The object is marked as stored and unmodified
		// after loading.
		id = (ulong)qr.GetLongInteger("id");
		gacha_id = (ulong)qr.GetLongInteger("gacha_id");
		gacha_group = (ulong)qr.GetLongInteger("gacha_group");
		item_id = (ulong)qr.GetLongInteger("item_id");
		created_at= qr.GetLongInteger("created_at");
		updated_at= qr.GetLongInteger("updated_at");
		isInDB = true;
		isModified = false;
    }

    public override string ToString()
    {
		return string.Format("id: {0}, gacha_id: {1}, gacha_group: {2}, item_id: {3}, created_at: {4}, updated_at: {5}",id,gacha_id,gacha_group,item_id,created_at,updated_at); 
	}
}
