/*
 * Holds one player_stamps row in memory (id, player, stamp category and two millisecond Unix-epoch
 * timestamps) and tracks its persistence state in four flags. Setters mark the object modified
 * only when a value changes, and Hydrate loads a query row and marks it stored and unmodified.
 * Save, Replace and Delete each wrap a BasePlayerStampsPeer call in a transaction. They use the
 * connection they are given, or take one from DataBaseManager and close it before returning. Save
 * inserts when isInDB is false and updates only when isModified is true.
 */
using System;

public class BasePlayerStamps : IEntityBase
{
	protected bool isInDB;
	protected bool isModified;
	protected bool isDeleted;
	/// <summary>
	/// Set while DoSave or Replace runs, so a nested call on the same object returns without
	/// writing.
	/// </summary>
	protected bool isAlreadyInSave;
	protected ulong id;
	protected ulong player_id;
	protected ulong stamp_category_id;
	protected long created_at;
	protected long updated_at;

	/* Public Methods  */

	public BasePlayerStamps ()
	{
	}

	public ulong Id ()
	{
		return this.id;
	}

	public ulong PlayerId ()
	{
		return this.player_id;
	}

	public ulong StampCategoryId ()
	{
		return this.stamp_category_id;
	}

	public long CreatedAt ()
	{
		return this.created_at;
	}

	public DateTime CreatedAtDateTime ()
	{
		// Example: created_at 86400000 yields 1970-01-02 00:00 with Kind Utc.
		return new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds (this.created_at);
	}

	public long UpdatedAt ()
	{
		return this.updated_at;
	}

	public DateTime UpdatedAtDateTime ()
	{
		return new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds (this.updated_at);
	}


	public void SetId (ulong v)
	{
		// Only a differing value sets the flag, and no setter clears it, so setting a field back
		// to its old value leaves isModified true.
		if (this.id != v) {
			this.isModified = true;
		}
		this.id = v;
	}

	public void SetPlayerId (ulong v)
	{
		if (this.player_id != v) {
			this.isModified = true;
		}
		this.player_id = v;
	}

	public void SetStampCategoryId (ulong v)
	{
		if (this.stamp_category_id != v) {
			this.isModified = true;
		}
		this.stamp_category_id = v;
	}

	public void SetCreatedAt (long v)
	{
		if (this.created_at != v) {
			this.isModified = true;
		}
		this.created_at = v;
	}

	public void SetCreatedAt (DateTime v)
	{
		// A Local DateTime is converted to UTC before subtracting; fractional milliseconds are
		// truncated by the cast.
		TimeSpan dateTimeSpan = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		this.SetCreatedAt ((long)dateTimeSpan.TotalMilliseconds);
	}

	public void SetUpdatedAt (long v)
	{
		if (this.updated_at != v) {
			this.isModified = true;
		}
		this.updated_at = v;
	}

	public void SetUpdatedAt (DateTime v)
	{
		// Kind Unspecified is not converted and is treated as UTC. Example: 1970-01-01
		// 00:00:01.0005 UTC gives 1000.5 ms, stored as 1000.
		TimeSpan dateTimeSpan = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		this.SetUpdatedAt ((long)dateTimeSpan.TotalMilliseconds);
	}



	public void Delete (SQLiteConnection con = null)
	{
		// A second Delete on the same instance throws before any connection is taken.
		if (this.isDeleted) {
			throw new Exception ("This object has already been deleted.");
		}

		bool commitOnClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			commitOnClose = true;
		}

		con.BeginTransaction ();
		try {
			BasePlayerStampsPeer.DoDelete (this, con);
			this.isDeleted = true;
			// Runs only after DoDelete succeeds, so a failed delete leaves the cache entry and
			// isDeleted unchanged.
			EntityCache.RemoveEntityForKey<PlayerStamps>(this.id);
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			if (commitOnClose) {
				con.Close (true);
			}
			throw e;
		}

		if (commitOnClose) {
			con.Close (false);
		}
	}

	// insert or overwrite, bypass normal save behaviors
	public void Replace (SQLiteConnection con = null)
	{
		bool commitOnClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			commitOnClose = true;
		}
		

		// When a save is already running on this object, the upsert is skipped, but a connection
		// taken here is still closed.
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
			con.BeginTransaction ();
			try {
				BasePlayerStampsPeer.DoUpsert (this, con);
				con.Commit ();
			} catch (Exception e) {
				con.RollBack ();
				this.isAlreadyInSave = false;
				if (commitOnClose) {
					con.Close (true);
				}
				throw e;
			}
			// After a successful upsert the object counts as stored and clean, and an instance
			// that was deleted becomes savable again.
			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			this.isAlreadyInSave = false;

		}

		if (commitOnClose) {
			con.Close (false);
		}
	}

	public void Save (SQLiteConnection con = null)
	{
		if (this.isDeleted) {
			throw new Exception ("You cannot save an object that has been deleted.");
		}
		
		bool commitOnClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			commitOnClose = true;
		}
		// Snapshot of the flags, so a failed insert or update does not leave isInDB or isModified
		// describing a write that was rolled back.
		bool wasInDB = this.isInDB;
		bool wasModified = this.isModified;
		con.BeginTransaction ();
		try {
			this.DoSave (con);
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			this.isInDB = wasInDB;
			this.isModified = wasModified;
			if (commitOnClose) {
				con.Close (true);
			}
			throw e;
		}
		
		if (commitOnClose) {
			con.Close (false);
		}
	}



	protected void DoSave (SQLiteConnection con)
	{
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
		
			try {
				// A stored but unmodified object issues no SQL, and isModified is cleared either
				// way once the branch succeeds.
				if (this.isInDB) {
					if (this.isModified) {
						BasePlayerStampsPeer.DoUpdate (this, con);
					}
				} else {
					BasePlayerStampsPeer.DoInsert (this, con);
					isInDB = true;
				}
				this.isModified = false;
			} finally {
				this.isAlreadyInSave = false;
			}
		}
	}

	public void Hydrate (SQLiteQuery qr)
	{
		// Columns are read as signed longs and cast, so a stored -1 would become
		// 18446744073709551615.
		this.id = (ulong)qr.GetLongInteger ("id");
		this.player_id = (ulong)qr.GetLongInteger ("player_id");
		this.stamp_category_id = (ulong)qr.GetLongInteger ("stamp_category_id");
		this.created_at = qr.GetLongInteger ("created_at");
		this.updated_at = qr.GetLongInteger ("updated_at");
		// isDeleted and isAlreadyInSave are left as they were.
		this.isInDB = true;
		this.isModified = false;
	}

	public override string ToString ()
	{

		return string.
			Format ("id: {0}, player_id: {1}, stamp_category_id: {2}, created_at: {3}, updated_at: {4}",
		                this.id ,  this.player_id ,  this.stamp_category_id ,  this.created_at ,  this.updated_at );
	}
}
