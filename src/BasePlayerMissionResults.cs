/*
 * Mirrors a player_mission_results row, adding achieved_count and mission_status, and keeps the
 * same four persistence flags that decide what Save, Replace and Delete send through
 * BasePlayerMissionResultsPeer. Any setter that changes a value marks the object modified. Save
 * inserts a new object, updates a modified stored one and otherwise writes nothing. Replace
 * upserts regardless of the flags, and Delete removes the row and evicts the cached
 * PlayerMissionResults by id. Timestamps are Unix-epoch milliseconds.
 */
using System;
using UnityEngine;

public class BasePlayerMissionResults : IEntityBase
{
	protected bool isInDB;

	protected bool isModified;

	protected bool isDeleted;

	protected bool isAlreadyInSave;

	protected ulong id;

	protected ulong player_id;

	protected ulong mission_id;

	protected ulong achieved_count;

	protected ulong mission_status;

	protected long created_at;

	protected long updated_at;

	public BasePlayerMissionResults()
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

	public ulong MissionId()
	{
		return this.mission_id;
	}

	public ulong AchievedCount()
	{
		return this.achieved_count;
	}

	public ulong MissionStatus()
	{
		return this.mission_status;
	}

	public long CreatedAt()
	{
		return this.created_at;
	}

	public DateTime CreatedAtDateTime()
	{
		DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// For example, created_at 1500 yields 1970-01-01 00:00:01.500 UTC.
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
		// The flag is raised only on a real change and never lowered by a setter; Save, Replace
		// and Hydrate clear it.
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

	public void SetMissionId(ulong v)
	{
		if (this.mission_id != v)
		{
			this.isModified = true;
		}
		this.mission_id = v;
	}

	public void SetAchievedCount(ulong v)
	{
		if (this.achieved_count != v)
		{
			this.isModified = true;
		}
		this.achieved_count = v;
	}

	public void SetMissionStatus(ulong v)
	{
		if (this.mission_status != v)
		{
			this.isModified = true;
		}
		this.mission_status = v;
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
		// A local time is converted to UTC before the subtraction.
		TimeSpan timeSpan = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// An Unspecified-kind value is treated as UTC, and any sub-millisecond part is cut off by
		// the cast to long.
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
		// Deleting twice throws; Replace is the only path here that clears isDeleted again.
		if (this.isDeleted)
		{
			throw new Exception("This object has already been deleted.");
		}
		bool flag = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			flag = true;
		}
		con.BeginTransaction();
		try
		{
			BasePlayerMissionResultsPeer.DoDelete(this, con);
			this.isDeleted = true;
			// Evicting by id makes later cached lookups query the table instead of returning this
			// instance.
			EntityCache.RemoveEntityForKey<PlayerMissionResults>(this.id);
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
		// When a save of this object is already in progress, Replace skips the write and only
		// closes a connection it opened.
		if (!this.isAlreadyInSave)
		{
			this.isAlreadyInSave = true;
			con.BeginTransaction();
			try
			{
				BasePlayerMissionResultsPeer.DoUpsert(this, con);
				con.Commit();
			}
			catch (Exception exception)
			{
				this.isAlreadyInSave = false;
				con.RollBack();
				if (flag)
				{
					con.Close(true);
				}
				// isAlreadyInSave is cleared on failure, so later Replace or Save calls still write.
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
		// Restoring these on failure lets a retried Save repeat the insert or update that was
		// rolled back.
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
			// isAlreadyInSave needs no reset here because the finally block in DoSave has already
			// cleared it.
			con.RollBack();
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
		if (!this.isAlreadyInSave)
		{
			this.isAlreadyInSave = true;
			try
			{
				// There are three outcomes: insert when not yet stored, update when stored and
				// modified, and nothing when stored and unchanged.
				if (this.isInDB)
				{
					if (this.isModified)
					{
						BasePlayerMissionResultsPeer.DoUpdate(this, con);
					}
				}
				else
				{
					BasePlayerMissionResultsPeer.DoInsert(this, con);
					this.isInDB = true;
				}
				this.isModified = false;
			}
			finally
			{
				// The finally block keeps isAlreadyInSave from staying set after a failed peer
				// call, which would otherwise make every later Save and Replace skip silently.
				this.isAlreadyInSave = false;
			}
		}
	}

	public void Hydrate(SQLiteQuery qr)
	{
		this.id = (ulong) qr.GetLongInteger("id");
		this.player_id = (ulong) qr.GetLongInteger("player_id");
		this.mission_id = (ulong) qr.GetLongInteger("mission_id");
		this.achieved_count = (ulong) qr.GetLongInteger("achieved_count");
		this.mission_status = (ulong) qr.GetLongInteger("mission_status");
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");
		// Loading from a row marks the object as stored and clean, so a Save right after Hydrate
		// writes nothing.
		this.isInDB = true;
		this.isModified = false;
	}

	public override string ToString()
	{
		return string.Format("id: {0}, player_id: {1}, mission_id: {2}, achieved_count: {3}, mission_status: {4}, created_at: {5}, updated_at: {6}", new object[] { this.id, this.player_id, this.mission_id, this.achieved_count, this.mission_status, this.created_at, this.updated_at });
	}
}
