/*
 * Holds one weekday event record in memory, with change, storage and deletion flags, and persists
 * it through BaseWeekdayEventsPeer. Setters raise the modified flag only on a real change, and
 * Hydrate loads all five columns and marks the object stored and clean. Save, Replace and Delete
 * accept an optional connection. When none is given they open one from DataBaseManager, run the
 * peer call in a transaction and close only the connection they opened. Timestamps are
 * milliseconds since the Unix epoch in UTC.
 */
using System;

public class BaseWeekdayEvents : IEntityBase
{
	protected bool isInDB;
	protected bool isModified;
	protected bool isDeleted;
	/// <summary>
	/// Guards against re-entry: DoSave and Replace skip the write while it is set.
	/// </summary>
	protected bool isAlreadyInSave;

	protected ulong id;

	protected ulong event_chapter_id;

	protected ulong weekday;

	protected long created_at;

	protected long updated_at;

    public BaseWeekdayEvents()
    {
    }

	public ulong Id()
	{
		return id;
	}
	public ulong EventChapterId()
	{
		return event_chapter_id;
	}
	public ulong Weekday()
	{
		return weekday;
	}
	public long CreatedAt()
	{
		return created_at;
	}
	public DateTime CreatedAtDateTime()
	{
		// created_at is read as epoch milliseconds; 86400000 gives exactly one day after the Unix
		// epoch, in UTC.
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(created_at);
	}
	public long UpdatedAt()
	{
		return updated_at;
	}
	public DateTime UpdatedAtDateTime()
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(updated_at);
	}

	public void SetId(ulong v)
	{ 
		// Any change, including to id, raises isModified; the flag is not lowered if the value is
		// later set back.
		if (this.id != v)
		{
			this.isModified = true;
		}
		this.id = v; 
	}

	public void SetEventChapterId(ulong v)
	{ 
		if (this.event_chapter_id != v)
		{
			this.isModified = true;
		}
		this.event_chapter_id = v; 
	}

	public void SetWeekday(ulong v)
	{ 
		if (this.weekday != v)
		{
			this.isModified = true;
		}
		this.weekday = v; 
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
		// A local DateTime is converted to UTC here; the millisecond value is truncated, not
		// rounded.
		TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		SetCreatedAt((long)span.TotalMilliseconds);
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
		// Values of Kind Unspecified and Utc are used as is; only Local is shifted to UTC before
		// the difference is taken.
		TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		SetUpdatedAt((long)span.TotalMilliseconds);
	}

	 /// <param name="con">使用するデータベースコネクション 指定しない場合は新規で作成する</param>
	 public void Delete(SQLiteConnection con = null)
	{
		if (isDeleted) throw new Exception("This object has already been deleted.");
		bool conIsNull = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			conIsNull = true;
		}
		con.BeginTransaction();
		try
		{
			BaseWeekdayEventsPeer.DoDelete(this, con);
			isDeleted = true;
			// The cache entry is dropped only after the peer delete has run without throwing; on
			// failure the rollback and the close of an owned connection happen before rethrowing.
			EntityCache.RemoveEntityForKey<WeekdayEvents>(id);
			con.Commit();
		}
		catch (Exception ex)
		{
			con.RollBack();
			if (conIsNull) con.Close(true);
			throw ex;
		}
		if (conIsNull) con.Close();
	}
	/// <summary>
	/// データベースに強制的に保存する ※ビジネスルールを通しませんので取扱にご注意ください。
	/// </summary>
	 /// <param name="con">使用するデータベースコネクション 指定しない場合は新規で作成する</param>
	 public void Replace(SQLiteConnection con = null)
	{
		bool conIsNull = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			conIsNull = true;
		}
		// If a save is already in progress on this object, the upsert is skipped, yet an owned
		// connection is still closed.
		if (!isAlreadyInSave)
		{
			isAlreadyInSave = true;
			con.BeginTransaction();
			try
			{
				BaseWeekdayEventsPeer.DoUpsert(this, con);
				con.Commit();
			}
			catch (Exception ex)
			{
				con.RollBack();
				isAlreadyInSave = false;
				if (conIsNull) con.Close(true);
				throw ex;
			}
			isInDB = true;
			// Clearing isDeleted lets an object removed by Delete be written back and saved again.
			isDeleted = false;
			isModified = false;
			isAlreadyInSave = false;
		}
		if (conIsNull) con.Close();
	}
	 /// <param name="con">使用するデータベースコネクション 指定しない場合は新規で作成する</param>
	 public void Save(SQLiteConnection con = null)
	{
		if (isDeleted) throw new Exception("You cannot save an object that has been deleted.");
		bool conIsNull = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			conIsNull = true;
		}
		// Flags are captured before the transaction so that a failed peer call or commit restores
		// isInDB and isModified to what they were.
		bool wasInDB = isInDB;
		bool wasModified = isModified;
		con.BeginTransaction();
		try
		{
			DoSave(con);
			con.Commit();
		}
		catch (Exception ex)
		{
			// isAlreadyInSave needs no reset here because DoSave clears it in a finally block.
			con.RollBack();
			isInDB = wasInDB;
			isModified = wasModified;
			if (conIsNull) con.Close(true);
			throw ex;
		}
		if (conIsNull) con.Close();
	}

	protected void DoSave(SQLiteConnection con)
	{
		if (!isAlreadyInSave)
		{
			isAlreadyInSave = true;
			try
			{
				// Stored and modified gives an UPDATE, stored and unchanged writes nothing, and a
				// new object is inserted and marked stored.
				if (isInDB)
				{
					if (isModified)
					{
						BaseWeekdayEventsPeer.DoUpdate(this, con);
					}
				}
				else
				{
					BaseWeekdayEventsPeer.DoInsert(this, con);
					isInDB = true;
				}
			
				isModified = false;
			}
			finally
			{
				isAlreadyInSave = false;
			}
		}
	}

	public void Hydrate(SQLiteQuery qr)
	{
		// Each column is read as long; the ulong casts turn a stored negative value into a large
		// unsigned one in an unchecked context.
		id = (ulong)qr.GetLongInteger("id");
		event_chapter_id = (ulong)qr.GetLongInteger("event_chapter_id");
		weekday = (ulong)qr.GetLongInteger("weekday");
		created_at = qr.GetLongInteger("created_at");
		updated_at = qr.GetLongInteger("updated_at");

		isInDB = true;
		isModified = false;
	}


	/// <summary>
	/// 簡易情報文字列
	/// </summary>

	public override string ToString()
	{
		return string.Format("id: {0}, event_chapter_id: {1}, weekday: {2}, created_at: {3}, updated_at: {4}", id, event_chapter_id, weekday, created_at, updated_at);
	}

}
