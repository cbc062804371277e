/*
 * Holds one row of the acquire_item_each_rarity_and_elements table in memory and tracks whether it
 * is stored, has unsaved changes or was deleted. Setters raise isModified only when the new value
 * differs, and Hydrate fills every field from a query row and clears that flag. Save, Replace and
 * Delete each run inside a transaction on a supplied connection or one they obtain and close, and
 * pass the SQL work to BaseAcquireItemEachRarityAndElementsPeer, changing the flags only as far as
 * the outcome allows.
 */
using System;

public class BaseAcquireItemEachRarityAndElements : IEntityBase
{
	/// <summary>
	/// isInDB decides in DoSave whether a Save inserts or updates; while isAlreadyInSave is set,
	/// DoSave and Replace skip their writes for this object.
	/// </summary>
	protected bool isInDB;
	protected bool isModified;
	protected bool isDeleted;
	protected bool isAlreadyInSave;
	
	protected UInt64 id;
	protected UInt64 rarity;
	protected UInt64 element;
	/// <summary>
	/// item_id is the only nullable column; ItemId hands null to Bind unchanged and Hydrate reads
	/// SQL NULL back as null.
	/// </summary>
	protected UInt64? item_id;
	protected UInt64 count;
	protected UInt64 rate;
	protected Int64 created_at;
	protected Int64 updated_at;
	
	public BaseAcquireItemEachRarityAndElements()
	{
	}
	
	public UInt64 Id(){return id;}
	public UInt64 Rarity(){return rarity;}
	public UInt64 Element(){return element;}
	public UInt64? ItemId(){return item_id;}
	public UInt64 Count(){return count;}
	public UInt64 Rate(){return rate;}
	public Int64 CreatedAt(){return created_at;}
	/// <summary>
	/// Timestamps are milliseconds since 1970-01-01 UTC; for example created_at 86400000 gives
	/// 1970-01-02 00:00 UTC.
	/// </summary>
	public DateTime CreatedAtDateTime(){return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(created_at);}
	public Int64 UpdatedAt(){return updated_at;}
	public DateTime UpdatedAtDateTime(){return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(updated_at);}
	
	public void SetId (UInt64 v){if (this.id != v) {isModified = true; this.id = v;}}
	public void SetRarity (UInt64 v){if (this.rarity != v) {isModified = true; this.rarity = v;}}
	public void SetElement (UInt64 v){if (this.element != v) {isModified = true; this.element = v;}}
	/// <summary>
	/// Comparing UInt64? values treats two nulls as equal, so setting null again leaves isModified
	/// unchanged.
	/// </summary>
	public void SetItemId (UInt64? v){if (this.item_id != v) {isModified = true; this.item_id = v;}}
	public void SetCount (UInt64 v){if (this.count != v) {isModified = true; this.count = v;}}
	public void SetRate (UInt64 v){if (this.rate != v) {isModified = true; this.rate = v;}}
	public void SetCreatedAt (Int64 v){if (this.created_at != v) {isModified = true; this.created_at = v;}}
	/// <summary>
	/// Local times are converted to UTC first, while Utc and Unspecified values are used as they
	/// are; the cast drops any fraction of a millisecond toward zero.
	/// </summary>
	public void SetCreatedAt(DateTime v){TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); SetCreatedAt((Int64)span.TotalMilliseconds);}
	public void SetUpdatedAt (Int64 v){if (this.updated_at != v) {isModified = true; this.updated_at = v;}}
	public void SetUpdatedAt(DateTime v){TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); SetUpdatedAt((Int64)span.TotalMilliseconds);}
	
	
	/**
	 * makes this object delete
	 */
	public void Delete (SQLiteConnection con = null)
	{
		// A second Delete throws here instead of issuing another DELETE.
		if (isDeleted) throw new System.Exception("This object has already been deleted.");

		bool isNeedClose = false;
		// Without a supplied connection, one is obtained here and closed at the end, with
		// Close(true) on failure and Close(false) on success; a caller's connection is left open.
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			isNeedClose = true;
		}


		con.BeginTransaction();
		try {
			BaseAcquireItemEachRarityAndElementsPeer.DoDelete(this, con);
			isDeleted = true;
			// Dropping the cached instance for this id makes RetrieveByPK read the table again
			// instead of returning the deleted object.
			EntityCache.RemoveEntityForKey<AcquireItemEachRarityAndElements>(id);
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			if (isNeedClose)
				con.Close(true);
			throw e;
		}


		if (isNeedClose) {
			con.Close(false);
		}
	}
	
	/**
	 * makes this object replaces
	 */
	public void Replace (SQLiteConnection con = null)
	{
		bool isNeedClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			isNeedClose = true;
		}


		// If isAlreadyInSave is already set, no upsert runs and only the connection handling below
		// takes place.
		if (!isAlreadyInSave) {
			isAlreadyInSave = true;
			con.BeginTransaction();
			try {
				// The peer upsert writes the row whether or not it exists, so Replace, unlike
				// Save, does not check isDeleted, and it clears that flag on success.
				BaseAcquireItemEachRarityAndElementsPeer.DoUpsert(this, con);
				con.Commit();
			} catch (Exception e) {
				isAlreadyInSave = false;
				con.RollBack();
				if (isNeedClose)
					con.Close(true);
				throw e;
			}
			// The flags are reset only after the commit. If an exception is thrown,
			// only isAlreadyInSave is reset.
			isInDB = true;
			isDeleted = false;
			isModified = false;
			isAlreadyInSave = false;
		}


		if (isNeedClose) {
			con.Close(false);
		}
	}
	
	/**
	 * makes this object save
	 */
	public void Save (SQLiteConnection con = null)
	{
		if (isDeleted) throw new System.Exception("You cannot save an object that has been deleted.");

		bool isNeedClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			isNeedClose = true;
		}


		// The snapshots let a rollback undo what DoSave changed: for a new object DoInsert sets
		// isInDB to true, and if Commit then throws, isInDB returns to false so the next Save
		// inserts again.
		bool wasInDB = isInDB;
		bool wasModified = isModified;
		con.BeginTransaction();
		try {
			DoSave(con);
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			isInDB = wasInDB;
			isModified = wasModified;
			if (isNeedClose)
				con.Close(true);
			throw e;
		}


		if (isNeedClose) {
			con.Close(false);
		}
	}

	protected void DoSave (SQLiteConnection con)
	{
		if (!isAlreadyInSave) {
			isAlreadyInSave = true;
			try {
			// A stored object with no changes runs no SQL here; only isModified is cleared.
			if (isInDB) {
				if (isModified) {
					BaseAcquireItemEachRarityAndElementsPeer.DoUpdate(this, con);
				}
			} else {
				BaseAcquireItemEachRarityAndElementsPeer.DoInsert(this, con);
				isInDB = true;
			}
			isModified = false;
			} finally {
				// Clearing the flag in finally covers both success and exception, so a failed save
				// does not make later saves skip their writes.
				isAlreadyInSave = false;
			}
		}
	}
	
	public void Hydrate(SQLiteQuery qr)
	{
		id = (UInt64)qr.GetLongInteger("id");
		rarity = (UInt64)qr.GetLongInteger("rarity");
		element = (UInt64)qr.GetLongInteger("element");
		// The first read only tests for SQL NULL; the second supplies the value.
		item_id = qr.GetNullableLongInteger("item_id") != null ? (UInt64?)qr.GetNullableLongInteger("item_id") : null;
		count = (UInt64)qr.GetLongInteger("count");
		rate = (UInt64)qr.GetLongInteger("rate");
		created_at = (Int64)qr.GetLongInteger("created_at");
		updated_at = (Int64)qr.GetLongInteger("updated_at");
		// Marking the object as loaded makes a later Save update instead of insert, and only after
		// a setter has changed something.
		isInDB = true;
		isModified = false;
	}
	
	public override string ToString()
	{
		return string.Format("id: {0}, rarity: {1}, element: {2}, item_id: {3}, count: {4}, rate: {5}, created_at: {6}, updated_at: {7}",id,rarity,element,item_id,count,rate,created_at,updated_at);
	}
}
