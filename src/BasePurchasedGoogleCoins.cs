/*
 * Holds one purchase record row in memory and tracks whether it is stored in the database, changed
 * since it was loaded, or deleted. Setters raise the modified flag only when the new value
 * differs, so Save can skip the UPDATE for a stored row that has not changed. Save, Replace and
 * Delete each open a connection when none is passed, wrap the work in a transaction, and hand the
 * SQL to BasePurchasedGoogleCoinsPeer. Hydrate fills the fields from a query row and marks the
 * object as stored and clean. Timestamps are kept as milliseconds since the Unix epoch in UTC.
 */
using System;
using System.Text;

using UnityEngine;

public class BasePurchasedGoogleCoins : IEntityBase
{
	/// <summary>
	/// isInDB chooses INSERT or UPDATE in DoSave; isAlreadyInSave makes a nested save or replace of
	/// the same object do nothing while a write is under way.
	/// </summary>
	protected bool isInDB;
	protected bool isModified;
	protected bool isDeleted;
	protected bool isAlreadyInSave;
	//VARIABLES
	protected ulong id;
	protected ulong player_id;
	protected string order_id;
	protected string product_id;
	protected long created_at;
	protected long updated_at;
	public ulong Id()
	{
		return id;
	}
	public ulong PlayerId()
	{
		return player_id;
	}
	public string OrderId()
	{
		// A null field reads as an empty string, so the peer binds empty text rather than a null.
		return order_id != null ? order_id : string.Empty;
	}
	public string ProductId()
	{
		return product_id != null ? product_id : string.Empty;
	}
	public long CreatedAt()
	{
		return created_at;
	}
	public DateTime CreatedAtDateTime()
	{
		// Example: created_at 1500 gives one and a half seconds after the epoch, with Kind set to
		// Utc.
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
		if (this.id != v)
		{
			// Setting the value it already has leaves the flag as it was, so a repeated set does
			// not force an UPDATE.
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
	public void SetOrderId(string v)
	{
		if (this.order_id != v)
		{
			this.isModified = true;
		}
		this.order_id = v;
	}
	public void SetProductId(string v)
	{
		if (this.product_id != v)
		{
			this.isModified = true;
		}
		this.product_id = v;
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
		// A local DateTime is converted to UTC before subtracting, and any fraction of a
		// millisecond is cut off by the long cast.
		TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		this.SetCreatedAt((long)span.TotalMilliseconds);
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
		TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		this.SetUpdatedAt((long)span.TotalMilliseconds);
	}
	/**
	 * Deletes the PurchasedGoogleCoins from the database.  The deletion is permanent.
	 */
	public void Delete(SQLiteConnection con = null)
	{
		if (this.isDeleted)
		{
			throw (new Exception("This object has already been deleted."));
		}
		bool shouldClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection ();
			shouldClose = true;
		}
		
		// The peer delete, the cache removal and the flag change share this transaction; on
		// failure it is rolled back and, only when the connection was opened here, closed with
		// true before the exception is rethrown.
		con.BeginTransaction();
		try
		{
			BasePurchasedGoogleCoinsPeer.DoDelete(this, con);

			this.isDeleted = true;
			EntityCache.RemoveEntityForKey<PurchasedGoogleCoins>(this.id);
			con.Commit();
		}
		catch(Exception e)
		{
			con.RollBack();
			if (shouldClose) {
				con.Close(true);
			}
			throw(e);
		}
		if (shouldClose) {
			con.Close();
		}
	}
	public void Replace(SQLiteConnection con = null)
	{
		bool shouldClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection ();
			shouldClose = true;
		}
		// Unlike Save, Replace does not check isDeleted, and because the peer upserts it also
		// brings a deleted object back and clears its deleted flag.
		if (!isAlreadyInSave)
		{
			this.isAlreadyInSave = true;
			con.BeginTransaction();
			try
			{
				BasePurchasedGoogleCoinsPeer.DoUpsert(this, con);

				con.Commit();
			}
			catch(Exception e)
			{
				this.isAlreadyInSave = false;
				con.RollBack();
				if (shouldClose) {
					con.Close(true);
				}
				throw(e);
			}
			isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
		if (shouldClose) {
			con.Close();
		}
	}
	/**
	 * Stores the PurchasedGoogleCoins in the database.  
	 * If the PurchasedGoogleCoins is new, it will be inserted; otherwise an update will be performed.
	 */
	public void Save(SQLiteConnection con = null)
	{
		if (this.isDeleted) {
			throw(new Exception("You cannot save an object that has been deleted."));
		}

		bool shouldClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection ();
			shouldClose = true;
		}
		// The flags are captured first so that a rollback also undoes the in-memory changes DoSave
		// made, leaving the object ready for another attempt.
		bool wasInDB = this.isInDB;
		bool wasModified = this.isModified;
		con.BeginTransaction();
		try {
			this.DoSave (con);
			con.Commit();
		}
		catch(Exception e)
		{
			this.isAlreadyInSave = false;
			con.RollBack();
			this.isInDB = wasInDB;
			this.isModified = wasModified;
			if (shouldClose) {
				con.Close (true);
			}
			throw(e);
		}
		if (shouldClose) {
			con.Close ();
		}
	}
	protected void DoSave(SQLiteConnection con)
	{
		// A stored but unmodified object runs no SQL; in every branch the object ends marked
		// clean.
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
			if (isInDB)
            {
				if (this.isModified)
                {
					BasePurchasedGoogleCoinsPeer.DoUpdate(this, con);
				}
			} else {
				BasePurchasedGoogleCoinsPeer.DoInsert(this, con);
				this.isInDB = true;
			}
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
	}
	public void Hydrate(SQLiteQuery qr)
	{
		// The integer columns come back as long; the key columns are cast to ulong to match the
		// field types.
		this.id = (ulong)qr.GetLongInteger("id");
		this.player_id = (ulong)qr.GetLongInteger("player_id");
		this.order_id = qr.GetString("order_id");
		this.product_id = qr.GetString("product_id");
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");
		// After hydration a Save does nothing until a setter changes a value.
		this.isInDB = true;
		this.isModified = false;
	}
	public override string ToString()
	{
		return string.Format("id: {0}, player_id: {1}, order_id: {2}, product_id: {3}, created_at: {4}, updated_at: {5}", id, player_id, order_id, product_id, created_at, updated_at);
	}
}
