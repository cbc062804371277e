using System;




public class BaseQuestResults : IEntityBase
{

        /// <summary>
        /// Lifecycle flags. isInDB picks INSERT or UPDATE in DoSave. isModified lets DoSave skip an
        /// UPDATE when nothing changed. isDeleted blocks Save and a second Delete. isAlreadyInSave
        /// stops DoSave or Replace from running again while one is already running on this object.
        /// </summary>
        protected bool isInDB;
        protected bool isModified;
        protected bool isDeleted;
        protected bool isAlreadyInSave;
	
		protected ulong id;
		protected ulong player_id;
		protected ulong quest_id;
		protected ulong quest_incentive_condition_id;
		protected long created_at;
		protected long updated_at;
	
	
	public BaseQuestResults ()
	{
		
	}
	
	public ulong Id() {
		return this.id;
	}
	
	public ulong PlayerId() {
		return this.player_id;
	}
	
	public ulong QuestId() {
		return this.quest_id;
	}
	
	public ulong QuestIncentiveConditionId() {
		return this.quest_incentive_condition_id;
	}
	
	public long CreatedAt() {
		return this.created_at;
	}
	
	/// <summary>
	/// created_at holds milliseconds since 1970-01-01 UTC. For example, 1500 gives 1970-01-01
	/// 00:00:01.500 UTC.
	/// </summary>
	public DateTime CreatedAtDateTime() {
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(this.created_at);
	}
	
	public long UpdatedAt() {
		return this.updated_at;
	}
	
	public DateTime UpdatedAtDateTime() {
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(this.updated_at);
	}
	
	
	
	
	/// <summary>
	/// Every setter marks the object modified only when the value actually changes. Setting the
	/// same value again leaves isModified alone, so DoSave can skip the UPDATE.
	/// </summary>
	public void SetId(ulong v) {
		if (this.id != v) {
			this.isModified = true;
		}
		
		this.id = v;
	}
	
	public void SetPlayerId(ulong v) {
		if (this.player_id != v) {
			this.isModified = true;
		}
		
		this.player_id = v;
	}
	
	public void SetQuestId(ulong v) {
		if (this.quest_id != v) {
			this.isModified = true;
		}
		
		this.quest_id = v;
	}
	
	public void SetQuestIncentiveConditionId(ulong v) {
		if (this.quest_incentive_condition_id != v) {
			this.isModified = true;
		}
		
		this.quest_incentive_condition_id = v;
	}
	
	public void SetCreatedAt(long v) {
		if (this.created_at != v) {
			this.isModified = true;
		}
		
		this.created_at = v;
	}
	
	public void SetCreatedAt(DateTime v){
		// A local v is converted to UTC before the subtraction. The cast truncates
		// toward zero, so 1.9 ms is stored as 1.
		TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		this.SetCreatedAt((long)ts.TotalMilliseconds);
	}
	
	public void SetUpdatedAt(long v) {
		if (this.updated_at != v) {
			this.isModified = true;
		}
		
		this.updated_at = v;
	}
	
	public void SetUpdatedAt(DateTime v){
		TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		this.SetUpdatedAt((long)ts.TotalMilliseconds);
	}
	

	
	
	/// <summary>
	/// Throws if this object was already deleted. A connection is opened here only when none is
	/// passed, and only a connection opened here is closed here.
	/// </summary>
	public void Delete( SQLiteConnection con = null ){
		
		if(this.isDeleted){ 
			throw new Exception("This object has already been deleted.");
		}
		
		bool isNew = false;
		
		// if a connection is not passed, then create one
		if ( null == con ) {
			con = DataBaseManager.Instance.GetConnection();
            // we are only going to use this connection
            // so we can close it 
			isNew = true;
		}

        con.BeginTransaction();
        try
        {
            BaseQuestResultsPeer.DoDelete(this, con);
            // This flag is set before Commit, so it is already true if Commit throws.
            this.isDeleted = true;
            EntityCache.RemoveEntityForKey<QuestResults>(this.id);
            con.Commit();
        }
        catch (Exception ex)
        {
            con.RollBack();
            if (isNew)
            {
                con.Close(true);
            }
            throw (ex);
        }

        if (isNew)
        {
            con.Close(false);
        }

	}
	

	
	/// <summary>
	/// Writes the row with INSERT OR REPLACE whether or not it is already stored. Unlike Save, this
	/// does not check isDeleted, and on success it clears the flag so the object can be saved
	/// again.
	/// </summary>
	public void Replace( SQLiteConnection con = null )
	{
	
		bool isNew = false;
		
		// if a connection is not passed, then create one
		if ( null == con ) {
			 con = DataBaseManager.Instance.GetConnection();
            // we are only going to use this connection
            // so we can close it 
			isNew = true;
		}

        // A call made while a save or replace is already running on this object skips the write.
        // It still closes a connection it opened.
        if (false == this.isAlreadyInSave)
        {
            this.isAlreadyInSave = true;

            con.BeginTransaction();
            try
            {
                BaseQuestResultsPeer.DoUpsert(this, con);
                con.Commit();
            }
            catch (Exception ex)
            {
                con.RollBack();
                this.isAlreadyInSave = false;
                if (isNew)
                {
                    con.Close(true);
                }
                throw (ex);
            }

            this.isInDB = true;
            this.isDeleted = false;
            this.isModified = false;

            this.isAlreadyInSave = false;
        }

        if (isNew)
        {
            con.Close(false);
        }
			
	}
	
	
	
	
	
	
	/// <summary>
	/// Throws for a deleted object. The insert or update runs inside this transaction and is rolled
	/// back if it fails.
	/// </summary>
	public void Save( SQLiteConnection con = null ){
		
		if(this.isDeleted){ 
			throw new Exception("You cannot save an object that has been deleted.");
		}
		
		bool isNew = false;
		
		// if a connection is not passed, then create one
		if ( null == con ) {
			con = DataBaseManager.Instance.GetConnection();
            // we are only going to use this connection
            // so we can close it 
			isNew = true;
		}

        bool wasInDB = this.isInDB;
        bool wasModified = this.isModified;
        con.BeginTransaction();
        try
        {
            this.DoSave(con);
            con.Commit();
        }
        catch (Exception ex)
        {
            con.RollBack();
            this.isInDB = wasInDB;
            this.isModified = wasModified;
            if (isNew)
            {
                con.Close(true);
            }
            throw (ex);
        }

        if (isNew)
        {
            con.Close(false);
        }

	}
	
	
	protected void DoSave(SQLiteConnection con){
		
		if(!this.isAlreadyInSave)
		{
			
			this.isAlreadyInSave = true;
			
			try {
			// if isInDB is true, then we should just
			// go ahead an do an update
			if ( this.isInDB ) {

				// A row that is already stored and unchanged causes no SQL at all.
				if ( this.isModified ) {
					BaseQuestResultsPeer.DoUpdate( this, con );
				}


			} else {

				BaseQuestResultsPeer.DoInsert(this, con);
				this.isInDB = true;
			}

			// set isModified to false because 
			// there should not be any unsaved
			// changes since we have just saved the
			// object to the DB
			this.isModified = false;
			
			} finally {
			// always have to set isAlreadyInSave to
			// false
			this.isAlreadyInSave = false;
			}
		}
		
	}

    /// <summary>
    /// Loads every column from the current row of qr and marks the object as stored and unmodified.
    /// Columns are read as signed 64-bit values and cast to ulong, so a stored -1 becomes
    /// 18446744073709551615.
    /// </summary>
    public void Hydrate(SQLiteQuery qr)
    {

        this.id = (ulong)qr.GetLongInteger("id");
        this.player_id = (ulong)qr.GetLongInteger("player_id");
        this.quest_id = (ulong)qr.GetLongInteger("quest_id");
        this.quest_incentive_condition_id = (ulong)qr.GetLongInteger("quest_incentive_condition_id");
        this.created_at = qr.GetLongInteger("created_at");
        this.updated_at = qr.GetLongInteger("updated_at");

        this.isInDB = true;
        this.isModified = false;
    }
	
	
	
	
	public override string ToString ()
    {
		
		return string.Format( 
		                     "id: {0}, player_id: {1}, quest_id: {2}, quest_incentive_condition_id: {3}, created_at: {4}, updated_at: {5}", 
		                     this.id,
		                     this.player_id,
		                     this.quest_id,
		                     this.quest_incentive_condition_id,
		                     this.created_at,
		                     this.updated_at
		                     );
	}
	

}
