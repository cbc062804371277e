using System;

/// <summary>
/// This is an object representing an entry in the EnemyDrops database table.
/// This object is meant to be a base object for EnemyDrops. You probably 
/// shouldn't modify this class, rather extend EnemyDrops.
/// </summary>
public class BaseEnemyDrops : IEntityBase{
	/* Flag indicating if this object is saved in the database. */
	protected bool isInDB;
	/* Flag indicating if this object has any changes. */
	protected bool isModified;
	/* Flag indicating if this object has been deleted. */
	protected bool isDeleted;
	/* Flag indicating if this object is currently in the save method. */
	protected bool isAlreadyInSave;

    /* all class parameter define */
	protected ulong id;
	/// <summary>
	/// Raw key stored as it is; this class never checks what it refers to.
	/// </summary>
	protected ulong enemy_unit_id;
	/// <summary>
	/// Nullable because a drop row may have no item; null is read from and stored as SQL NULL.
	/// </summary>
	protected ulong? item_id;
	protected ulong? equipment_id;
	/// <summary>
	/// The value is stored as given; nothing here checks its range or scale.
	/// </summary>
	protected ulong rate;
	protected long created_at;
	protected long updated_at;



	/**
	 * Class constructor, initalizes class to default state.
	 */
	public BaseEnemyDrops(){

	}

	/**
	 * Retrieves the id field of this object. 
	 * 
     * @return The current value of id
	 */
	public ulong Id(){
		return id;
	}
	
	/**
	 * Retrieves the enemy_unit_id field of this object. 
	 * 
     * @return The current value of enemy_unit_id
	 */
	public ulong EnemyUnitId(){
		return enemy_unit_id;
	}
	
	/**
	 * Retrieves the item_id field of this object. 
	 * 
     * @return The current value of item_id
	 */
	public ulong? ItemId(){
		return item_id;
	}
	
	/**
	 * Retrieves the equipment_id field of this object. 
	 * 
     * @return The current value of equipment_id
	 */
	public ulong? EquipmentId(){
		return equipment_id;
	}
	
	/**
	 * Retrieves the rate field of this object. 
	 * 
     * @return The current value of rate
	 */
	public ulong Rate(){
		return rate;
	}
	
	/**
	 * Retrieves the created_at field of this object. 
	 * 
     * @return The current value of created_at
	 */
	public long CreatedAt(){
		return created_at;
	}
	
	/**
	 * Retrieves the value of created_at field of this object as a DateTime object.  
	 * @warn This assumes that the created_at field is a measurement in milliseconds since the
	 * epoch.
	 * 
     * @return The current value of created_at as DateTime
	 */
	public DateTime CreatedAtDateTime(){
		// Milliseconds since the Unix epoch in UTC; for example 1000 becomes 1970-01-01 00:00:01
		// UTC.
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(created_at);
	}
	
	/**
	 * Retrieves the updated_at field of this object. 
	 * 
     * @return The current value of updated_at
	 */
	public long UpdatedAt(){
		return updated_at;
	}

	/**
	 * Retrieves the value of updated_at field of this object as a DateTime object.  
	 * @warn This assumes that the updated_at field is a measurement in milliseconds since the
	 * epoch.
	 * 
     * @return The current value of updated_at as DateTime
	 */
	public DateTime UpdatedAtDateTime(){
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(updated_at);
	}

	/**
     * Sets the id field of this object.
     *
     * @param v The new value to use for id
     */
	public void SetId(ulong v){
        // Marks the object modified only on a real change, so DoSave skips an UPDATE for unchanged
        // data.
        if(this.id != v)
        {
            this.id = v;
            isModified = true;
        }
	}

	/**
     * Sets the enemy_unit_id field of this object.
     *
     * @param v The new value to use for enemy_unit_id
     */
	public void SetEnemyUnitId(ulong v){
        if(this.enemy_unit_id != v)
        {
            this.enemy_unit_id = v;
            isModified = true;
        }
	}

	/**
     * Sets the item_id field of this object.
     *
     * @param v The new value to use for item_id
     */
	public void SetItemId(ulong? v){
        // Lifted nullable comparison: going from null to a value or back counts as a change, and
        // null equals null.
        if(this.item_id != v)
        {
            this.item_id = v;
            isModified = true;
        }
	}
	
	/**
     * Sets the equipment_id field of this object.
     *
     * @param v The new value to use for equipment_id
     */
	public void SetEquipmentId(ulong? v){
        if(this.equipment_id != v)
        {
            this.equipment_id = v;
            isModified = true;
        }
	}

	/**
     * Sets the rate field of this object.
     *
     * @param v The new value to use for rate
     */
	public void SetRate(ulong v){
        if(this.rate != v)
        {
            this.rate = v;
            isModified = true;
        }
	}

	/**
     * Sets the created_at field of this object.
     *
     * @param v The new value to use for created_at
     */
	public void SetCreatedAt(long v){
        if(this.created_at != v)
        {
            this.created_at = v;
            isModified = true;
        }
	}

	/**
	 * Sets the created_at field of this object from a DateTime object.
	 * @warn A local DateTime is converted to UTC; any other is assumed to be UTC. Stored as millisecond since the epoch.
	 */
	public void SetCreatedAt(DateTime v){
		// A local v is converted to UTC first, an unspecified one is taken as UTC, and fractions of
		// a millisecond are cut off.
		TimeSpan t = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		SetCreatedAt((long)(t.TotalMilliseconds));
	}

	/**
     * Sets the updated_at field of this object.
     *
     * @param v The new value to use for updated_at
     */
	public void SetUpdatedAt(long v){
        if(this.updated_at != v)
        {
            this.updated_at = v;
            isModified = true;
        }
	}

	/**
	 * Sets the updated_at field of this object from a DateTime object.
	 * @warn A local DateTime is converted to UTC; any other is assumed to be UTC. Stored as millisecond since the epoch.
	 */
	public void SetUpdatedAt(DateTime v){
		TimeSpan t = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		SetUpdatedAt((long)(t.TotalMilliseconds));
	}


	/**
	 * Executes a delete query to remove this local item from the database,
	 * but does not destroy the local object.
     *
     * @param con An optional existing SQLite connection to execute this query on.
	 *
	 * @throws Exception Thrown if the object has already been deleted.
     */
	public void Delete(SQLiteConnection con = null){
		// A repeated Delete throws instead of issuing another DELETE.
		if(this.isDeleted){
			throw new Exception("This object has already been deleted.");
		}
		bool shouldClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		con.BeginTransaction();
		
		try{
			BaseEnemyDropsPeer.DoDelete(this, con);
			// The flag is set before commit, so a failing commit leaves it set although the row
			// still exists.
			isDeleted = true;
			EntityCache.RemoveEntityForKey<EnemyDrops>(id);

			con.Commit();
		}
		catch(Exception e){
			con.RollBack();
			if(shouldClose){
				con.Close(true);
			}
			throw e;
		}
		
		if(shouldClose){
			con.Close(false);
		}
	}
	
	/**
	 * Inserts this object into the database, replacing any existing record with the same id.
	 *
	 * @param con An optional existing SQLite connection to execute this query on.
	 */
	public void Replace(SQLiteConnection con = null){
		bool shouldClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		// The re-entry guard makes nested calls skip the write.
		if(!isAlreadyInSave){
			isAlreadyInSave = true;
			
			con.BeginTransaction();
			try{
				BaseEnemyDropsPeer.DoUpsert(this, con);
				con.Commit();
			}
			catch(Exception e){
				this.isAlreadyInSave = false;
				con.RollBack();
				if(shouldClose){
					con.Close(true);
				}
				throw e;
			}
			
			// A successful replace makes a deleted object saveable again.
			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
		if(shouldClose){
			con.Close(false);
		}
	}

	/**
	 * If this object has been inserted into the database already and the object is marked as modified,
	 * it will be updated in the DB, otherwise it will be inserted.
	 *
	 * @param con An optional existing SQLite connection to execute this query on.
	 *
	 * @throws Exception Thrown if the object has already been deleted.
	 */
	public void Save(SQLiteConnection con = null){
		if(this.isDeleted){
			throw new Exception("You cannot save an object that has been deleted.");
		}
		bool shouldClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		bool wasInDB = this.isInDB;
		bool wasModified = this.isModified;
		con.BeginTransaction();
		try{
			DoSave(con);
			con.Commit();
		}
		catch(Exception e){
			con.RollBack();
			this.isInDB = wasInDB;
			this.isModified = wasModified;
			if(shouldClose){
				con.Close(true);
			}
			throw e;
		}
		
		if(shouldClose){
			con.Close(false);
		}
	}
	
	/**
     * Internal save method used inside of transactions.
     *
     * @param con An existing SQLite connection to execute this query on.
     */
	protected void DoSave(SQLiteConnection con){
		if(!isAlreadyInSave){
			isAlreadyInSave = true;
			try{
				// A stored, unmodified object is written nowhere.
				if(isInDB){
					if(this.isModified){
						BaseEnemyDropsPeer.DoUpdate(this, con);
					}
				}
				else{
					BaseEnemyDropsPeer.DoInsert(this, con);
					this.isInDB = true;
				}
				// An exception skips this reset, so the object stays marked as modified.
				this.isModified = false;
			}
			finally{
				isAlreadyInSave = false;
			}
		}
	}
	
	/**
     * Given a properly primed and seeked to SQLiteQuery object, will use the data retrieved 
     * from it to hydrate all fields of this class.
     *
     * @param qr The SQLiteQuery object to use to pull data to use to hydrate this object.
     */
	public void Hydrate(SQLiteQuery qr){
		
        this.id = (ulong)qr.GetLongInteger("id");
        this.enemy_unit_id = (ulong)qr.GetLongInteger("enemy_unit_id");
        // NULL columns are read through the nullable getter so a missing item or equipment stays
        // null instead of becoming 0.
        long? itemId = qr.GetNullableLongInteger("item_id");
        this.item_id = itemId.HasValue ? (ulong?)((ulong)itemId.Value) : null;
        long? equipmentId = qr.GetNullableLongInteger("equipment_id");
        this.equipment_id = equipmentId.HasValue ? (ulong?)((ulong)equipmentId.Value) : null;
        // The signed-to-unsigned cast turns a negative stored value into a very large rate.
        this.rate = (ulong)qr.GetLongInteger("rate");
        this.created_at = qr.GetLongInteger("created_at");
        this.updated_at = qr.GetLongInteger("updated_at");
        // Loaded objects count as stored and unchanged, so Save is a no-op until a setter changes
        // a value.
        this.isInDB = true;
		this.isModified = false;
	}

	/**
     * String representation of this object's primitive fields.
     *
     * @return A string representing this object's primitive fields.
     */
	public override string ToString(){
		return String.Format ("id: {0}, enemy_unit_id: {1}, item_id: {2}, equipment_id: {3}, rate: {4}, created_at: {5}, updated_at: {6}", id, enemy_unit_id, item_id, equipment_id, rate, created_at, updated_at);
	}

	
}
