/*
 * Holds one mission_incentives row in memory and tracks its persistence state with four flags.
 * Setters mark the object modified only when a value actually changes, and Hydrate fills the
 * fields from a query row and marks it stored and unchanged. Save inserts a new object or updates
 * a stored, modified one through BaseMissionIncentivesPeer. Replace upserts the object, and Delete
 * removes the row and evicts it from EntityCache. Save and Replace reset their flags when the
 * write throws, so the object can be saved again.
 */
using System;

public class BaseMissionIncentives : IEntityBase
{
	/// <summary>
	/// Decides between insert and update in DoSave. It is set by Hydrate, after a successful insert
	/// and after Replace.
	/// </summary>
	protected bool isInDB;

	/// <summary>
	/// Set by any setter whose value differs from the current one; when false, a stored object
	/// writes nothing on Save.
	/// </summary>
	protected bool isModified;

	protected bool isDeleted;

	/// <summary>
	/// Guards DoSave and Replace against re-entry while a save of this object is in progress. A
	/// nested call returns without writing.
	/// </summary>
	protected bool isAlreadyInSave;

	protected ulong id;
	protected ulong mission_id;
	protected ulong incentive_type;
	protected ulong incentive_id;
	protected ulong count;
	protected string description;
	protected long created_at;
	protected long updated_at;


	public BaseMissionIncentives()
	{
	}

	public ulong Id()
	{
		return id;
	}
	public ulong MissionId()
	{
		return mission_id;
	}
	public ulong IncentiveType()
	{
		return incentive_type;
	}
	public ulong IncentiveId()
	{
		return incentive_id;
	}
	public ulong Count()
	{
		return count;
	}
	public string Description()
	{
		// A null description reads as an empty string, so the peer binds empty text for it.
		return description != null ? description : string.Empty;
	}
	public long CreatedAt()
	{
		return created_at;
	}
	public DateTime CreatedAtDateTime()
	{
		DateTime base_date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// created_at holds milliseconds since the Unix epoch in UTC; for example, 86400000 gives
		// one day after the epoch.
		return base_date.AddMilliseconds(created_at);
	}
	public long UpdatedAt()
	{
		return updated_at;
	}
	public DateTime UpdatedAtDateTime()
	{
		DateTime base_date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return base_date.AddMilliseconds(updated_at);
	}


	public void SetId(ulong v)
	{
		if (this.id != v) {
			this.isModified = true;
		}
		this.id = v;
	}
	public void SetMissionId(ulong v)
	{
		if (this.mission_id != v) {
			this.isModified = true;
		}
		this.mission_id = v;
	}
	public void SetIncentiveType(ulong v)
	{
		if (this.incentive_type != v) {
			this.isModified = true;
		}
		this.incentive_type = v;
	}
	public void SetIncentiveId(ulong v)
	{
		if (this.incentive_id != v) {
			this.isModified = true;
		}
		this.incentive_id = v;
	}
	public void SetCount(ulong v)
	{
		if (this.count != v) {
			this.isModified = true;
		}
		this.count = v;
	}
	public void SetDescription(string v)
	{
		// String != compares by value in C#, so assigning equal text does not mark the object
		// modified.
		if (this.description != v) {
			this.isModified = true;
		}
		this.description = v;
	}

	public void SetCreatedAt(long v)
	{
		if (this.created_at != v) {
			this.isModified = true;
		}
		this.created_at = v;
	}
	/// <summary>
	/// Fractional milliseconds are truncated by the cast. A DateTime of Local kind is converted to
	/// UTC first.
	/// </summary>
	public void SetCreatedAt(DateTime v)
	{
		TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		SetCreatedAt( (long)ts.TotalMilliseconds );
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
		// A DateTime of Unspecified kind is treated as already UTC and is not converted.
		TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		SetUpdatedAt( (long)ts.TotalMilliseconds );
	}


	public void Delete( SQLiteConnection con = null)
	{
		// Calling Delete on an object that has already been deleted throws.
		if( this.isDeleted ) {
			throw new Exception( "This object has already been deleted." );
		}

		bool isLocalConnection = false;
		if( con == null ) {
			con = DataBaseManager.Instance.GetConnection();
			isLocalConnection = true;
		}
		
		con.BeginTransaction();
		
		try
		{

			BaseMissionIncentivesPeer.DoDelete(this, con);

			isDeleted = true;
			// Evicts this instance so that RetrieveByPK no longer returns it from memory.
			EntityCache.RemoveEntityForKey<MissionIncentives>(id);

			con.Commit();
		}
		catch (Exception e) {
			con.RollBack();
			if( isLocalConnection ) {
				con.Close(true);
			}
			
			throw e;
		}
		
		
		if( isLocalConnection ) {
			con.Close(false);
		}

	}

	public void Replace( SQLiteConnection con = null)
	{

		bool isLocalConnection = false;
		if( con == null ) {
			con = DataBaseManager.Instance.GetConnection();
			isLocalConnection = true;
		}

		// When a save is already running, the write is skipped, but a locally opened connection is
		// still closed below.
		if( !this.isAlreadyInSave ) {
			this.isAlreadyInSave = true;
		

			con.BeginTransaction();
		
			try
			{

				BaseMissionIncentivesPeer.DoUpsert(this, con);
				con.Commit();

			}
			catch (Exception e) {
				this.isAlreadyInSave = false;
				con.RollBack();
			
				if( isLocalConnection ) {
					con.Close(true);
				}
			
				// On failure isAlreadyInSave is cleared, so later Replace and Save calls on this
				// object still run.
				throw e;
			}


			// After a successful upsert the object counts as stored and unchanged, and one that
			// was previously deleted can be saved again.
			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			this.isAlreadyInSave = false;
		}



		if( isLocalConnection ) {
			con.Close(false);
		}
	}

	public void Save( SQLiteConnection con = null)
	{
		if( this.isDeleted ) {
			throw new Exception( "You cannot save an object that has been deleted." );
		}

		bool isLocalConnection = false;
		if( con == null ) {
			con = DataBaseManager.Instance.GetConnection();
			isLocalConnection = true;
		}
		
		// These snapshots let a failed save restore isInDB and isModified, so a retry still
		// chooses insert or update correctly.
		bool wasInDB = this.isInDB;
		bool wasModified = this.isModified;
		con.BeginTransaction();
		
		try
		{

			DoSave(con);
			con.Commit();

		}
		catch (Exception e) {
			con.RollBack();
			this.isInDB = wasInDB;
			this.isModified = wasModified;
			
			if( isLocalConnection ) {
				con.Close(true);
			}
			
			throw e;
		}

		
		
		if( isLocalConnection ) {
			con.Close(false);
		}
	}

	protected void DoSave( SQLiteConnection con)
	{
		if( !this.isAlreadyInSave ) {
			this.isAlreadyInSave = true;
			try {
			// A stored object that has not been modified performs no write.
			if( isInDB ) {
				if( isModified ) {
		
					BaseMissionIncentivesPeer.DoUpdate(this, con);
				}
			}
			else {

				BaseMissionIncentivesPeer.DoInsert(this, con);
				// Set only after the insert succeeds; on failure isAlreadyInSave is cleared so
				// further saves still run.
				isInDB = true;
			}
			}
			catch {
				this.isAlreadyInSave = false;
				throw;
			}
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
	}


	public void Hydrate( SQLiteQuery qr )
	{
		this.id = (ulong)qr.GetLongInteger("id");
		this.mission_id = (ulong)qr.GetLongInteger("mission_id");
		this.incentive_type = (ulong)qr.GetLongInteger("incentive_type");
		this.incentive_id = (ulong)qr.GetLongInteger("incentive_id");
		this.count = (ulong)qr.GetLongInteger("count");
		this.description = qr.GetString("description");
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");

		// A hydrated object counts as stored and unchanged, so saving it without edits performs no
		// write.
		this.isInDB = true;
		this.isModified = false;
	}

	public override string ToString ()
	{
		return string.Format ("id: {0}, mission_id: {1}, incentive_type: {2}, incentive_id: {3}, count: {4}, description: {5}, created_at: {6}, updated_at: {7}", id, mission_id, incentive_type, incentive_id, count, description, created_at, updated_at);
	}

}
