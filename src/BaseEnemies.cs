/*
 * Holds one enemies record, with id, name, description, element, tribe and two timestamps, and
 * tracks its stored, modified and deleted state while BaseEnemiesPeer does the SQL work. Setters
 * mark the record modified only on a real change. Hydrate loads a query row and marks the record
 * stored and unchanged. Save, Replace and Delete each wrap their peer call in a transaction on a
 * given or newly opened connection. Save inserts a new record or updates a changed stored one,
 * Replace always upserts, and Delete also drops the record from EntityCache under its id.
 */
using System;

public class BaseEnemies : IEntityBase
{
	/// <summary>
	/// isInDB chooses update over insert, isModified records unsaved changes, isDeleted blocks Save
	/// and a repeated Delete, and isAlreadyInSave keeps a write from starting inside another write.
	/// </summary>
	protected bool	isInDB;
	protected bool	isModified;
	protected bool	isDeleted;
	protected bool	isAlreadyInSave;
	protected ulong	id;
	protected string	name;
	protected string	description;
	protected ulong	element;
	protected ulong	tribe;
	/// <summary>
	/// Timestamps are milliseconds since the Unix epoch in UTC; for example, 60000 reads back as
	/// the epoch plus one minute.
	/// </summary>
	protected long	created_at;
	protected long	updated_at;

	public BaseEnemies()
	{

	}

	public ulong Id()
	{
		return this.id;
	}

	public string Name()
	{
		// A null field reads as an empty string, so callers of Name and Description never receive
		// null.
		return this.name != null ? this.name : string.Empty;
	}

	public string Description()
	{
		return this.description != null ? this.description : string.Empty;
	}

	public ulong Element()
	{
		return this.element;
	}

	public ulong Tribe()
	{
		return this.tribe;
	}

	public long CreatedAt()
	{
		return this.created_at;
	}

	public DateTime CreatedAtDateTime()
	{
		return (new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).AddMilliseconds(this.created_at);		
	}

	public long UpdatedAt()
	{
		return this.updated_at;
	}

	public DateTime UpdatedAtDateTime()
	{
		return (new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).AddMilliseconds(this.updated_at);		
	}

	public void SetId( ulong v)
	{
		if (this.id != v)
		{
			this.isModified = true;
		}
		this.id = v;
	}

	public void SetName( string v)
	{
		// Strings compare by value here. Setting "" on a null name still marks the record
		// modified, even though Name() returned "" before and after.
		if (this.name != v)
		{
			this.isModified = true;
		}
		this.name = v;
	}

	public void SetDescription( string v)
	{
		if (this.description != v)
		{
			this.isModified = true;
		}
		this.description = v;
	}

	public void SetElement( ulong v)
	{
		if (this.element != v)
		{
			this.isModified = true;
		}
		this.element = v;
	}

	public void SetTribe( ulong v)
	{
		if (this.tribe != v)
		{
			this.isModified = true;
		}
		this.tribe = v;
	}

	public void SetCreatedAt( long v)
	{
		if (this.created_at != v)
		{
			this.isModified = true;
		}
		this.created_at = v;
	}

	public void SetCreatedAt( DateTime v)
	{
		// A local DateTime is converted to UTC first; an unspecified one is treated as UTC.
		// Sub-millisecond ticks are truncated.
		var ts = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		this.SetCreatedAt((long)ts.TotalMilliseconds);
	}

	public void SetUpdatedAt( long v)
	{
		if (this.updated_at != v)
		{
			this.isModified = true;
		}
		this.updated_at = v;
	}

	public void SetUpdatedAt( DateTime v)
	{
		// A Local value is moved to UTC first, and a value 999.9 ms after the epoch is stored as
		// 999.
		var ts = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		this.SetUpdatedAt((long)ts.TotalMilliseconds);
	}

	public void Delete(SQLiteConnection con = null)
	{
		if (this.isDeleted)
		{
			throw new Exception("This object has already been deleted.");
		}
		var autoclose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			autoclose = true;
		}
		con.BeginTransaction();
		try
		{
			// If the delete or commit throws, the transaction is rolled back and the exception is
			// rethrown.
			BaseEnemiesPeer.DoDelete(this, con);
			this.isDeleted = true;
			EntityCache.RemoveEntityForKey<Enemies>(this.id);
			con.Commit();

		}
		catch (Exception e)
		{
			con.RollBack();
			if (autoclose)
			{
				con.Close(true); // broken connection
			}
			throw e;
		}
		if (autoclose)
		{
			con.Close();
		}
	}

	public void Replace(SQLiteConnection con = null)
	{
		// Replace has no isDeleted check, so a deleted record can be upserted again, and the flag
		// is cleared on success.
		var autoclose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			autoclose = true;
		}
		if (!this.isAlreadyInSave)
		{
			this.isAlreadyInSave = true;
			con.BeginTransaction();
			try
			{
				BaseEnemiesPeer.DoUpsert(this, con);
				con.Commit();

			}
			catch (Exception e)
			{
				con.RollBack();
				this.isAlreadyInSave = false;
				if (autoclose)
				{
					con.Close(true); // broken connection
				}
				throw e;
			}
			// These flags are reset only after a successful upsert. An exception clears only
			// isAlreadyInSave.
			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
		if (autoclose)
		{
			con.Close();
		}
	}

	public void Save(SQLiteConnection con = null)
	{
		if(this.isDeleted)
		{
			throw new Exception("You cannot save an object that has been deleted.");
		}
		var autoclose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			autoclose = true;
		}
		// Restoring these two flags on failure keeps a commit that fails after an insert from
		// leaving isInDB true.
		var wasInDB = this.isInDB;
		var wasModified = this.isModified;
		con.BeginTransaction();
		try
		{
			DoSave(con);
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			this.isInDB = wasInDB;
			this.isModified = wasModified;
			if (autoclose)
			{
				con.Close(true); // broken connection
			}
			throw e;
		}
		if (autoclose)
		{
			con.Close();
		}
	}

	protected void DoSave(SQLiteConnection con)
	{
		// This guard skips a write when the record is already inside a save. The guard is
		// cleared even when the insert or update throws.
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
			try {
				// A stored record is updated only when modified; a record not yet stored is always
				// inserted.
				if(this.isInDB) {
					if(this.isModified) {
						BaseEnemiesPeer.DoUpdate(this, con);
					}
				} else {
					BaseEnemiesPeer.DoInsert(this, con);
					this.isInDB = true;
				}
				this.isModified = false;
			} finally {
				this.isAlreadyInSave = false;
			}
		}
	}

	public void Hydrate(SQLiteQuery qr)
	{
		this.id			= (ulong)qr.GetLongInteger("id");
		// Name and description may come back null from the row; the getters turn null into an
		// empty string.
		this.name			= qr.GetString("name");
		this.description			= qr.GetString("description");
		this.element			= (ulong)qr.GetLongInteger("element");
		this.tribe			= (ulong)qr.GetLongInteger("tribe");
		this.created_at			= qr.GetLongInteger("created_at");
		this.updated_at			= qr.GetLongInteger("updated_at");
		// With isModified false, a Save straight after Hydrate writes nothing.
		this.isInDB = true;
		this.isModified = false;
	}

	public override string ToString()
	{
		return String.Format("id: {0}, name: {1}, description: {2}, element: {3}, tribe: {4}, created_at: {5}, updated_at: {6}", this.id, this.name, this.description, this.element, this.tribe, this.created_at, this.updated_at);
	}
}
