/*
 * Holds one promotions row, with a title and a start and end time, and tracks whether it is
 * stored, changed or deleted so Save, Replace and Delete know which BasePromotionsPeer call to
 * make. Setters set the modified flag only when a value actually differs, and Hydrate loads a
 * query row as stored and clean. Save inserts a new object or updates a modified stored one,
 * Replace always writes the whole row with an upsert, and Delete removes the row and its
 * EntityCache entry. Each opens and closes its own connection when none is passed.
 */
using System;
using System.Text;

public class BasePromotions : IEntityBase
{
	/// <summary>
	/// Set by Hydrate, by an insert in DoSave and by Replace; Save puts back its old value when its
	/// transaction fails.
	/// </summary>
	protected bool isInDB;
	/// <summary>
	/// Raised by any setter whose value differs and cleared by a save, Replace or Hydrate.
	/// </summary>
	protected bool isModified;
	protected bool isDeleted;
	/// <summary>
	/// While true, a nested DoSave or Replace on the same object returns without writing.
	/// </summary>
	protected bool isAlreadyInSave;
	
	protected ulong id;
	/// <summary>
	/// May be null until set or loaded; Title() hides that from callers.
	/// </summary>
	protected string title;
	/// <summary>
	/// All four times count milliseconds since the Unix epoch in UTC.
	/// </summary>
	protected long starts_at;
	protected long ends_at;
	protected long created_at;
	protected long updated_at;
	
	public BasePromotions()
	{
	}
	
	public ulong Id()
	{
		return this.id;
	}
	
	public string Title()
	{
		// A null title is reported as string.Empty, so the peer always binds a string for the
		// title column.
		return this.title != null ? this.title : string.Empty;
	}
	
	public long StartsAt()
	{
		return this.starts_at;
	}
	
	public DateTime StartsAtDateTime()
	{
		// Example: starts_at 3600000 is one hour, so the result is one hour past the epoch, in
		// UTC.
		return new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((double)starts_at);
	}
	
	public long EndsAt()
	{
		return this.ends_at;
	}
	
	public DateTime EndsAtDateTime()
	{
		return new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((double)ends_at);
	}
	
	public long CreatedAt()
	{
		return this.created_at;
	}
	
	public DateTime CreatedAtDateTime()
	{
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
		if (this.id != v)
		{
			this.isModified = true;
		}
		this.id = v;
	}
	
	public void SetTitle(string v)
	{
		// Strings compare by content here, so the same text never marks the object modified, while
		// null and an empty string count as different.
		if (this.title != v)
		{
			this.isModified = true;
		}
		this.title = v;
	}
	
	public void SetStartsAt(long v)
	{
		if (this.starts_at != v)
		{
			this.isModified = true;
		}
		this.starts_at = v;
	}
	
	public void SetStartsAt(DateTime v)
	{
		// A local DateTime is converted to UTC first, and fractions of a millisecond are
		// dropped.
		TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		this.SetStartsAt((long)ts.TotalMilliseconds);
	}
	
	public void SetEndsAt(long v)
	{
		if (this.ends_at != v)
		{
			this.isModified = true;
		}
		this.ends_at = v;
	}
	
	public void SetEndsAt(DateTime v)
	{
		TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		this.SetEndsAt((long)ts.TotalMilliseconds);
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
		// A second Delete throws, and Save refuses the object afterwards; Replace clears the flag.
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
			BasePromotionsPeer.DoDelete(this, con);
			this.isDeleted = true;
			// Removed under the Promotions type and this id, the key RetrieveByPK caches under, so
			// later lookups read the database.
			EntityCache.RemoveEntityForKey<Promotions>(this.id);
			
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
				// Writes the full row whether or not it exists, regardless of isDeleted or isInDB.
				BasePromotionsPeer.DoUpsert(this, con);
			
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
		
        // DoSave changes these flags before the commit, so the catch block restores them and a
        // retry repeats the same SQL.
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
			
			// A stored object with no changes runs no SQL; a new object is inserted with its
			// current id.
			if (this.isInDB == true)
			{
				if (this.isModified == true)
				{
					BasePromotionsPeer.DoUpdate(this, con);
				}
			}
			else
			{
				BasePromotionsPeer.DoInsert(this, con);
				this.isInDB = true;
			}
			
			// Cleared on both paths, so after an insert the object reads as stored and clean.
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
	}
	
	public void Hydrate(SQLiteQuery qr)
	{
		this.id = (ulong)qr.GetLongInteger("id");
		// Read as stored; Title() still maps a null here to string.Empty.
		this.title = qr.GetString("title");
		this.starts_at = qr.GetLongInteger("starts_at");
		this.ends_at = qr.GetLongInteger("ends_at");
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");
		
		// Fields are set directly, not through setters, so loading never marks the object
		// modified.
		this.isInDB = true;
		this.isModified = false;
	}
 
	public override string ToString()
	{
		return string.Format("id: {0}, title: {1}, starts_at: {2}, ends_at: {3}, created_at: {4}, updated_at: {5}", this.id, this.title, this.starts_at, this.ends_at, this.created_at, this.updated_at);
	}
}
