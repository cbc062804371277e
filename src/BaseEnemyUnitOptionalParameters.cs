/*
 * Holds one row of enemy_unit_optional_parameters in memory, together with flags that decide how
 * it is written back. Setters mark the object modified only when a value actually changes. Save
 * inserts the row through BaseEnemyUnitOptionalParametersPeer when it is not yet in the database,
 * or updates it when it is modified. Replace always upserts, and Delete removes the row and its
 * EntityCache entry. Hydrate fills the fields from a query row and marks the object as loaded and
 * unmodified.
 */
using System;
using UnityEngine;

public class BaseEnemyUnitOptionalParameters : IEntityBase {
	/// <summary>
	/// isInDB decides between insert and update in DoSave. isAlreadyInSave stops a nested Save or
	/// Replace on the same object from writing again while one is already running.
	/// </summary>
	protected bool isInDB;
	protected bool isModified;
	protected bool isDeleted;
	protected bool isAlreadyInSave;

	protected ulong id;
	protected ulong enemy_unit_id;
	protected ulong parameter_type;
	protected long value;
	/// <summary>
	/// Timestamps are milliseconds since 1970-01-01 UTC; for example, created_at 86400000 reads
	/// back as 1970-01-02 00:00 UTC.
	/// </summary>
	protected long created_at;
	protected long updated_at;




	public BaseEnemyUnitOptionalParameters()
	{
	}

	
	public  ulong Id() 
	{
		return id;
	}
	
	public  ulong EnemyUnitId() 
	{
		return enemy_unit_id;
	}
	
	public  ulong ParameterType() 
	{
		return parameter_type;
	}
	
	public  long Value() 
	{
		return value;
	}
	
	public  long CreatedAt() 
	{
		return created_at;
	}
	
	public  DateTime CreatedAtDateTime() 
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(created_at);
	}
	
	public  long UpdatedAt() 
	{
		return updated_at;
	}
	
	public  DateTime UpdatedAtDateTime() 
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(updated_at);
	}
	

	

	/// <summary>
	/// Changing the id changes which row the WHERE id = ? of DoUpdate targets. Setting the same
	/// value leaves isModified as it was.
	/// </summary>
	public  void SetId( ulong v )
	{
		if(this.id != v) {
			this.isModified = true;
		}
		
		this.id = v;
	}
	
	
	
	public  void SetEnemyUnitId( ulong v )
	{
		if(this.enemy_unit_id != v) {
			this.isModified = true;
		}
		
		this.enemy_unit_id = v;
	}
	
	
	
	public  void SetParameterType( ulong v )
	{
		if(this.parameter_type != v) {
			this.isModified = true;
		}
		
		this.parameter_type = v;
	}
	
	
	
	public  void SetValue( long v )
	{
		if(this.value != v) {
			this.isModified = true;
		}
		
		this.value = v;
	}
	
	
	
	public  void SetCreatedAt( long v )
	{
		if(this.created_at != v) {
			this.isModified = true;
		}
		
		this.created_at = v;
	}
	
	
	
	/// <summary>
	/// v is subtracted from a UTC epoch; a local-kind DateTime is converted to UTC first, an
	/// unspecified one is read as if it were UTC. Any fraction of a millisecond is dropped by the
	/// cast to long.
	/// </summary>
	public  void SetCreatedAt( DateTime v )
	{
		TimeSpan t = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		this.SetCreatedAt((long)t.TotalMilliseconds);
	}
	
	
	
	public  void SetUpdatedAt( long v )
	{
		if(this.updated_at != v) {
			this.isModified = true;
		}
		
		this.updated_at = v;
	}
	
	
	
	/// <summary>
	/// Uses the same conversion as SetCreatedAt(DateTime): 1970-01-01 00:00:01.5 UTC becomes 1500.
	/// </summary>
	public  void SetUpdatedAt( DateTime v )
	{
		TimeSpan t = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		this.SetUpdatedAt((long)t.TotalMilliseconds);
	}


	
	
	
	
	
	
	

	

	
	/// <summary>
	/// isDeleted is set and the cache entry evicted before the commit. Afterwards Save refuses the
	/// object, but Replace does not check isDeleted.
	/// </summary>
	public void Delete(SQLiteConnection con = null)
	{
		if(isDeleted) {
			throw new Exception("This object has already been deleted.");
		}
		
		bool isClosable = false;
		
		if ( con == null )
		{
			con = DataBaseManager.Instance.GetConnection();
			isClosable = true;
		}

		con.BeginTransaction();

		try
		{
		BaseEnemyUnitOptionalParametersPeer.DoDelete(this, con);
		
		isDeleted = true;
		EntityCache.RemoveEntityForKey<EnemyUnitOptionalParameters>(id);



		con.Commit();
		}
		catch ( Exception e )
		{
			con.RollBack();
			if ( isClosable )
			{
				con.Close(true);
			}
			throw e;
		}

		if ( isClosable )
		{
			con.Close();
		}
	}
	
	public void Replace(SQLiteConnection con = null)
	{
		bool isClosable = false;
		
		if ( con == null )
		{
			con = DataBaseManager.Instance.GetConnection();
			isClosable = true;
		}
		
		// If a save is already running on this object, nothing is written, but a connection opened
		// here is still closed.
		if(!isAlreadyInSave) {
			this.isAlreadyInSave = true;

			con.BeginTransaction();

			try
			{
				
				BaseEnemyUnitOptionalParametersPeer.DoUpsert(this, con);

				con.Commit();}
			catch ( Exception e )
			{
				con.RollBack();
				this.isAlreadyInSave = false;
				if ( isClosable )
				{
					con.Close(true);
				}
				throw e;
			}

			// The flags are updated only after a successful commit. A failure only clears
			// isAlreadyInSave, so later Replace or Save calls on this object can write again.
			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
		if ( isClosable )
		{
			con.Close();
		}
	}
	
	public void Save(SQLiteConnection con = null)
	{
		if (isDeleted) {
			throw new Exception("You cannot save an object that has been deleted.");
		}

		bool isClosable = false;
		
		if ( con == null )
		{
			con = DataBaseManager.Instance.GetConnection();
			isClosable = true;
		}

		// The flags are snapshotted because DoSave may already have set isInDB to true and
		// isModified to false before a later step throws. The catch restores them so that a retry
		// takes the same insert or update path.
		bool wasInDB = this.isInDB;
		bool wasModified = this.isModified;
		con.BeginTransaction();

		try
		{
			
			this.DoSave(con);
			con.Commit();
		}
		catch ( Exception e )
		{
			con.RollBack();
			this.isAlreadyInSave = false;
			this.isInDB = wasInDB;
			this.isModified = wasModified;
			if ( isClosable )
			{
				con.Close(true);
			}
			throw e;
		}

		if ( isClosable )
		{
			con.Close();
		}
	}

	protected void DoSave(SQLiteConnection con)
	{

		if(!isAlreadyInSave) {
			this.isAlreadyInSave = true;
			// A row that is already in the database and unmodified is not written, yet the flags
			// are still reset. A new row is inserted whether or not any setter ran.
			if(this.isInDB) {
				if(this.isModified) {
					BaseEnemyUnitOptionalParametersPeer.DoUpdate(this, con);
				}
			}
			else {
				BaseEnemyUnitOptionalParametersPeer.DoInsert(this, con);
				this.isInDB = true;
			}
			this.isModified = false;
			this.isAlreadyInSave = false;
		}	
	}
	
	public void Hydrate(SQLiteQuery qr)
	{
		// Unsigned fields are cast from the signed 64-bit reader value, so a stored -1 becomes
		// 18446744073709551615.
		id = (ulong) qr.GetLongInteger("id");
		enemy_unit_id = (ulong) qr.GetLongInteger("enemy_unit_id");
		parameter_type = (ulong) qr.GetLongInteger("parameter_type");
		value = qr.GetLongInteger("value");
		created_at = qr.GetLongInteger("created_at");
		updated_at = qr.GetLongInteger("updated_at");
		
		this.isInDB = true;
		this.isModified = false;
	}
	
	public override string ToString()
	{
		return string.Format(
			"id: {0}, enemy_unit_id: {1}, parameter_type: {2}, value: {3}, created_at: {4}, updated_at: {5}"
			,id
			,enemy_unit_id
			,parameter_type
			,value
			,created_at
			,updated_at);
	}

	
}
