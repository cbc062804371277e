/*
 * Holds one player_activities row in memory, plus flags that track whether the row is stored,
 * changed, deleted or being saved. Setters mark the object dirty only when a value actually
 * changes. Save uses those flags to insert, update or do nothing, while Replace always upserts and
 * Delete removes both the row and its EntityCache entry. Each of these runs the matching
 * BasePlayerActivitiesPeer call inside a transaction, on the caller's connection or on one it
 * opens and closes itself. Hydrate loads the fields from a query row, and the timestamps are held
 * as Unix epoch milliseconds with DateTime helpers for both directions.
 */
using System;
public class BasePlayerActivities : IEntityBase
{
	// dirty and lifetime flags
	protected bool isInDB;
	/// <summary>
	/// Set only by a setter that changes a value, and cleared by a successful write or by Hydrate,
	/// so Save on a clean stored object runs no SQL.
	/// </summary>
	protected bool isModified;
	protected bool isDeleted;
	/// <summary>
	/// Guards DoSave and Replace: while it is true, a further write call on this object skips the
	/// database.
	/// </summary>
	protected bool isAlreadyInSave;
	
	// column property fields
	protected ulong id;
	protected ulong player_id;
	protected ulong player_unit_id;
	protected ulong total_power;
	protected ulong element;
	protected long last_login_bonus_received_at;
	protected long created_at;
	protected long updated_at;
	

	
	
	public BasePlayerActivities()
	{
	}
	
	// properties
	public ulong Id (){
		return this.id;
	}

	public ulong PlayerId (){
		return this.player_id;
	}

	public ulong PlayerUnitId (){
		return this.player_unit_id;
	}

	public ulong TotalPower (){
		return this.total_power;
	}

	public ulong Element (){
		return this.element;
	}

	public long LastLoginBonusReceivedAt (){
		return this.last_login_bonus_received_at;
	}

	public DateTime LastLoginBonusReceivedAtDateTime (){
		// Reads the stored count as milliseconds after the Unix epoch in UTC; for example, 1500
		// gives 1970-01-01 00:00:01.500 UTC.
		return new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds(this.last_login_bonus_received_at);
	}

	public long CreatedAt (){
		return this.created_at;
	}

	public DateTime CreatedAtDateTime (){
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
		// Assigning the value the field already holds leaves isModified as it was, so a setter
		// never clears a pending change.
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

	public void SetPlayerUnitId (ulong v)
	{
		if (this.player_unit_id != v) {
			this.isModified = true;
		}

		this.player_unit_id = v;
	}

	public void SetTotalPower (ulong v)
	{
		if (this.total_power != v) {
			this.isModified = true;
		}

		this.total_power = v;
	}

	public void SetElement (ulong v)
	{
		if (this.element != v) {
			this.isModified = true;
		}

		this.element = v;
	}

	public void SetLastLoginBonusReceivedAt (long v)
	{
		if (this.last_login_bonus_received_at != v) {
			this.isModified = true;
		}

		this.last_login_bonus_received_at = v;
	}

	public void SetLastLoginBonusReceivedAt (DateTime v)
	{
		// A DateTime whose Kind is Local is converted to UTC first.
		TimeSpan epochedTime = (v.Kind == System.DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		// The cast drops any fraction, so 1500.7 ms is stored as 1500, and a Kind of Unspecified
		// is taken as UTC because only Local is converted.
		SetLastLoginBonusReceivedAt((long)epochedTime.TotalMilliseconds);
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
		TimeSpan epochedTime = (v.Kind == System.DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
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
		TimeSpan epochedTime = (v.Kind == System.DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		SetUpdatedAt((long)epochedTime.TotalMilliseconds);
	}

	public void Delete (SQLiteConnection con = null)
	{
		// A second Delete throws instead of issuing another DELETE.
		if (this.isDeleted) {
			throw new Exception("This object has already been deleted.");
		}
		
		bool doClose = false;

		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}
		
		con.BeginTransaction();
		try {
			BasePlayerActivitiesPeer.DoDelete(this, con);
			
			// The flag and the cache removal come before Commit, so afterwards Save on this object
			// throws and RetrieveByPK goes back to the database.
			isDeleted = true;
			EntityCache.RemoveEntityForKey<PlayerActivities>(id);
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

			
		// Replace does not check isDeleted and clears it on success, so it can write a deleted
		// object back.
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
			con.BeginTransaction();
			try {
				BasePlayerActivitiesPeer.DoUpsert(this, con);
				con.Commit();
			} catch (Exception e) {
				con.RollBack();
				if (doClose) {
					con.Close(true);
				}
				// The flag is cleared after a failure, so later Replace and Save calls on this
				// object still write.
				this.isAlreadyInSave = false;
				throw e;
			}
			
			// On success the object counts as stored and clean, whatever its flags were before.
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
	
		// The flags are snapshotted so a failed write can restore them; for example, a failed
		// first insert leaves isInDB false, and the next Save inserts again instead of updating.
		bool wasInDB = this.isInDB;
		bool wasModified = this.isModified;
		con.BeginTransaction();
		try {
			this.DoSave(con);
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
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
		// If an earlier save failed midway, isAlreadyInSave is cleared so later saves still
		// write.
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
			try {
			// A stored object with no changes reaches no SQL, while a new object is inserted even
			// if no setter was ever called.
			if (this.isInDB) {
				if (this.isModified) {
					BasePlayerActivitiesPeer.DoUpdate(this, con);
				}
			} else {
				BasePlayerActivitiesPeer.DoInsert(this, con);
				this.isInDB = true;
			}
			} catch (Exception) {
				this.isAlreadyInSave = false;
				throw;
			}
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
	}

	public void Hydrate (SQLiteQuery qr)
	{
		// Columns are read by name, and each integer is cast to the field's ulong or long type.
		this.id = (ulong)qr.GetLongInteger("id");
		this.player_id = (ulong)qr.GetLongInteger("player_id");
		this.player_unit_id = (ulong)qr.GetLongInteger("player_unit_id");
		this.total_power = (ulong)qr.GetLongInteger("total_power");
		this.element = (ulong)qr.GetLongInteger("element");
		this.last_login_bonus_received_at = (long)qr.GetLongInteger("last_login_bonus_received_at");
		this.created_at = (long)qr.GetLongInteger("created_at");
		this.updated_at = (long)qr.GetLongInteger("updated_at");

		// Hydrate leaves isDeleted and isAlreadyInSave untouched.
		this.isInDB = true;
		this.isModified = false;
	}
	
	public override string ToString()
	{
		// The time fields print as raw epoch milliseconds, not as formatted dates.
		return String.Format("id: {0}, player_id: {1}, player_unit_id: {2}, total_power: {3}, element: {4}, last_login_bonus_received_at: {5}, created_at: {6}, updated_at: {7}", this.id, this.player_id, this.player_unit_id, this.total_power, this.element, this.last_login_bonus_received_at, this.created_at, this.updated_at);
	}

}
