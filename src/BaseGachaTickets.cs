/*
 * Holds one gacha_tickets row in memory: its id, item_id, gacha_id and two millisecond timestamps,
 * plus flags for whether it is stored, changed or deleted. Setters raise the change flag. Save
 * goes through DoSave to the peer's DoInsert or DoUpdate, Replace goes to DoUpsert, and Delete
 * goes to DoDelete and then drops the EntityCache entry. Hydrate fills the fields from a query row
 * and marks the object as stored and unchanged. Each write opens and closes a connection only when
 * the caller passes none.
 */
using System;

public class BaseGachaTickets: IEntityBase

{
	/// <summary>
	/// Set by a successful insert, upsert or Hydrate; DoSave reads it to choose between DoInsert
	/// and DoUpdate.
	/// </summary>
	protected bool isInDB;
	/// <summary>
	/// Only a setter that receives a different value raises this; DoSave, Replace and Hydrate clear
	/// it.
	/// </summary>
	protected bool isModified;
	protected bool isDeleted;
	/// <summary>
	/// Stops DoSave and Replace from writing this object again while one of them is already writing
	/// it.
	/// </summary>
	protected bool isAlreadyInSave;
	protected UInt64 id;
	protected UInt64 item_id;
	protected UInt64 gacha_id;
	protected System.Int64 created_at;
	protected System.Int64 updated_at;

	public BaseGachaTickets()
	{
	}

	public UInt64 Id()
	{
		return id;
	}

	public UInt64 ItemId()
	{
		return item_id;
	}

	public UInt64 GachaId()
	{
		return gacha_id;
	}

	/// <value>
	/// Time in milliseconds since the epoch.
	/// </value>
	public System.Int64 CreatedAt()
	{
		return created_at;
	}

	public System.DateTime CreatedAtDateTime()
	{
		// Adds created_at as milliseconds to the Unix epoch in UTC, e.g. 1500 gives 1970-01-01
		// 00:00:01.500 UTC.
		return (new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds((double)created_at);
	}

	/// <value>
	/// Time in milliseconds since the epoch.
	/// </value>
	public System.Int64 UpdatedAt()
	{
		return updated_at;
	}

	public System.DateTime UpdatedAtDateTime()
	{
		return (new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds((double)updated_at);
	}

	/// <summary>
	/// DoUpdate finds the row by this id, so changing the id of a stored object makes the next Save
	/// update the row with the new id, not the old one.
	/// </summary>
	public void SetId(UInt64 v)
	{
		// Writing the same value leaves isModified as it was, so a setter call that changes
		// nothing causes no update.
		if (this.id != v)
		{
			this.isModified = true;
		}
		this.id = v;
	}

	public void SetItemId(UInt64 v)
	{
		if (this.item_id != v)
		{
			this.isModified = true;
		}
		this.item_id = v;
	}

	public void SetGachaId(UInt64 v)
	{
		if (this.gacha_id != v)
		{
			this.isModified = true;
		}
		this.gacha_id = v;
	}

	public void SetCreatedAt(System.Int64 v)
	{
		if (this.created_at != v)
		{
			this.isModified = true;
		}
		this.created_at = v;
	}

	public void SetCreatedAt(System.DateTime v)
	{
		// A Local DateTime is converted to UTC first; fractions of a millisecond are truncated
		// by the cast.
		System.TimeSpan timeSpan = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		this.SetCreatedAt((System.Int64)timeSpan.TotalMilliseconds);
	}

	public void SetUpdatedAt(System.Int64 v)
	{
		if (this.updated_at != v)
		{
			this.isModified = true;
		}
		this.updated_at = v;
	}

	public void SetUpdatedAt(System.DateTime v)
	{
		// Only Local values are converted; Utc and Unspecified values are both taken as UTC, e.g.
		// an Unspecified 1970-01-01 00:00:02 gives 2000.
		System.TimeSpan timeSpan = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		this.SetUpdatedAt((System.Int64)timeSpan.TotalMilliseconds);
	}

	public void Delete(SQLiteConnection con = null)
	{
		if (this.isDeleted)
		{
			throw new Exception("This object has already been deleted.");
		}

		bool doClose = false;
		// When no connection is passed, one is opened here and closed on both success and failure;
		// a passed connection stays open for the caller.
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}

		con.BeginTransaction();
		try
		{
			BaseGachaTicketsPeer.DoDelete(this, con);
			this.isDeleted = true;
			// Dropping the cache entry makes a later RetrieveByPK read the table instead of
			// returning this object.
			EntityCache.RemoveEntityForKey<GachaTickets>(this.id);
			con.Commit();
		}
		catch (Exception ex)
		{
			con.RollBack();
			if (doClose)
			{
				con.Close(true);
			}
			throw ex;
		}

		if (doClose)
		{
			con.Close(false);
		}
	}

	public void Replace(SQLiteConnection con = null)
	{
		bool doClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}

		// Unlike Save, this does not check isDeleted, and on success it clears it, so a deleted
		// object can be written back.
		if (!this.isAlreadyInSave)
		{
			this.isAlreadyInSave = true;
			con.BeginTransaction();
			try
			{
				BaseGachaTicketsPeer.DoUpsert(this, con);
				con.Commit();
			}
			catch (Exception ex)
			{
				this.isAlreadyInSave = false;
				con.RollBack();
				if (doClose)
				{
					con.Close(true);
				}
				throw ex;
			}
			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			this.isAlreadyInSave = false;
		}

		if (doClose)
		{
			con.Close(false);
		}
	}


	public void Save(SQLiteConnection con = null)
	{
		if (this.isDeleted)
		{
			throw new Exception("You cannot save an object that has been deleted.");
		}

		bool doClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}

		// DoSave may set isInDB and clear isModified before Commit throws; restoring them lets a
		// retried Save repeat the insert or update.
		bool wasInDB = this.isInDB;
		bool wasModified = this.isModified;
		con.BeginTransaction();
		try
		{			DoSave(con);
			con.Commit();
		}
		catch (Exception ex)
		{
			con.RollBack();
			this.isInDB = wasInDB;
			this.isModified = wasModified;
			if (doClose)
			{
				con.Close(true);
			}
			throw ex;
		}

		if (doClose)
		{
			con.Close(false);
		}
	}

	protected void DoSave(SQLiteConnection con)
	{
		if (!this.isAlreadyInSave)
		{
			this.isAlreadyInSave = true;
			try
			{
				// A stored object with no change sends no query, e.g. right after Hydrate.
				if (isInDB)
				{
					if (isModified)
					{
						BaseGachaTicketsPeer.DoUpdate(this, con);
					}
				} else {
					BaseGachaTicketsPeer.DoInsert(this, con);
					isInDB = true;
				}
				isModified = false;
			}
			finally
			{
				// The guard is cleared even when the peer call throws, so a later save can still
				// run.
				isAlreadyInSave = false;
			}
		}
	}

	public void Hydrate(SQLiteQuery qr)
	{
		this.id = (UInt64)qr.GetLongInteger("id");
		this.item_id = (UInt64)qr.GetLongInteger("item_id");
		this.gacha_id = (UInt64)qr.GetLongInteger("gacha_id");
		this.created_at = (System.Int64)qr.GetLongInteger("created_at");
		this.updated_at = (System.Int64)qr.GetLongInteger("updated_at");
		this.isInDB = true;
		this.isModified = false;
	}


	public override string ToString()
	{
		return string.Format("id: {0}, item_id: {1}, gacha_id: {2}, created_at: {3}, updated_at: {4}",            id, item_id, gacha_id, created_at, updated_at);
	}
}
