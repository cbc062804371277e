/*
 * Holds one ranking row in memory and writes it to the database through BasePlayerRankingsPeer.
 * Each setter raises isModified only when the new value differs from the stored one. Save then
 * uses isInDB and isModified to choose an insert, an update or no write at all. Hydrate fills
 * every field from a query row and marks the object as stored and unchanged. Save, Replace and
 * Delete each borrow a connection from DataBaseManager when none is passed, wrap the peer call in
 * a transaction, and close only a connection they opened themselves, passing true after a failure
 * and false after success.
 */
using System;
using System.Text;

public class BasePlayerRankings : IEntityBase
{
	/// <summary>
	/// Set by Hydrate, by a finished insert and by Replace; DoSave reads it to choose UPDATE over
	/// INSERT.
	/// </summary>
	protected bool isInDB;
	/// <summary>
	/// Raised by any setter that changes a value; cleared by Hydrate, by a finished DoSave and by a
	/// successful Replace.
	/// </summary>
	protected bool isModified;
	/// <summary>
	/// Set by Delete; it makes Save and a second Delete throw, but a successful Replace clears it
	/// again.
	/// </summary>
	protected bool isDeleted;
	/// <summary>
	/// Guards DoSave and Replace against a nested call on the same object: while it is true, such a
	/// call skips the write.
	/// </summary>
	protected bool isAlreadyInSave;

	protected ulong id;
	/// <summary>
	/// Milliseconds since the Unix epoch in UTC, as DateDateTime reads it.
	/// </summary>
	protected long date;
	protected ulong rank;
	protected ulong rank_type;
	protected ulong value;
	protected ulong player_id;
	protected string player_name;
	protected ulong player_unit_id;
	protected ulong player_unit_character_id;
	protected ulong player_unit_level;
	protected ulong player_unit_rarity;
	protected ulong player_unit_element;

	public BasePlayerRankings()
	{
		
	}

	public ulong Id()
	{
		return this.id;
	}

	public long Date()
	{
		return this.date;
	}
	public DateTime DateDateTime()
	{
		// Example: a date of 86400000 gives one day after the epoch, with Kind Utc.
		return new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(this.date);
	}

	public ulong Rank()
	{
		return this.rank;
	}

	public ulong RankType()
	{
		return this.rank_type;
	}

	public ulong Value()
	{
		return this.value;
	}

	public ulong PlayerId()
	{
		return this.player_id;
	}

	public string PlayerName()
	{
		// Callers never see null, so the peer's statements bind an empty string when no name was
		// set.
		return this.player_name != null ? this.player_name : string.Empty;
	}

	public ulong PlayerUnitId()
	{
		return this.player_unit_id;
	}

	public ulong PlayerUnitCharacterId()
	{
		return this.player_unit_character_id;
	}

	public ulong PlayerUnitLevel()
	{
		return this.player_unit_level;
	}

	public ulong PlayerUnitRarity()
	{
		return this.player_unit_rarity;
	}

	public ulong PlayerUnitElement()
	{
		return this.player_unit_element;
	}


	public void SetId(ulong v)
	{
		// isModified is only ever raised here, never lowered, so setting a field back to its old
		// value still leaves the object marked as changed.
		if (this.id != v) {
			this.isModified = true;
		}
		this.id = v;
	}

	public void SetDate(long v)
	{
		if (this.date != v) {
			this.isModified = true;
		}
		this.date = v;
	}
	/// <summary>
	/// Converts to epoch milliseconds and drops any fractional millisecond. A Local DateTime is
	/// converted to UTC first; an Unspecified one is subtracted as is.
	/// </summary>
	public void SetDate(DateTime v)
	{
		// Pre-epoch values truncate toward zero, so -1.5 ms becomes -1.
		TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		SetDate ((long)span.TotalMilliseconds);
	}

	public void SetRank(ulong v)
	{
		if (this.rank != v) {
			this.isModified = true;
		}
		this.rank = v;
	}

	public void SetRankType(ulong v)
	{
		if (this.rank_type != v) {
			this.isModified = true;
		}
		this.rank_type = v;
	}

	public void SetValue(ulong v)
	{
		if (this.value != v) {
			this.isModified = true;
		}
		this.value = v;
	}

	public void SetPlayerId(ulong v)
	{
		if (this.player_id != v) {
			this.isModified = true;
		}
		this.player_id = v;
	}

	public void SetPlayerName(string v)
	{
		// String inequality compares contents. A null name and an empty one count as different
		// here, even though PlayerName returns empty for both.
		if (this.player_name != v) {
			this.isModified = true;
		}
		this.player_name = v;
	}

	public void SetPlayerUnitId(ulong v)
	{
		if (this.player_unit_id != v) {
			this.isModified = true;
		}
		this.player_unit_id = v;
	}

	public void SetPlayerUnitCharacterId(ulong v)
	{
		if (this.player_unit_character_id != v) {
			this.isModified = true;
		}
		this.player_unit_character_id = v;
	}

	public void SetPlayerUnitLevel(ulong v)
	{
		if (this.player_unit_level != v) {
			this.isModified = true;
		}
		this.player_unit_level = v;
	}

	public void SetPlayerUnitRarity(ulong v)
	{
		if (this.player_unit_rarity != v) {
			this.isModified = true;
		}
		this.player_unit_rarity = v;
	}

	public void SetPlayerUnitElement(ulong v)
	{
		if (this.player_unit_element != v) {
			this.isModified = true;
		}
		this.player_unit_element = v;
	}


	public void Delete(SQLiteConnection con = null)
	{
		// A second Delete on the same object throws before any database work.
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
			BasePlayerRankingsPeer.DoDelete (this, con);
			this.isDeleted = true;
			// Dropping the cache entry makes RetrieveByPK go to the database next time instead of
			// handing back this deleted object.
			EntityCache.RemoveEntityForKey<PlayerRankings>(this.id);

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

		// If a save of this object is already running, no write happens, and the method only
		// closes its own connection.
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;

			con.BeginTransaction ();
			try {
				BasePlayerRankingsPeer.DoUpsert(this, con);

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

			// A successful upsert means the row exists, so the object becomes stored, undeleted
			// and unchanged whatever its state was before.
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

		// The flags are copied so a rollback can restore them, because DoSave may already have set
		// isInDB or cleared isModified before Commit failed.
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

	protected void DoSave(SQLiteConnection con)
	{
		// isAlreadyInSave is cleared when the write finishes, whether or not DoInsert or
		// DoUpdate throws.
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;

			try {
				// A stored and unchanged object runs no statement, but isModified is still cleared
				// below.
				if (this.isInDB) {
					if (this.isModified) {
						BasePlayerRankingsPeer.DoUpdate (this, con);
					}
				} else {
					BasePlayerRankingsPeer.DoInsert (this, con);
					// Set only after the insert returns, so a failed insert leaves the object
					// marked as not stored.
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
		// GetLongInteger yields a signed long, and in the default unchecked context a negative
		// stored value maps to a large ulong, for example -1 to 18446744073709551615.
		this.id = (ulong)qr.GetLongInteger("id");
		this.date = qr.GetLongInteger("date");
		this.rank = (ulong)qr.GetLongInteger("rank");
		this.rank_type = (ulong)qr.GetLongInteger("rank_type");
		this.value = (ulong)qr.GetLongInteger("value");
		this.player_id = (ulong)qr.GetLongInteger("player_id");
		this.player_name = qr.GetString("player_name");
		this.player_unit_id = (ulong)qr.GetLongInteger("player_unit_id");
		this.player_unit_character_id = (ulong)qr.GetLongInteger("player_unit_character_id");
		this.player_unit_level = (ulong)qr.GetLongInteger("player_unit_level");
		this.player_unit_rarity = (ulong)qr.GetLongInteger("player_unit_rarity");
		this.player_unit_element = (ulong)qr.GetLongInteger("player_unit_element");
		this.isInDB = true;
		this.isModified = false;
	}

	public override string ToString()
	{
		return string.Format("id: {0}, date: {1}, rank: {2}, rank_type: {3}, value: {4}, player_id: {5}, player_name: {6}, player_unit_id: {7}, player_unit_character_id: {8}, player_unit_level: {9}, player_unit_rarity: {10}, player_unit_element: {11}", this.id, this.date, this.rank, this.rank_type, this.value, this.player_id, this.player_name, this.player_unit_id, this.player_unit_character_id, this.player_unit_level, this.player_unit_rarity, this.player_unit_element);
	}



}
