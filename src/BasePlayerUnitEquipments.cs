/*
 * Holds one player unit equipment row in memory: ids, type, number, an optional stock equipment id
 * and two millisecond Unix-epoch timestamps. Flags record whether the object is stored, changed,
 * deleted or in the middle of a save. Setters flag a change only when the value differs, and
 * Hydrate fills every field from a query row. Save, Replace and Delete wrap
 * BasePlayerUnitEquipmentsPeer calls in a transaction on the given connection, or on one from
 * DataBaseManager that is closed before returning. Save chooses insert or update from isInDB and
 * skips the update when nothing changed.
 */
using System;

public class BasePlayerUnitEquipments : IEntityBase
{
	protected bool isInDB;
	protected bool isModified;
	protected bool isDeleted;
	protected bool isAlreadyInSave;
	protected ulong id;
	protected ulong player_unit_id;
	protected ulong equipment_type;
	protected ulong number;
	/// <summary>
	/// The only nullable column; Hydrate and the setter both keep null as a valid state.
	/// </summary>
	protected ulong? stock_equipment_id;
	protected long created_at;
	protected long updated_at;

	/* Public Methods  */

	public BasePlayerUnitEquipments ()
	{
	}

	public ulong Id ()
	{
		return this.id;
	}

	public ulong PlayerUnitId ()
	{
		return this.player_unit_id;
	}

	public ulong EquipmentType ()
	{
		return this.equipment_type;
	}

	public ulong Number ()
	{
		return this.number;
	}

	public ulong? StockEquipmentId ()
	{
		return this.stock_equipment_id;
	}

	public long CreatedAt ()
	{
		return this.created_at;
	}

	public DateTime CreatedAtDateTime ()
	{
		// Negative values count back from the epoch: -1000 gives 1969-12-31 23:59:59 UTC.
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
		// The flag only turns on and is cleared only by a successful save, Replace or Hydrate.
		if (this.id != v) {
			this.isModified = true;
		}
		this.id = v;
	}

	public void SetPlayerUnitId (ulong v)
	{
		if (this.player_unit_id != v) {
			this.isModified = true;
		}
		this.player_unit_id = v;
	}

	public void SetEquipmentType (ulong v)
	{
		if (this.equipment_type != v) {
			this.isModified = true;
		}
		this.equipment_type = v;
	}

	public void SetNumber (ulong v)
	{
		if (this.number != v) {
			this.isModified = true;
		}
		this.number = v;
	}

	public void SetStockEquipmentId (ulong? v)
	{
		// Comparison of nullable values: null against null is unchanged, while null against 0
		// counts as a change.
		if (this.stock_equipment_id != v) {
			this.isModified = true;
		}
		this.stock_equipment_id = v;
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
		// Kind Unspecified skips conversion and is read as UTC; 1970-01-01 00:00:02 UTC gives
		// 2000.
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
		// A Local DateTime is converted to UTC before subtracting; fractional milliseconds are
		// truncated.
		TimeSpan dateTimeSpan = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		this.SetUpdatedAt ((long)dateTimeSpan.TotalMilliseconds);
	}



	public void Delete (SQLiteConnection con = null)
	{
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
			BasePlayerUnitEquipmentsPeer.DoDelete (this, con);
			// Set only after DoDelete succeeds, so a failed delete leaves the object savable and
			// still cached.
			this.isDeleted = true;
			EntityCache.RemoveEntityForKey<PlayerUnitEquipments>(this.id);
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
		

		// A nested call during a save skips the upsert but still closes a connection taken here.
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
			con.BeginTransaction ();
			try {
				BasePlayerUnitEquipmentsPeer.DoUpsert (this, con);
				con.Commit ();
			} catch (Exception e) {
				// Cleared on failure so that a later Replace or Save on this object can run.
				this.isAlreadyInSave = false;
				con.RollBack ();
				if (commitOnClose) {
					con.Close (true);
				}
				throw e;
			}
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
		// Restored if the transaction fails, so the flags match the rolled-back table.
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
		// Guards against reentry: a nested DoSave on the same object does nothing.
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
		
			try {
				if (this.isInDB) {
					if (this.isModified) {
						BasePlayerUnitEquipmentsPeer.DoUpdate (this, con);
					}
				} else {
					BasePlayerUnitEquipmentsPeer.DoInsert (this, con);
					isInDB = true;
				}
			} catch {
				this.isAlreadyInSave = false;
				throw;
			}
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
	}

	public void Hydrate (SQLiteQuery qr)
	{
		this.id = (ulong)qr.GetLongInteger ("id");
		this.player_unit_id = (ulong)qr.GetLongInteger ("player_unit_id");
		this.equipment_type = (ulong)qr.GetLongInteger ("equipment_type");
		this.number = (ulong)qr.GetLongInteger ("number");
		// A NULL column leaves the field null, and a value such as 7 becomes 7 as ulong?.
		this.stock_equipment_id = qr.GetNullableLongInteger ("stock_equipment_id") != null ? (ulong?)qr.GetNullableLongInteger ("stock_equipment_id") : null;
		this.created_at = qr.GetLongInteger ("created_at");
		this.updated_at = qr.GetLongInteger ("updated_at");
		// After hydration the object counts as stored and unmodified, so Save issues no SQL until
		// a setter changes a field.
		this.isInDB = true;
		this.isModified = false;
	}

	public override string ToString ()
	{

		return string.
			Format ("id: {0}, player_unit_id: {1}, equipment_type: {2}, number: {3}, stock_equipment_id: {4}, created_at: {5}, updated_at: {6}",
		                this.id ,  this.player_unit_id ,  this.equipment_type ,  this.number ,  this.stock_equipment_id ,  this.created_at ,  this.updated_at );
	}
}
