/*
 * Holds one gachas row in memory: a name, several numeric settings, an optional start time, end
 * time and play count, two flags and two timestamps, plus flags for whether it is stored, changed
 * or deleted. Setters raise the change flag when a value differs. Save goes through DoSave to the
 * peer's DoInsert or DoUpdate, Replace goes to DoUpsert, and Delete goes to DoDelete and then
 * drops the EntityCache entry. Hydrate loads every column from a query row and marks the object as
 * stored and unchanged. Write methods open and close a connection only when the caller passes
 * none.
 */
using System;
using System.Text;

public class BaseGachas: IEntityBase

{
	/// <summary>
	/// Set by a successful insert, upsert or Hydrate; DoSave reads it to choose between insert and
	/// update.
	/// </summary>
	protected bool isInDB;
	protected bool isModified;
	protected bool isDeleted;
	/// <summary>
	/// Stops Save and Replace from writing this object again while a write of it is in progress.
	/// </summary>
	protected bool isAlreadyInSave;
	protected UInt64 id;
	protected string name;
	protected UInt64 gacha_type;
	protected UInt64 cost_type;
	protected UInt64 cost;
	/// <summary>
	/// A new object starts with 1 here; Hydrate replaces it with the stored value.
	/// </summary>
	protected UInt64 playable_type = 1;
	/// <summary>
	/// Null means no value is set; StartsAtDateTime then returns null too.
	/// </summary>
	protected System.Nullable<System.Int64> starts_at;
	protected System.Nullable<System.Int64> ends_at;
	protected UInt64 priority;
	protected System.Nullable<UInt64> playable_count;
	protected bool is_display_banner;
	protected bool has_feature;
	protected System.Int64 created_at;
	protected System.Int64 updated_at;

	public BaseGachas()
	{
	}

	public UInt64 Id()
	{
		return id;
	}

	public string Name()
	{
		// A null name reads as an empty string, so callers never get null from here.
		return name != null ? name : string.Empty;
	}

	public UInt64 GachaType()
	{
		return gacha_type;
	}

	public UInt64 CostType()
	{
		return cost_type;
	}

	public UInt64 Cost()
	{
		return cost;
	}

	public UInt64 PlayableType()
	{
		return playable_type;
	}

	/// <value>
	/// Time in milliseconds since the epoch.
	/// </value>
	public System.Nullable<System.Int64> StartsAt()
	{
		return starts_at;
	}

	public System.Nullable<System.DateTime> StartsAtDateTime()
	{
		if (!this.starts_at.HasValue) return null;
		// Reached only when a value is set, e.g. starts_at 60000 gives 1970-01-01 00:01:00 UTC.
		return (new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds((double)starts_at);
	}

	/// <value>
	/// Time in milliseconds since the epoch.
	/// </value>
	public System.Nullable<System.Int64> EndsAt()
	{
		return ends_at;
	}

	public System.Nullable<System.DateTime> EndsAtDateTime()
	{
		if (!this.ends_at.HasValue) return null;
		return (new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds((double)ends_at);
	}

	public UInt64 Priority()
	{
		return priority;
	}

	public System.Nullable<UInt64> PlayableCount()
	{
		return playable_count;
	}

	public bool IsDisplayBanner()
	{
		return is_display_banner;
	}

	public bool HasFeature()
	{
		return has_feature;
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

	public void SetId(UInt64 v)
	{
		// DoUpdate finds the row by this id, so changing it on a stored object makes the next Save
		// update the row with the new id.
		if (this.id != v)
		{
			this.isModified = true;
		}
		this.id = v;
	}

	public void SetName(string v)
	{
		// String != compares contents, so assigning an equal string flags no change; setting null
		// after a value does flag one, while Name() then returns empty.
		if (this.name != v)
		{
			this.isModified = true;
		}
		this.name = v;
	}

	public void SetGachaType(UInt64 v)
	{
		if (this.gacha_type != v)
		{
			this.isModified = true;
		}
		this.gacha_type = v;
	}

	public void SetCostType(UInt64 v)
	{
		if (this.cost_type != v)
		{
			this.isModified = true;
		}
		this.cost_type = v;
	}

	public void SetCost(UInt64 v)
	{
		if (this.cost != v)
		{
			this.isModified = true;
		}
		this.cost = v;
	}

	public void SetPlayableType(UInt64 v)
	{
		if (this.playable_type != v)
		{
			this.isModified = true;
		}
		this.playable_type = v;
	}

	public void SetStartsAt(System.Nullable<System.Int64> v)
	{
		// Nullables compare with null equal to null and null different from 0, so going from unset
		// to 0 flags a change.
		if (this.starts_at != v)
		{
			this.isModified = true;
		}
		this.starts_at = v;
	}

	/// <summary>
	/// This overload always stores a value; clearing the time needs the nullable overload with
	/// null. Local times are converted to UTC first, and Unspecified ones are taken as UTC.
	/// </summary>
	public void SetStartsAt(System.DateTime v)
	{
		System.TimeSpan timeSpan = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		this.SetStartsAt((System.Int64)timeSpan.TotalMilliseconds);
	}

	public void SetEndsAt(System.Nullable<System.Int64> v)
	{
		if (this.ends_at != v)
		{
			this.isModified = true;
		}
		this.ends_at = v;
	}

	public void SetEndsAt(System.DateTime v)
	{
		// Fractions of a millisecond are dropped by the cast, e.g. 1.9 ms past the epoch gives 1.
		System.TimeSpan timeSpan = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		this.SetEndsAt((System.Int64)timeSpan.TotalMilliseconds);
	}

	public void SetPriority(UInt64 v)
	{
		if (this.priority != v)
		{
			this.isModified = true;
		}
		this.priority = v;
	}

	public void SetPlayableCount(System.Nullable<UInt64> v)
	{
		// Same nullable comparison as SetStartsAt: null and 0 count as different.
		if (this.playable_count != v)
		{
			this.isModified = true;
		}
		this.playable_count = v;
	}

	public void SetIsDisplayBanner(bool v)
	{
		if (this.is_display_banner != v)
		{
			this.isModified = true;
		}
		this.is_display_banner = v;
	}

	public void SetHasFeature(bool v)
	{
		if (this.has_feature != v)
		{
			this.isModified = true;
		}
		this.has_feature = v;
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
		// a passed connection stays open.
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}

		con.BeginTransaction();
		try
		{
			BaseGachasPeer.DoDelete(this, con);
			this.isDeleted = true;
			// Removing the cached object makes a later lookup by this id read the table.
			EntityCache.RemoveEntityForKey<Gachas>(this.id);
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

		// Skips the write when a save or replace of this object is already in progress.
		if (!this.isAlreadyInSave)
		{
			this.isAlreadyInSave = true;
			con.BeginTransaction();
			try
			{
				BaseGachasPeer.DoUpsert(this, con);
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
			// isDeleted is cleared here, so unlike Save this can write a deleted object back.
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

		// DoSave may set isInDB and clear isModified before Commit fails; restoring them lets a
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
				if (isInDB)
				{
					// A stored object with no change sends no query, but isModified still ends up
					// false.
					if (isModified)
					{
						BaseGachasPeer.DoUpdate(this, con);
					}
				} else {
					BaseGachasPeer.DoInsert(this, con);
					// Set right after the insert, so a later Save of this object updates instead
					// of inserting again.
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
		this.name = qr.GetString("name");
		this.gacha_type = (UInt64)qr.GetLongInteger("gacha_type");
		this.cost_type = (UInt64)qr.GetLongInteger("cost_type");
		this.cost = (UInt64)qr.GetLongInteger("cost");
		this.playable_type = (UInt64)qr.GetLongInteger("playable_type");
		this.starts_at = qr.GetNullableLongInteger("starts_at");
		this.ends_at = qr.GetNullableLongInteger("ends_at");
		this.priority = (UInt64)qr.GetLongInteger("priority");
		{
			// The nullable long becomes a nullable UInt64, and null stays null.
			System.Nullable<long> v = qr.GetNullableLongInteger("playable_count");
			this.playable_count = v.HasValue ? (UInt64?)v.Value : null; }
		// Any non-zero integer reads as true, e.g. 2 gives true.
		this.is_display_banner = qr.GetInteger("is_display_banner") == 0 ? false : true;
		this.has_feature = qr.GetInteger("has_feature") == 0 ? false : true;
		this.created_at = (System.Int64)qr.GetLongInteger("created_at");
		this.updated_at = (System.Int64)qr.GetLongInteger("updated_at");
		this.isInDB = true;
		this.isModified = false;
	}


	public override string ToString()
	{
		// A null name and unset nullable fields print as empty text.
		return string.Format("id: {0}, name: {1}, gacha_type: {2}, cost_type: {3}, cost: {4}, playable_type: {5}, starts_at: {6}, ends_at: {7}, priority: {8}, playable_count: {9}, is_display_banner: {10}, has_feature: {11}, created_at: {12}, updated_at: {13}",            id, name, gacha_type, cost_type, cost, playable_type, starts_at, ends_at, priority, playable_count, is_display_banner, has_feature, created_at, updated_at);
	}
}
