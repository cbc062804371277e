/*
 * Holds one row linking an item id to a chapter id, with millisecond Unix timestamps, and tracks
 * whether that row is stored, changed or deleted. Setters mark the object modified only when a
 * value actually changes, and Hydrate loads a query row and marks it stored and clean. Save,
 * Replace and Delete each use the given connection or borrow one from DataBaseManager, run the
 * peer call inside a transaction, and close only a borrowed connection. Save inserts when the row
 * is not stored and updates only when it is modified.
 */
using System;

public class BaseKeyItemChapters : IEntityBase
{
	protected bool isInDB;
	protected bool isModified;
	protected bool isDeleted;
	/// <summary>
	/// Re-entry guard: while it is set, DoSave and Replace skip their write, so a nested call
	/// during an ongoing save does nothing.
	/// </summary>
	protected bool isAlreadyInSave;

	protected UInt64 id;
	protected UInt64 item_id;
	protected UInt64 chapter_id;
	protected Int64 created_at;
	protected Int64 updated_at;

	public BaseKeyItemChapters()
	{
	}

	#region getters

	public UInt64 Id()
	{
		return id;
	}

	public UInt64 ItemId()
	{
		return item_id;
	}

	public UInt64 ChapterId()
	{
		return chapter_id;
	}

	public Int64 CreatedAt()
	{
		return created_at;
	}

	/// <summary>
	/// Timestamps count milliseconds since the Unix epoch in UTC; for example, created_at 86400000
	/// gives 1970-01-02 00:00 UTC.
	/// </summary>
	public DateTime CreatedAtDateTime()
	{
		DateTime _1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return _1970.AddMilliseconds(created_at);
	}

	public Int64 UpdatedAt()
	{
		return updated_at;
	}

	public DateTime UpdatedAtDateTime()
	{
		DateTime _1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return _1970.AddMilliseconds(updated_at);
	}

	#endregion

	#region setters

	public void SetId(UInt64 v)
	{
		if(id != v)
			isModified = true;
		id = v;
	}

	public void SetItemId(UInt64 v)
	{
		if(item_id != v)
			isModified = true;
		item_id = v;
	}

	public void SetChapterId(UInt64 v)
	{
		if(chapter_id != v)
			isModified = true;
		chapter_id = v;
	}

	public void SetCreatedAt(Int64 v)
	{
		if(created_at != v)
			isModified = true;
		created_at = v;
	}
	
	public void SetCreatedAt(DateTime v)
	{
		DateTime _1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// Local times are converted to UTC first, while Utc and Unspecified values are used as
		// they are; the cast drops any fraction of a millisecond.
		TimeSpan now = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - _1970);
		SetCreatedAt((Int64)now.TotalMilliseconds);
	}

	public void SetUpdatedAt(Int64 v)
	{
		if(updated_at != v)
			isModified = true;
		updated_at = v;
	}
	
	public void SetUpdatedAt(DateTime v)
	{
		DateTime _1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		TimeSpan now = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - _1970);
		SetUpdatedAt((Int64)now.TotalMilliseconds);
	}

	#endregion

	public void Delete(SQLiteConnection con = null)
	{
		if(isDeleted)
			throw new Exception("This object has already been deleted.");
	
		bool isReleaseConnection = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isReleaseConnection = true;
		}

		con.BeginTransaction();
		try
		{
			BaseKeyItemChaptersPeer.DoDelete(this, con);
			isDeleted = true;
			// The cache entry for this id is removed before the commit, so a failure after this
			// point still rolls back the delete.
			EntityCache.RemoveEntityForKey<KeyItemChapters>(id);
			con.Commit();
		}
		catch(Exception e)
		{
			con.RollBack();
			if (isReleaseConnection)
				con.Close(true);
			throw e;
		}

		if (isReleaseConnection)
			con.Close();
	}

	public void Replace(SQLiteConnection con = null)
	{
		bool isReleaseConnection = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isReleaseConnection = true;
		}
	
		// The upsert runs whether or not isModified is set, and on success the object is marked
		// stored, clean and not deleted.
		if (!isAlreadyInSave) {
			isAlreadyInSave = true;
			con.BeginTransaction();
			try
			{
				BaseKeyItemChaptersPeer.DoUpsert(this, con);
				con.Commit();
			}
			catch(Exception e)
			{
				isAlreadyInSave = false;
				con.RollBack();
				if (isReleaseConnection)
					con.Close(true);
				throw e;
			}
			isInDB = true;
			isDeleted = false;
			isModified = false;
			isAlreadyInSave = false;
		}

		if (isReleaseConnection)
			con.Close();
	}

	public void Save(SQLiteConnection con = null)
	{
		if(isDeleted)
			throw new Exception("You cannot save an object that has been deleted.");
	
		bool isReleaseConnection = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isReleaseConnection = true;
		}

		// These flags are kept so that a failed write can restore them, because DoSave may already
		// have set isInDB or cleared isModified before the rollback.
		bool wasInDB = isInDB;
		bool wasModified = isModified;
		con.BeginTransaction();
		try
		{

			DoSave(con);
			con.Commit();
		}
		catch(Exception e)
		{
			con.RollBack();
			isInDB = wasInDB;
			isModified = wasModified;
			if (isReleaseConnection)
				con.Close(true);
			throw e;
		}

		if (isReleaseConnection)
			con.Close();
	}

	protected void DoSave(SQLiteConnection con)
	{
		if (!isAlreadyInSave) {
			isAlreadyInSave = true;
			try {
				if (isInDB) {
					if (isModified) {
						BaseKeyItemChaptersPeer.DoUpdate(this, con);
					}
				} else {
					BaseKeyItemChaptersPeer.DoInsert(this, con);
					isInDB = true;
				}
					
				// This runs in both branches, so a stored but unmodified object is marked clean
				// without any write.
				isModified = false;
			} finally {
				isAlreadyInSave = false;
			}
		}
	}

	public void Hydrate(SQLiteQuery qr)
	{
		// Signed column values are cast to unsigned ids, and the row must contain all five
		// columns.
		id = (UInt64)qr.GetLongInteger("id");
		item_id = (UInt64)qr.GetLongInteger("item_id");
		chapter_id = (UInt64)qr.GetLongInteger("chapter_id");
		created_at = qr.GetLongInteger("created_at");
		updated_at = qr.GetLongInteger("updated_at");

		isInDB = true;
		isModified = false;
	}

    public override string ToString()
    {
    	return string.Format("id: {0}, item_id: {1}, chapter_id: {2}, created_at: {3}, updated_at: {4}", 
			Id(),
			ItemId(),
			ChapterId(),
			CreatedAt(),
			UpdatedAt());
    }
}
