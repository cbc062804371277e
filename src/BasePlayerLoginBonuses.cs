/*
 * Holds one player_login_bonuses row in memory and tracks its persistence state with four flags:
 * isInDB, isModified, isDeleted and isAlreadyInSave. Setters raise isModified only when a value
 * actually changes. Save then inserts or updates through BasePlayerLoginBonusesPeer, Replace
 * writes an upsert unconditionally, and Delete removes the row and evicts the entity from
 * EntityCache. Each of these opens its own connection when none is passed, and closes only that
 * one. Timestamps are stored as milliseconds since the Unix epoch in UTC.
 */
using System;

public class BasePlayerLoginBonuses : IEntityBase
{
	protected bool isInDB;

	protected bool isModified;

	protected bool isDeleted;

	protected bool isAlreadyInSave;

	protected ulong id;

	protected ulong player_id;

	protected ulong login_bonus_id;

	protected ulong received_count;

	protected long created_at;

	protected long updated_at;

	public BasePlayerLoginBonuses()
	{
	}

	public ulong Id()
	{
		return this.id;
	}

	public ulong PlayerId()
	{
		return this.player_id;
	}

	public ulong LoginBonusId()
	{
		return this.login_bonus_id;
	}

	public ulong ReceivedCount()
	{
		return this.received_count;
	}

	public long CreatedAt()
	{
		return this.created_at;
	}

	public DateTime CreatedAtDateTime()
	{
		// Converts the stored milliseconds back from the Unix epoch; for example, created_at
		// 86400000 gives 1970-01-02 00:00 UTC, and the result is always of Utc kind.
		DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return dateTime.AddMilliseconds((double) this.created_at);
	}

	public long UpdatedAt()
	{
		return this.updated_at;
	}

	public DateTime UpdatedAtDateTime()
	{
		DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return dateTime.AddMilliseconds((double) this.updated_at);
	}

	public void SetId(ulong v)
	{
		// Assigning the current value leaves isModified as it was; no setter ever clears the flag,
		// only a successful save, Replace or Hydrate does.
		if (this.id != v)
		{
			this.isModified = true;
		}
		this.id = v;
	}

	public void SetPlayerId(ulong v)
	{
		if (this.player_id != v)
		{
			this.isModified = true;
		}
		this.player_id = v;
	}

	public void SetLoginBonusId(ulong v)
	{
		if (this.login_bonus_id != v)
		{
			this.isModified = true;
		}
		this.login_bonus_id = v;
	}

	public void SetReceivedCount(ulong v)
	{
		if (this.received_count != v)
		{
			this.isModified = true;
		}
		this.received_count = v;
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
		// A DateTime of Local kind is converted to UTC before the subtraction.
		TimeSpan timeSpan = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// Unspecified-kind values are used as-is, so they count as UTC; for example, 1970-01-01
		// 00:00:01 gives 1000. Fractions of a millisecond are dropped by the cast.
		this.SetCreatedAt((long) timeSpan.TotalMilliseconds);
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
		TimeSpan timeSpan = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		this.SetUpdatedAt((long) timeSpan.TotalMilliseconds);
	}

	public void Delete(SQLiteConnection con = null)
	{
		// A second Delete throws unless Replace has cleared isDeleted in between.
		if (this.isDeleted)
		{
			throw new Exception("This object has already been deleted.");
		}
		bool flag = false;
		// flag records that this method opened the connection itself, so only then is the
		// connection closed, on both the failure and the success path.
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			flag = true;
		}
		con.BeginTransaction();
		try
		{
			BasePlayerLoginBonusesPeer.DoDelete(this, con);
			this.isDeleted = true;
			// The cached instance is evicted by id, so later RetrieveByPK calls query the table
			// instead of returning this object.
			EntityCache.RemoveEntityForKey<PlayerLoginBonuses>(this.id);
			con.Commit();
		}
		catch (Exception exception)
		{
			con.RollBack();
			if (flag)
			{
				con.Close(true);
			}
			throw exception;
		}
		if (flag)
		{
			con.Close(false);
		}
	}

	public void Replace(SQLiteConnection con = null)
	{
		bool flag = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			flag = true;
		}
		// When a save of this object is already in progress, Replace writes nothing and only
		// closes a connection it opened.
		if (!this.isAlreadyInSave)
		{
			this.isAlreadyInSave = true;
			con.BeginTransaction();
			try
			{
				// Unlike Save, this writes every field whether or not isModified is set, and it is
				// allowed after Delete because isDeleted is cleared afterwards.
				BasePlayerLoginBonusesPeer.DoUpsert(this, con);
				con.Commit();
			}
			catch (Exception exception)
			{
				con.RollBack();
				this.isAlreadyInSave = false;
				if (flag)
				{
					con.Close(true);
				}
				// On failure isAlreadyInSave is cleared, so later Replace or Save calls on this
				// object still write.
				throw exception;
			}
			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
		if (flag)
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
		bool flag = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			flag = true;
		}
		// The flags are snapshotted so that a failed write restores them and a retried Save
		// repeats the same insert or update.
		bool wasInDB = this.isInDB;
		bool wasModified = this.isModified;
		con.BeginTransaction();
		try
		{
			this.DoSave(con);
			con.Commit();
		}
		catch (Exception exception)
		{
			con.RollBack();
			this.isAlreadyInSave = false;
			this.isInDB = wasInDB;
			this.isModified = wasModified;
			if (flag)
			{
				con.Close(true);
			}
			throw exception;
		}
		if (flag)
		{
			con.Close(false);
		}
	}

	protected void DoSave(SQLiteConnection con)
	{
		// Inserts when the row is not yet stored, updates when it is stored and modified, and
		// writes nothing otherwise; isModified is cleared after any of these.
		if (!this.isAlreadyInSave)
		{
			this.isAlreadyInSave = true;
			if (this.isInDB)
			{
				if (this.isModified)
				{
					BasePlayerLoginBonusesPeer.DoUpdate(this, con);
				}
			}
			else
			{
				BasePlayerLoginBonusesPeer.DoInsert(this, con);
				this.isInDB = true;
			}
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
	}

	public void Hydrate(SQLiteQuery qr)
	{
		this.id = (ulong) qr.GetLongInteger("id");
		this.player_id = (ulong) qr.GetLongInteger("player_id");
		this.login_bonus_id = (ulong) qr.GetLongInteger("login_bonus_id");
		this.received_count = (ulong) qr.GetLongInteger("received_count");
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");
		// Marks the object as stored and clean, so a Save right after Hydrate performs no write
		// until a setter changes a field.
		this.isInDB = true;
		this.isModified = false;
	}

	public override string ToString()
	{
		return string.Format("id: {0}, player_id: {1}, login_bonus_id: {2}, received_count: {3}, created_at: {4}, updated_at: {5}", new object[] { this.id, this.player_id, this.login_bonus_id, this.received_count, this.created_at, this.updated_at });
	}
}
