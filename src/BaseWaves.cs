/*
 * Holds one row of the waves table in memory, tracks whether it is stored, changed or deleted, and
 * writes it back through BaseWavesPeer. Setters mark the object modified only when a value
 * actually changes, and Hydrate fills every field from a query row and marks it stored and
 * unmodified. Save, Replace and Delete each take an optional connection. When none is given they
 * open one from DataBaseManager, wrap the peer call in a transaction and close only the connection
 * they opened. Timestamps are kept as milliseconds since the Unix epoch and converted to and from
 * UTC DateTime values.
 */
using System;

public class BaseWaves : IEntityBase
{
	/// <summary>
	/// Set by Hydrate and by a successful insert or replace; DoSave uses it to choose between an
	/// INSERT and an UPDATE.
	/// </summary>
	protected bool isInDB;
	/// <summary>
	/// Raised by any setter whose value differs and cleared only by Hydrate, DoSave and Replace, so
	/// setting a field back to its old value still leaves it raised.
	/// </summary>
	protected bool isModified;
	protected bool isDeleted;
	/// <summary>
	/// Re-entry guard for DoSave and Replace: while it is set, a further call skips the database
	/// write.
	/// </summary>
	protected bool isAlreadyInSave;

	protected ulong id;

	protected ulong quest_id;

	protected ulong number;

	protected ulong background;

	protected ulong bgm;

	protected ulong camera_pattern;

	protected ulong position_pattern;

	protected ulong wave_effect;

	protected ulong wave_type;

	protected long created_at;

	protected long updated_at;

    public BaseWaves()
    {
    }

	public ulong Id()
	{
		return id;
	}
	public ulong QuestId()
	{
		return quest_id;
	}
	public ulong Number()
	{
		return number;
	}
	public ulong Background()
	{
		return background;
	}
	public ulong Bgm()
	{
		return bgm;
	}
	public ulong CameraPattern()
	{
		return camera_pattern;
	}
	public ulong PositionPattern()
	{
		return position_pattern;
	}
	public ulong WaveEffect()
	{
		return wave_effect;
	}
	public ulong WaveType()
	{
		return wave_type;
	}
	public long CreatedAt()
	{
		return created_at;
	}
	public DateTime CreatedAtDateTime()
	{
		// Reads created_at as milliseconds after the Unix epoch in UTC; for example, 1500 gives
		// one and a half seconds past it.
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
		// DoUpdate puts the current id in its WHERE clause, so changing id on a stored object
		// makes the next Save address the row with the new id.
		if (this.id != v)
		{
			this.isModified = true;
		}
		this.id = v; 
	}

	public void SetQuestId(ulong v)
	{ 
		if (this.quest_id != v)
		{
			this.isModified = true;
		}
		this.quest_id = v; 
	}

	public void SetNumber(ulong v)
	{ 
		if (this.number != v)
		{
			this.isModified = true;
		}
		this.number = v; 
	}

	public void SetBackground(ulong v)
	{ 
		if (this.background != v)
		{
			this.isModified = true;
		}
		this.background = v; 
	}

	public void SetBgm(ulong v)
	{ 
		if (this.bgm != v)
		{
			this.isModified = true;
		}
		this.bgm = v; 
	}

	public void SetCameraPattern(ulong v)
	{ 
		if (this.camera_pattern != v)
		{
			this.isModified = true;
		}
		this.camera_pattern = v; 
	}

	public void SetPositionPattern(ulong v)
	{ 
		if (this.position_pattern != v)
		{
			this.isModified = true;
		}
		this.position_pattern = v; 
	}

	public void SetWaveEffect(ulong v)
	{ 
		if (this.wave_effect != v)
		{
			this.isModified = true;
		}
		this.wave_effect = v; 
	}

	public void SetWaveType(ulong v)
	{ 
		if (this.wave_type != v)
		{
			this.isModified = true;
		}
		this.wave_type = v; 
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
		// A DateTime with Kind Local is converted to UTC first; sub-millisecond ticks are truncated
		// by the long cast.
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
		// A DateTime of Kind Unspecified is taken as UTC; the cast truncates toward zero, so a
		// span of -1.5 ms before the epoch stores -1.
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
			BaseWavesPeer.DoDelete(this, con);
			isDeleted = true;
			// The cache entry for this id is removed only after DoDelete returns; on an exception
			// the catch rolls back and closes an owned connection with true before rethrowing.
			EntityCache.RemoveEntityForKey<Waves>(id);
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
		// When a save is already running on this object, the upsert is skipped entirely, but an
		// owned connection is still closed.
		if (!isAlreadyInSave)
		{
			isAlreadyInSave = true;
			con.BeginTransaction();
			try
			{
				BaseWavesPeer.DoUpsert(this, con);
				con.Commit();
			}
			catch (Exception ex)
			{
				isAlreadyInSave = false;
				con.RollBack();
				if (conIsNull) con.Close(true);
				throw ex;
			}
			isInDB = true;
			// Replace does not check isDeleted, and clearing it here lets a deleted object be
			// saved again.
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
		// The flags are snapshotted because DoSave can set isInDB and clear isModified before
		// Commit; restoring them on failure keeps them in line with the rolled-back database.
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
			// DoSave leaves the guard set when a peer call throws, so it is cleared here;
			// otherwise every later Save on this object would skip the write.
			isAlreadyInSave = false;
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
			// Stored and modified gives an UPDATE, stored and unchanged writes nothing, and not
			// stored gives an INSERT.
			if (isInDB)
			{
				if (isModified)
				{
					BaseWavesPeer.DoUpdate(this, con);
				}
			}
			else
			{
				BaseWavesPeer.DoInsert(this, con);
				isInDB = true;
			}
		
			isModified = false;
			isAlreadyInSave = false;
		}
	}

	public void Hydrate(SQLiteQuery qr)
	{
		// Columns are read as long and cast to ulong; in an unchecked context a stored -1 becomes
		// 18446744073709551615.
		id = (ulong)qr.GetLongInteger("id");
		quest_id = (ulong)qr.GetLongInteger("quest_id");
		number = (ulong)qr.GetLongInteger("number");
		background = (ulong)qr.GetLongInteger("background");
		bgm = (ulong)qr.GetLongInteger("bgm");
		camera_pattern = (ulong)qr.GetLongInteger("camera_pattern");
		position_pattern = (ulong)qr.GetLongInteger("position_pattern");
		wave_effect = (ulong)qr.GetLongInteger("wave_effect");
		wave_type = (ulong)qr.GetLongInteger("wave_type");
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
		return string.Format("id: {0}, quest_id: {1}, number: {2}, background: {3}, bgm: {4}, camera_pattern: {5}, position_pattern: {6}, wave_effect: {7}, wave_type: {8}, created_at: {9}, updated_at: {10}", id, quest_id, number, background, bgm, camera_pattern, position_pattern, wave_effect, wave_type, created_at, updated_at);
	}

}
