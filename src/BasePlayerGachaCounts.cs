/*
 * Holds one player gacha count row in memory, with the same stored, changed, deleted and in-save
 * flags as the other row classes. Setters mark the object dirty only on a real change. Save then
 * inserts, updates or skips, Replace upserts, and Delete removes the row and its cache entry, each
 * through BasePlayerGachaCountsPeer inside a transaction on a given or self-opened connection.
 * Here DoSave has no catch of its own, so Save's catch clears isAlreadyInSave after a failed
 * write.
 */
using System;
public class BasePlayerGachaCounts : IEntityBase
{
	// dirty and lifetime flags
	protected bool isInDB;
	/// <summary>
	/// Set only when a setter changes a value, and cleared after a successful write or by Hydrate.
	/// </summary>
	protected bool isModified;
	protected bool isDeleted;
	/// <summary>
	/// While true, DoSave and Replace on this object skip the database.
	/// </summary>
	protected bool isAlreadyInSave;
	
	// column property fields
	protected ulong id;
	protected ulong player_id;
	protected ulong gacha_id;
	protected ulong count;
	protected long created_at;
	protected long updated_at;
	

	
	
	public BasePlayerGachaCounts()
	{
	}
	
	// properties
	public ulong Id (){
		return this.id;
	}

	public ulong PlayerId (){
		return this.player_id;
	}

	public ulong GachaId (){
		return this.gacha_id;
	}

	public ulong Count (){
		return this.count;
	}

	public long CreatedAt (){
		return this.created_at;
	}

	public DateTime CreatedAtDateTime (){
		// Treats the stored value as milliseconds after the Unix epoch in UTC; for example, 60000
		// gives 00:01:00 on 1970-01-01 UTC.
		return new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds(this.created_at);
	}

	public long UpdatedAt (){
		return this.updated_at;
	}

	public DateTime UpdatedAtDateTime (){
		return new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds(this.updated_at);
	}

	// setters
	public void SetId (ulong v)
	{
		// An unchanged value leaves isModified as it was, so a pending change is never cleared
		// here.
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

	public void SetGachaId (ulong v)
	{
		if (this.gacha_id != v) {
			this.isModified = true;
		}

		this.gacha_id = v;
	}

	public void SetCount (ulong v)
	{
		if (this.count != v) {
			this.isModified = true;
		}

		this.count = v;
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
		// A Local DateTime is converted to UTC first, and sub-millisecond parts are dropped
		// by the cast.
		TimeSpan epochedTime = (v.Kind == System.DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		// For example, a UTC DateTime two seconds after the epoch stores 2000.
		SetCreatedAt((long)epochedTime.TotalMilliseconds);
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
		// Goes through SetUpdatedAt(long), so isModified follows the same only-on-change rule.
		TimeSpan epochedTime = (v.Kind == System.DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		SetUpdatedAt((long)epochedTime.TotalMilliseconds);
	}

	public void Delete (SQLiteConnection con = null)
	{
		if (this.isDeleted) {
			// Deleting twice throws rather than running DELETE again.
			throw new Exception("This object has already been deleted.");
		}
		
		bool doClose = false;

		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}
		
		con.BeginTransaction();
		try {
			BasePlayerGachaCountsPeer.DoDelete(this, con);
			
			// This runs before Commit, so a later Save of this object throws.
			isDeleted = true;
			EntityCache.RemoveEntityForKey<PlayerGachaCounts>(id);
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			if (doClose) {
				con.Close(true);
			}
			throw e;
		}

		if (doClose) {
			con.Close();
		}
	}


	public void Replace (SQLiteConnection con = null)
	{
		bool doClose = false;

		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}

			
		// A failed upsert clears isAlreadyInSave again, so later Replace and Save calls still
		// write this object.
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
			con.BeginTransaction();
			try {
				BasePlayerGachaCountsPeer.DoUpsert(this, con);
				con.Commit();
			} catch (Exception e) {
				con.RollBack();
				this.isAlreadyInSave = false;
				if (doClose) {
					con.Close(true);
				}
				throw e;
			}
			
			// Success marks the object stored, clean and not deleted, even if it had been deleted.
			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			this.isAlreadyInSave = false;
		}

		if (doClose) {
			con.Close();
		}
	}

	public void Save (SQLiteConnection con = null)
	{
		if (this.isDeleted) {
			throw new Exception("You cannot save an object that has been deleted.");
		}
			
		bool doClose = false;

		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}
	
		bool wasInDB = this.isInDB;
		bool wasModified = this.isModified;
		con.BeginTransaction();
		try {
			this.DoSave(con);
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			// DoSave can throw with isAlreadyInSave still set, so it is cleared here along with
			// the restored flags; otherwise every later Save would skip writing.
			this.isAlreadyInSave = false;
			this.isInDB = wasInDB;
			this.isModified = wasModified;
			if (doClose) {
				con.Close(true);
			}
			throw e;
		}

		if (doClose) {
			con.Close();
		}
	}
	
	protected void DoSave (SQLiteConnection con)
	{
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
			// A stored, unchanged object runs no SQL, while an unstored one is inserted even
			// without changes.
			if (this.isInDB) {
				if (this.isModified) {
					BasePlayerGachaCountsPeer.DoUpdate(this, con);
				}
			} else {
				BasePlayerGachaCountsPeer.DoInsert(this, con);
				this.isInDB = true;
			}
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
	}

	public void Hydrate (SQLiteQuery qr)
	{
		this.id = (ulong)qr.GetLongInteger("id");
		this.player_id = (ulong)qr.GetLongInteger("player_id");
		this.gacha_id = (ulong)qr.GetLongInteger("gacha_id");
		this.count = (ulong)qr.GetLongInteger("count");
		this.created_at = (long)qr.GetLongInteger("created_at");
		this.updated_at = (long)qr.GetLongInteger("updated_at");

		// Hydrate does not reset isDeleted or isAlreadyInSave.
		this.isInDB = true;
		this.isModified = false;
	}
	
	public override string ToString()
	{
		// Timestamps appear as raw epoch milliseconds.
		return String.Format("id: {0}, player_id: {1}, gacha_id: {2}, count: {3}, created_at: {4}, updated_at: {5}", this.id, this.player_id, this.gacha_id, this.count, this.created_at, this.updated_at);
	}

}
