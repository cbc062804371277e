/*
 * Holds one row of gacha_item_each_rarity_elements in memory, together with flags for whether it
 * is stored, changed, deleted or in the middle of a write. Setters mark the object as modified
 * only when a value really changes. Save then inserts or updates through
 * BaseGachaItemEachRarityElementsPeer, Replace upserts, and Delete removes both the row and the
 * cached entry. Hydrate fills the fields from a query row and marks the object as stored and
 * unchanged.
 */
using System;

public class BaseGachaItemEachRarityElements : IEntityBase {

	// --- (properties fields)
	protected bool isInDB;
	/// <summary>
	/// Set by any setter that changes a value and cleared only by a successful write or by Hydrate;
	/// DoSave sends an UPDATE only while it is set.
	/// </summary>
	protected bool isModified;
	protected bool isDeleted;
	/// <summary>
	/// Keeps DoSave and Replace from writing this object again while a write is underway; it is
	/// cleared both on success and on failure.
	/// </summary>
	protected bool isAlreadyInSave;
	protected UInt64 id;
	protected UInt64 rarity;
	protected UInt64 element;
	protected UInt64 item_id;
	protected UInt64 count;
	protected UInt64 rate;
	/// <summary>
	/// Milliseconds since the Unix epoch in UTC; 86400000 reads back through CreatedAtDateTime as
	/// exactly one day after the epoch.
	/// </summary>
	protected Int64 created_at;
	protected Int64 updated_at;

	// --- (properties getter methods)
	public UInt64 Id() { return id; }
	public UInt64 Rarity() { return rarity; }
	public UInt64 Element() { return element; }
	public UInt64 ItemId() { return item_id; }
	public UInt64 Count() { return count; }
	public UInt64 Rate() { return rate; }
	public Int64 CreatedAt() { return created_at; }
	public DateTime CreatedAtDateTime() { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((double)created_at); }
	public Int64 UpdatedAt() { return updated_at; }
	public DateTime UpdatedAtDateTime() { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((double)updated_at); }

	// --- (properties setter methods)
	public void SetId(UInt64 v) { if (id != v) { isModified = true; } id = v; }
	public void SetRarity(UInt64 v) { if (rarity != v) { isModified = true; } rarity = v; }
	public void SetElement(UInt64 v) { if (element != v) { isModified = true; } element = v; }
	public void SetItemId(UInt64 v) { if (item_id != v) { isModified = true; } item_id = v; }
	public void SetCount(UInt64 v) { if (count != v) { isModified = true; } count = v; }
	public void SetRate(UInt64 v) { if (rate != v) { isModified = true; } rate = v; }
	public void SetCreatedAt(Int64 v) { if (created_at != v) { isModified = true; } created_at = v; }
	/// <summary>
	/// The reverse of CreatedAtDateTime; the fractional milliseconds are cut off by the cast, and a
	/// Local DateTime is converted to UTC first.
	/// </summary>
	public void SetCreatedAt(DateTime v) { SetCreatedAt((Int64)(((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds)); }
	public void SetUpdatedAt(Int64 v) { if (updated_at != v) { isModified = true; } updated_at = v; }
	public void SetUpdatedAt(DateTime v) { SetUpdatedAt((Int64)(((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds)); }

	// --- (standard public methods)
	public void Delete(SQLiteConnection con = null)
	{
		// A second Delete throws, and Save refuses any object that has been deleted.
		if (isDeleted)
		{
			throw new Exception("This object has already been deleted.");
		}
		bool isCommitted = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isCommitted = true;
		}
		con.BeginTransaction();
		try
		{
			BaseGachaItemEachRarityElementsPeer.DoDelete(this, con);
			isDeleted = true;
			// The cached entry is removed so that RetrieveByPK stops returning this object from
			// EntityCache.
			EntityCache.RemoveEntityForKey<GachaItemEachRarityElements>(id);
			con.Commit();
		}
		catch(Exception e)
		{
			con.RollBack();
			if (isCommitted)
			{
				con.Close(true);
			}
			throw e;
		}
		if (isCommitted)
		{
			con.Close();
		}
	}

	public void Replace(SQLiteConnection con = null)
	{
		bool isCommitted = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isCommitted = true;
		}
		// While a write for this object is underway nothing is written, and only the connection
		// handling below runs.
		if (!isAlreadyInSave)
		{
			isAlreadyInSave = true;
			con.BeginTransaction();
			try
			{
				BaseGachaItemEachRarityElementsPeer.DoUpsert(this, con);
				con.Commit();
			}
			catch(Exception e)
			{
				con.RollBack();
				isAlreadyInSave = false;
				if (isCommitted)
				{
					con.Close(true);
				}
				// On failure isAlreadyInSave is cleared before the exception leaves, so later
				// Replace or DoSave calls on this object still write.
				throw e;
			}
			// After a successful upsert the row exists, so the object counts as stored and
			// unchanged, even if it was deleted before.
			isInDB = true;
			isDeleted = false;
			isModified = false;
			isAlreadyInSave = false;
		}
		if (isCommitted)
		{
			con.Close();
		}
	}

	public void Save(SQLiteConnection con = null)
	{
		if (isDeleted)
		{
			throw new Exception("You cannot save an object that has been deleted.");
		}
		bool isCommitted = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isCommitted = true;
		}
		// Kept so a failed write can restore the flags; otherwise a rolled-back insert would leave
		// isInDB true, and the next Save would issue an UPDATE instead of an INSERT.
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
			isAlreadyInSave = false;
			isInDB = wasInDB;
			isModified = wasModified;
			if (isCommitted)
			{
				con.Close(true);
			}
			throw e;
		}
		if (isCommitted)
		{
			con.Close();
		}
	}

	protected void DoSave(SQLiteConnection con)
	{
		if (!isAlreadyInSave)
		{
			isAlreadyInSave = true;
			// A stored object with no changes issues no SQL at all but still has its flags reset.
			if (isInDB)
			{
				// - we want to update
				if (isModified)
				{
					BaseGachaItemEachRarityElementsPeer.DoUpdate(this, con);
				}
			}
			else
			{
				// - we want to insert
				BaseGachaItemEachRarityElementsPeer.DoInsert(this, con);
				isInDB = true;
			}
			isModified = false;
			isAlreadyInSave = false;
		}
	}

	// --- (hydrate method)
	public void Hydrate(SQLiteQuery qr)
	{
		// Each column is read as a signed 64-bit value and then cast, so a stored -1 would read
		// back as 18446744073709551615.
		id = (UInt64)qr.GetLongInteger("id");
		rarity = (UInt64)qr.GetLongInteger("rarity");
		element = (UInt64)qr.GetLongInteger("element");
		item_id = (UInt64)qr.GetLongInteger("item_id");
		count = (UInt64)qr.GetLongInteger("count");
		rate = (UInt64)qr.GetLongInteger("rate");
		created_at = qr.GetLongInteger("created_at");
		updated_at = qr.GetLongInteger("updated_at");
		isInDB = true;
		isModified = false;
	}

	// --- (object do string convert)
	public override string ToString()
	{
		return string.Format("id: {0}, rarity: {1}, element: {2}, item_id: {3}, count: {4}, rate: {5}, created_at: {6}, updated_at: {7}", id, rarity, element, item_id, count, rate, created_at, updated_at);
	}
}
