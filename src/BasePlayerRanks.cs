/*
 * Holds one row of player ranks, with a nullable rank and two epoch-millisecond timestamps, and
 * saves, replaces or deletes it through BasePlayerRanksPeer. Setters raise isModified only on a
 * real change. Save then inserts, updates or skips the write based on isInDB and isModified, and
 * restores both flags if the transaction fails. Hydrate loads a row and marks the object as stored
 * and unchanged, while Delete also drops the entity from EntityCache.
 */
using System;

public class BasePlayerRanks : IEntityBase
{
	protected bool isInDB;
	protected bool isModified;
	protected bool isDeleted;
	/// <summary>
	/// True while DoSave or Replace is writing; a nested call on the same object then does nothing.
	/// </summary>
	protected bool isAlreadyInSave;

	protected ulong id;
	/// <summary>
	/// Null means the column held null; Hydrate reads it with GetNullableLongInteger.
	/// </summary>
	protected ulong? rank;
	protected ulong max_friend;
	/// <summary>
	/// Both timestamps are milliseconds since the Unix epoch. Save and Replace write them as they
	/// are; this class never stamps them automatically.
	/// </summary>
	protected long created_at;
	protected long updated_at;

	public BasePlayerRanks()
	{
		
	}

	public ulong Id()
	{
		return this.id;
	}

	public ulong? Rank()
	{
		return this.rank;
	}

	public ulong MaxFriend()
	{
		return this.max_friend;
	}

	public long CreatedAt()
	{
		return this.created_at;
	}
	public DateTime CreatedAtDateTime()
	{
		// Example: a created_at of 3600000 gives one hour after the epoch, with Kind Utc.
		return new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(this.created_at);
	}

	public long UpdatedAt()
	{
		return this.updated_at;
	}
	public DateTime UpdatedAtDateTime()
	{
		return new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(this.updated_at);
	}


	public void SetId(ulong v)
	{
		if (this.id != v) {
			this.isModified = true;
		}
		this.id = v;
	}

	public void SetRank(ulong? v)
	{
		// The lifted comparison treats null and null as equal but null and 0 as different, so
		// switching between those two marks the object modified.
		if (this.rank != v) {
			this.isModified = true;
		}
		this.rank = v;
	}

	public void SetMaxFriend(ulong v)
	{
		if (this.max_friend != v) {
			this.isModified = true;
		}
		this.max_friend = v;
	}

	public void SetCreatedAt(long v)
	{
		if (this.created_at != v) {
			this.isModified = true;
		}
		this.created_at = v;
	}
	public void SetCreatedAt(DateTime v)
	{
		// A Local value is converted to UTC first, and the long cast drops fractions of a
		// millisecond, so 2.7 ms becomes 2.
		TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		SetCreatedAt ((long)span.TotalMilliseconds);
	}

	public void SetUpdatedAt(long v)
	{
		if (this.updated_at != v) {
			this.isModified = true;
		}
		this.updated_at = v;
	}
	public void SetUpdatedAt(DateTime v)
	{
		TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		SetUpdatedAt ((long)span.TotalMilliseconds);
	}


	public void Delete(SQLiteConnection con = null)
	{
		// A second Delete on the same object throws before touching the database.
		if (this.isDeleted) {
			throw new Exception ("This object has already been deleted.");
		}

		bool isManaged = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			isManaged = true;
		}

		con.BeginTransaction ();
		try {
			BasePlayerRanksPeer.DoDelete (this, con);
			this.isDeleted = true;
			// Removing the cached entity makes later lookups by this id go to the database.
			EntityCache.RemoveEntityForKey<PlayerRanks>(this.id);

			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			if (isManaged) {
				con.Close (true);
			}
			throw e;
		}

		if (isManaged) {
			con.Close (false);
		}
	}

	public void Replace(SQLiteConnection con = null)
	{
		bool isManaged = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			isManaged = true;
		}

		// Runs even after Delete, and on success clears isDeleted, so a deleted object can be
		// written back this way although Save refuses it.
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;

			con.BeginTransaction ();
			try {
				BasePlayerRanksPeer.DoUpsert(this, con);

				con.Commit ();
			} catch (Exception e) {
				// Cleared before rethrowing so that a later call can try again.
				this.isAlreadyInSave = false;
				con.RollBack ();
				if (isManaged) {
					con.Close (true);
				}
				throw e;
			}

			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			this.isAlreadyInSave = false;
		}

		if (isManaged) {
			con.Close (false);
		}
	}

	public void Save(SQLiteConnection con = null)
	{
		if (this.isDeleted) {
			throw new Exception ("You cannot save an object that has been deleted.");
		}

		bool isManaged = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			isManaged = true;
		}

		// The flags are copied because DoSave may change them before Commit fails, and the
		// rollback must restore them.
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
			if (isManaged) {
				con.Close (true);
			}
			throw e;
		}

		if (isManaged) {
			con.Close (false);
		}
	}

	/// <summary>
	/// isAlreadyInSave is cleared again when the save ends, whether or not it succeeds.
	/// </summary>
	protected void DoSave(SQLiteConnection con)
	{
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;

			try {
				if (this.isInDB) {
					// A stored, unchanged object runs no statement but still has isModified
					// cleared.
					if (this.isModified) {
						BasePlayerRanksPeer.DoUpdate (this, con);
					}
				} else {
					BasePlayerRanksPeer.DoInsert (this, con);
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
		this.id = (ulong)qr.GetLongInteger("id");
		// A null column stays null rather than becoming 0.
		this.rank = (ulong?)qr.GetNullableLongInteger("rank");
		this.max_friend = (ulong)qr.GetLongInteger("max_friend");
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");
		this.isInDB = true;
		this.isModified = false;
	}

	public override string ToString()
	{
		return string.Format("id: {0}, rank: {1}, max_friend: {2}, created_at: {3}, updated_at: {4}", this.id, this.rank, this.max_friend, this.created_at, this.updated_at);
	}



}
