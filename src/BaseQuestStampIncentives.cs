using System;




public class BaseQuestStampIncentives : IEntityBase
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
		protected ulong quest_id;
		protected ulong count;
		protected ulong present_id;
		protected long created_at;
		protected long updated_at;
	
	
	public BaseQuestStampIncentives ()
	{
		
	}
	
	public ulong Id() {
		return this.id;
	}
	
	public ulong QuestId() {
		return this.quest_id;
	}
	
	public ulong Count() {
		return this.count;
	}
	
	public ulong PresentId() {
		return this.present_id;
	}
	
	public long CreatedAt() {
		return this.created_at;
	}
	
	/// <summary>
	/// created_at holds milliseconds since 1970-01-01 UTC. For example, 60000 gives 1970-01-01
	/// 00:01:00 UTC.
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
	/// Every setter marks the object modified only when the value actually changes, so setting the
	/// same value again causes no UPDATE.
	/// </summary>
	public void SetId(ulong v) {
		if (this.id != v) {
			this.isModified = true;
		}
		
		this.id = v;
	}
	
	public void SetQuestId(ulong v) {
		if (this.quest_id != v) {
			this.isModified = true;
		}
		
		this.quest_id = v;
	}
	
	public void SetCount(ulong v) {
		if (this.count != v) {
			this.isModified = true;
		}
		
		this.count = v;
	}
	
	public void SetPresentId(ulong v) {
		if (this.present_id != v) {
			this.isModified = true;
		}
		
		this.present_id = v;
	}
	
	public void SetCreatedAt(long v) {
		if (this.created_at != v) {
			this.isModified = true;
		}
		
		this.created_at = v;
	}
	
	public void SetCreatedAt(DateTime v){
		// A local v is converted to UTC before the subtraction. The cast truncates,
		// so 2.7 ms is stored as 2.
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
	/// Throws if this object was already deleted. Only a connection opened here is closed here.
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
            BaseQuestStampIncentivesPeer.DoDelete(this, con);
            // This flag is set before Commit, so it is already true if Commit throws.
            this.isDeleted = true;
            EntityCache.RemoveEntityForKey<QuestStampIncentives>(this.id);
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
	/// Writes the row with INSERT OR REPLACE whether or not it is already stored. This does not
	/// check isDeleted, and on success it clears the flag.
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
                BaseQuestStampIncentivesPeer.DoUpsert(this, con);
                con.Commit();
            }
            catch (Exception ex)
            {
                this.isAlreadyInSave = false;
                con.RollBack();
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
	/// Throws for a deleted object. The insert or update is rolled back if it fails.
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
            this.isAlreadyInSave = false;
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
			
			// if isInDB is true, then we should just
			// go ahead an do an update
			if ( this.isInDB ) {

				// A row that is already stored and unchanged causes no SQL at all.
				if ( this.isModified ) {
					BaseQuestStampIncentivesPeer.DoUpdate( this, con );
				}


			} else {

				BaseQuestStampIncentivesPeer.DoInsert(this, con);
				this.isInDB = true;
			}

			// set isModified to false because 
			// there should not be any unsaved
			// changes since we have just saved the
			// object to the DB
			this.isModified = false;
			
			// always have to set isAlreadyInSave to
			// false
			this.isAlreadyInSave = false;
		}
		
	}

    /// <summary>
    /// Loads every column and marks the object as stored and unmodified. Signed column values are
    /// cast to ulong, so a stored -1 count becomes 18446744073709551615.
    /// </summary>
    public void Hydrate(SQLiteQuery qr)
    {

        this.id = (ulong)qr.GetLongInteger("id");
        this.quest_id = (ulong)qr.GetLongInteger("quest_id");
        this.count = (ulong)qr.GetLongInteger("count");
        this.present_id = (ulong)qr.GetLongInteger("present_id");
        this.created_at = qr.GetLongInteger("created_at");
        this.updated_at = qr.GetLongInteger("updated_at");

        this.isInDB = true;
        this.isModified = false;
    }
	
	
	
	
	public override string ToString (){
		
		return string.Format( 
		                     "id: {0}, quest_id: {1}, count: {2}, present_id: {3}, created_at: {4}, updated_at: {5}", 
		                     this.id,
		                     this.quest_id,
		                     this.count,
		                     this.present_id,
		                     this.created_at,
		                     this.updated_at
		                     );
	}
	

}
