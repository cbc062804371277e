/*
 * Keeps one purchase row in memory together with its stored, modified and deleted state, and
 * persists it through BasePurchasedItunesCoinsPeer, which it relies on for all SQL. Each setter
 * marks the object modified only when the value changes, and Save then inserts a new object,
 * updates a changed stored one, or does nothing. Replace upserts regardless of state, Delete
 * removes the row and its EntityCache entry, and Hydrate loads a query row and marks the object
 * clean. Each write runs in a transaction on a passed connection or on one it opens and closes
 * itself.
 */
using System;
using System.Text;

using UnityEngine;

public class BasePurchasedItunesCoins : IEntityBase
{
	/// <summary>
	/// isInDB selects INSERT or UPDATE, isModified decides whether an UPDATE is needed, and
	/// isAlreadyInSave turns a nested Save or Replace of this object into a no-op.
	/// </summary>
	protected bool isInDB;
	protected bool isModified;
	protected bool isDeleted;
	protected bool isAlreadyInSave;
	//VARIABLES
	protected ulong id;
	protected ulong player_id;
	protected string transaction_id;
	protected string product_id;
	protected ulong purchased_quantity;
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
	public string TransactionId()
	{
		// A null string reads as empty, so the peer never binds a null for this column.
		return transaction_id != null ? transaction_id : string.Empty;
	}
	public string ProductId()
	{
		return product_id != null ? product_id : string.Empty;
	}
	public ulong PurchasedQuantity()
	{
		return purchased_quantity;
	}
	public long CreatedAt()
	{
		return created_at;
	}
	public DateTime CreatedAtDateTime()
	{
		// Example: created_at 60000 gives one minute after the epoch, with Kind set to Utc.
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
	public void SetTransactionId(string v)
	{
		if (this.transaction_id != v)
		{
			this.isModified = true;
		}
		this.transaction_id = v;
	}
	public void SetProductId(string v)
	{
		if (this.product_id != v)
		{
			this.isModified = true;
		}
		this.product_id = v;
	}
	/// <summary>
	/// As with the other setters, an equal value leaves isModified unchanged, so reloading the same
	/// quantity does not trigger an UPDATE.
	/// </summary>
	public void SetPurchasedQuantity(ulong v)
	{
		if (this.purchased_quantity != v)
		{
			this.isModified = true;
		}
		this.purchased_quantity = v;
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
		// A local DateTime is converted to UTC here, and sub-millisecond ticks are lost when cast
		// to long.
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
	 * Deletes the PurchasedItunesCoins from the database.  The deletion is permanent.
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
		
		// The row delete, the deleted flag and the cache removal happen inside one transaction; on
		// an exception it is rolled back and the connection is closed with true only if it was
		// opened here.
		con.BeginTransaction();
		try
		{
			BasePurchasedItunesCoinsPeer.DoDelete(this, con);

			this.isDeleted = true;
			EntityCache.RemoveEntityForKey<PurchasedItunesCoins>(this.id);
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
		// Re-entrant calls do nothing. If the upsert throws, isAlreadyInSave is cleared, so later
		// Replace and Save calls on this object still write.
		if (!isAlreadyInSave)
		{
			this.isAlreadyInSave = true;
			con.BeginTransaction();
			try
			{
				BasePurchasedItunesCoinsPeer.DoUpsert(this, con);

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
	 * Stores the PurchasedItunesCoins in the database.  
	 * If the PurchasedItunesCoins is new, it will be inserted; otherwise an update will be performed.
	 */
	public void Save(SQLiteConnection con = null)
	{
		// Only Save refuses a deleted object; Replace will write it back and clear the flag.
		if (this.isDeleted) {
			throw(new Exception("You cannot save an object that has been deleted."));
		}

		bool shouldClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection ();
			shouldClose = true;
		}
		// These flags are restored after a rollback, so a failed insert leaves isInDB false and a
		// later Save tries the INSERT again.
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
		// A stored, unmodified object runs no SQL, but the object still ends with isModified
		// false.
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
			if (isInDB)
            {
				if (this.isModified)
                {
					BasePurchasedItunesCoinsPeer.DoUpdate(this, con);
				}
			} else {
				BasePurchasedItunesCoinsPeer.DoInsert(this, con);
				this.isInDB = true;
			}
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
	}
	public void Hydrate(SQLiteQuery qr)
	{
		this.id = (ulong)qr.GetLongInteger("id");
		this.player_id = (ulong)qr.GetLongInteger("player_id");
		this.transaction_id = qr.GetString("transaction_id");
		this.product_id = qr.GetString("product_id");
		// The quantity column comes back as long and is cast to ulong to match the field.
		this.purchased_quantity = (ulong)qr.GetLongInteger("purchased_quantity");
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");
		// Marking the object stored and clean means a following Save issues no UPDATE until a
		// setter changes something.
		this.isInDB = true;
		this.isModified = false;
	}
	public override string ToString()
	{
		return string.Format("id: {0}, player_id: {1}, transaction_id: {2}, product_id: {3}, purchased_quantity: {4}, created_at: {5}, updated_at: {6}", id, player_id, transaction_id, product_id, purchased_quantity, created_at, updated_at);
	}
}
