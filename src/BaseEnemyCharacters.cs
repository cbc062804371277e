using System;

/// <summary>
/// This is an object representing an entry in the EnemyCharacters database table.
/// This object is meant to be a base object for EnemyCharacters. You probably 
/// shouldn't modify this class, rather extend EnemyCharacters.
/// </summary>
public class BaseEnemyCharacters : IEntityBase{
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
	/// Raw key of the linked enemy row; this class never loads or checks the enemy it points to.
	/// </summary>
	protected ulong enemy_id;
	protected ulong character_id;
	protected long created_at;
	protected long updated_at;



	/**
	 * Class constructor, initalizes class to default state.
	 */
	public BaseEnemyCharacters(){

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
	 * Retrieves the enemy_id field of this object. 
	 * 
     * @return The current value of enemy_id
	 */
	public ulong EnemyId(){
		return enemy_id;
	}
	
	/**
	 * Retrieves the character_id field of this object. 
	 * 
     * @return The current value of character_id
	 */
	public ulong CharacterId(){
		return character_id;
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
		// Stored values are milliseconds since the Unix epoch in UTC; for example 86400000 becomes
		// 1970-01-02 00:00 UTC.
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
        // The flag is set only when a value really changes, so writing an unchanged value makes no
        // later UPDATE.
        if(this.id != v)
        {
            // Changing the id of a saved object makes the next Save update the row with the new id
            // rather than the one it was loaded from.
            this.id = v;
            isModified = true;
        }
	}

	/**
     * Sets the enemy_id field of this object.
     *
     * @param v The new value to use for enemy_id
     */
	public void SetEnemyId(ulong v){
        if(this.enemy_id != v)
        {
            this.enemy_id = v;
            isModified = true;
        }
	}

	/**
     * Sets the character_id field of this object.
     *
     * @param v The new value to use for character_id
     */
	public void SetCharacterId(ulong v){
        if(this.character_id != v)
        {
            this.character_id = v;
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
		// A local time is converted to UTC first, an unspecified one is taken as UTC; fractions
		// of a millisecond are cut off.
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
		// A second Delete throws rather than running another DELETE.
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
			BaseEnemyCharactersPeer.DoDelete(this, con);
			// The flag is set before commit, so a failing commit leaves the object marked deleted
			// though its row was rolled back.
			isDeleted = true;
			EntityCache.RemoveEntityForKey<EnemyCharacters>(id);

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
		// The guard stops re-entry while a save or replace is running; a nested call only closes
		// its own connection.
		if(!isAlreadyInSave){
			isAlreadyInSave = true;
			
			con.BeginTransaction();
			try{
				BaseEnemyCharactersPeer.DoUpsert(this, con);
				con.Commit();
			}
			catch(Exception e){
				con.RollBack();
				this.isAlreadyInSave = false;
				if(shouldClose){
					con.Close(true);
				}
				throw e;
			}
			
			// A successful replace clears the deleted flag, so an object deleted earlier can be
			// saved again afterwards.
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
		// Deleted objects must go through Replace to be written again.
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
				// A stored object with no changes makes no query but still counts as saved.
				if(isInDB){
					if(this.isModified){
						BaseEnemyCharactersPeer.DoUpdate(this, con);
					}
				}
				else{
					BaseEnemyCharactersPeer.DoInsert(this, con);
					this.isInDB = true;
				}
			}
			catch(Exception){
				isAlreadyInSave = false;
				throw;
			}
			// The modified flag is reset only when the write succeeds; an exception clears
			// only isAlreadyInSave, so later saves of this object write again.
			this.isModified = false;
			isAlreadyInSave = false;
		}
	}
	
	/**
     * Given a properly primed and seeked to SQLiteQuery object, will use the data retrieved 
     * from it to hydrate all fields of this class.
     *
     * @param qr The SQLiteQuery object to use to pull data to use to hydrate this object.
     */
	public void Hydrate(SQLiteQuery qr){
		
        // Values are read as signed 64-bit integers and cast to unsigned, so a negative value in
        // the table becomes a very large id.
        this.id = (ulong)qr.GetLongInteger("id");
        this.enemy_id = (ulong)qr.GetLongInteger("enemy_id");
        this.character_id = (ulong)qr.GetLongInteger("character_id");
        this.created_at = qr.GetLongInteger("created_at");
        this.updated_at = qr.GetLongInteger("updated_at");
        // Loaded objects count as stored and unchanged, so Save does nothing until a setter
        // changes a value.
        this.isInDB = true;
		this.isModified = false;
	}

	/**
     * String representation of this object's primitive fields.
     *
     * @return A string representing this object's primitive fields.
     */
	public override string ToString(){
		return String.Format ("id: {0}, enemy_id: {1}, character_id: {2}, created_at: {3}, updated_at: {4}", id, enemy_id, character_id, created_at, updated_at);
	}

	
}
