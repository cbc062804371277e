/*
 * Holds one promotion_presents row in memory and tracks whether it is stored, changed or deleted,
 * so that Save, Replace and Delete know which BasePromotionPresentsPeer call to make. Setters
 * raise the modified flag only when a value actually differs, and Hydrate loads a query row as
 * stored and clean. Save chooses between insert and update from those flags, Replace always
 * upserts, and Delete removes the row and its EntityCache entry. Each of these opens a connection
 * when none is passed and closes it before returning.
 */
using System;

public class BasePromotionPresents : IEntityBase
{
	/// <summary>
	/// True once the row is known to exist: set by Hydrate, by an insert in DoSave and by Replace,
	/// and restored by Save if its transaction fails.
	/// </summary>
	protected bool isInDB;
	/// <summary>
	/// DoSave skips the UPDATE for a stored object while this is false.
	/// </summary>
	protected bool isModified;
	protected bool isDeleted;
	/// <summary>
	/// While true, a nested DoSave or Replace on the same object does nothing.
	/// </summary>
	protected bool isAlreadyInSave;
	
	protected ulong id;
	protected ulong promotion_id;
	protected ulong present_id;
	protected ulong priority;
	/// <summary>
	/// Both timestamps count milliseconds since the Unix epoch in UTC, which is what the DateTime
	/// accessors and setters convert to and from.
	/// </summary>
	protected long created_at;
	protected long updated_at;
	
	public BasePromotionPresents()
	{
	}
	
	public ulong Id()
	{
		return this.id;
	}
	
	public ulong PromotionId()
	{
		return this.promotion_id;
	}
	
	public ulong PresentId()
	{
		return this.present_id;
	}
	
	public ulong Priority()
	{
		return this.priority;
	}
	
	public long CreatedAt()
	{
		return this.created_at;
	}
	
	public DateTime CreatedAtDateTime()
	{
		// Example: created_at 90000000 is 25 hours, so the result is one day and one hour past the
		// epoch, in UTC.
		return new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((double)created_at);
	}
	
	public long UpdatedAt()
	{
		return this.updated_at;
	}
	
	public DateTime UpdatedAtDateTime()
	{
		return new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((double)updated_at);
	}
	
	public void SetId(ulong v)
	{
		// Setting the value already held leaves isModified alone, so a later Save runs no UPDATE.
		if (this.id != v)
		{
			this.isModified = true;
		}
		this.id = v;
	}
	
	public void SetPromotionId(ulong v)
	{
		if (this.promotion_id != v)
		{
			this.isModified = true;
		}
		this.promotion_id = v;
	}
	
	public void SetPresentId(ulong v)
	{
		if (this.present_id != v)
		{
			this.isModified = true;
		}
		this.present_id = v;
	}
	
	public void SetPriority(ulong v)
	{
		if (this.priority != v)
		{
			this.isModified = true;
		}
		this.priority = v;
	}
	
	public void SetCreatedAt(long v)
	{
		if (this.created_at != v)
		{
			this.isModified = true;
		}
		this.created_at = v;
	}
	
	public void SetCreatedAt(DateTime v)
	{
		// A local DateTime is converted to UTC first; an unspecified one is taken as UTC.
		// Sub-millisecond ticks are truncated by the cast.
		TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		this.SetCreatedAt((long)ts.TotalMilliseconds);
	}
	
	public void SetUpdatedAt(long v)
	{
		if (this.updated_at != v)
		{
			this.isModified = true;
		}
		this.updated_at = v;
	}
	
	public void SetUpdatedAt(DateTime v)
	{
		TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		this.SetUpdatedAt((long)ts.TotalMilliseconds);
	}
	
	public void Delete(SQLiteConnection con = null)
	{
		// A second Delete throws, and Save refuses the object afterwards; only Replace clears the
		// flag.
		if (this.isDeleted)
			throw new Exception("This object has already been deleted.");
		
		bool automanaged = false;
		
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			automanaged = true;
		}
		
		con.BeginTransaction();
		
		try
		{
			BasePromotionPresentsPeer.DoDelete(this, con);
			this.isDeleted = true;
			// Removed under the PromotionPresents type and this id, the key RetrieveByPK stores
			// under, so later lookups read the database.
			EntityCache.RemoveEntityForKey<PromotionPresents>(this.id);
			
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (automanaged) con.Close(true);
			throw e;
		}
		
		if (automanaged) con.Close();
	}
	
	public void Replace(SQLiteConnection con = null)
	{
		bool automanaged = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			automanaged = true;
		}
		
		// isAlreadyInSave guards against re-entry and is cleared again if the upsert throws.
		if (this.isAlreadyInSave == false)
		{
			this.isAlreadyInSave = true;
		
			con.BeginTransaction();
		
			try
			{
				// Unlike Save, this ignores isDeleted and isInDB and writes the whole row, so it
				// can restore a deleted object.
				BasePromotionPresentsPeer.DoUpsert(this, con);
			
				con.Commit();
			}
			catch (Exception e)
			{
				this.isAlreadyInSave = false;
				con.RollBack();
				if (automanaged) con.Close(true);
				throw e;
			}
		
			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
		
		if (automanaged) con.Close();
	}
	
	public void Save(SQLiteConnection con = null)
	{
		if (this.isDeleted)
			throw new Exception("You cannot save an object that has been deleted.");
		
		bool automanaged = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			automanaged = true;
		}
		
        // DoSave changes isInDB and isModified before the commit; these copies let the catch block
        // put them back so a retry repeats the same SQL.
        bool wasInDB = this.isInDB;
        bool wasModified = this.isModified;
        con.BeginTransaction();
        
        try
        {
			this.DoSave(con);
			
			con.Commit();
        }
        catch (Exception e)
        {
            this.isAlreadyInSave = false;
            con.RollBack();
            this.isInDB = wasInDB;
            this.isModified = wasModified;
			if (automanaged) con.Close(true);
            throw e;
        }
        
        if (automanaged) con.Close();
	}
	
	protected void DoSave(SQLiteConnection con)
	{
		if (this.isAlreadyInSave == false)
		{
			this.isAlreadyInSave = true;
			
			// A stored, unmodified object runs no SQL at all; a new one is inserted with its
			// current id.
			if (this.isInDB == true)
			{
				if (this.isModified == true)
				{
					BasePromotionPresentsPeer.DoUpdate(this, con);
				}
			}
			else
			{
				BasePromotionPresentsPeer.DoInsert(this, con);
				this.isInDB = true;
			}
			
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
	}
	
	public void Hydrate(SQLiteQuery qr)
	{
		// Values are read as long and cast, so the ulong fields keep the same 64-bit pattern.
		this.id = (ulong)qr.GetLongInteger("id");
		this.promotion_id = (ulong)qr.GetLongInteger("promotion_id");
		this.present_id = (ulong)qr.GetLongInteger("present_id");
		this.priority = (ulong)qr.GetLongInteger("priority");
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");
		
		// Fields are set directly, not through setters, so loading never marks the object
		// modified.
		this.isInDB = true;
		this.isModified = false;
	}
 
	public override string ToString()
	{
		return string.Format("id: {0}, promotion_id: {1}, present_id: {2}, priority: {3}, created_at: {4}, updated_at: {5}", this.id, this.promotion_id, this.present_id, this.priority, this.created_at, this.updated_at);
	}
}
