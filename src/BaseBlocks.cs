/*
 * Holds one blocks row in memory, tracking whether it is stored in the database, has changed since
 * it was loaded or saved, or has been deleted, and persists it through BaseBlocksPeer. The setters
 * raise isModified only when a value actually changes. Hydrate fills the fields from a query row
 * and marks the object as stored and unchanged. Save inserts a new object or updates a modified
 * one, Replace always upserts, and Delete removes the row and its EntityCache entry. Each of these
 * runs inside a transaction that rolls back and rethrows on failure.
 */
using System;

public class BaseBlocks : IEntityBase {
    /// <summary>
    /// isInDB chooses between insert and update in DoSave; isModified lets DoSave skip the write
    /// for a stored, unchanged object; isDeleted makes later Save and Delete calls throw.
    /// </summary>
    protected bool isInDB = false;
    protected bool isModified = false;
    protected bool isDeleted = false;
    /// <summary>
    /// isAlreadyInSave is set while a write of this object is under way, so a re-entrant Save or
    /// Replace on the same object does nothing.
    /// </summary>
    protected bool isAlreadyInSave = false;
    protected UInt64 id;
    protected UInt64 player_id;
    protected UInt64 target_id;
    /// <summary>
    /// created_at and updated_at hold milliseconds since the Unix epoch in UTC. For example,
    /// 86400000 converts to one day after the epoch in the DateTime getters below.
    /// </summary>
    protected long created_at;
    protected long updated_at;
    public BaseBlocks() { 
    }
    public UInt64 Id() 
    {
        return id;
    }
    public UInt64 PlayerId() 
    {
        return player_id;
    }
    public UInt64 TargetId() 
    {
        return target_id;
    }
    public long CreatedAt() 
    {
        return created_at;
    }
    public DateTime CreatedAtDateTime() 
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds(created_at);
    }
    public long UpdatedAt() 
    {
        return updated_at;
    }
    public DateTime UpdatedAtDateTime() 
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds(updated_at);
    }
    public void SetId (UInt64 v)
    {
        // Assigning the current value leaves isModified unchanged: SetId(5) on an object whose id
        // is already 5 causes no update on the next Save.
        if (this.id != v) {
            isModified = true; 
        }
        this.id = v;
    }
    public void SetPlayerId (UInt64 v)
    {
        if (this.player_id != v) {
            isModified = true; 
        }
        this.player_id = v;
    }
    public void SetTargetId (UInt64 v)
    {
        if (this.target_id != v) {
            isModified = true; 
        }
        this.target_id = v;
    }
    public void SetCreatedAt (long v)
    {
        if (this.created_at != v) {
            isModified = true; 
        }
        this.created_at = v;
    }
    public void SetCreatedAt (DateTime v)
    {
        // A DateTime whose Kind is Local is converted to UTC before the subtraction. Any
        // fraction of a millisecond is truncated by the cast.
        var ts = (v.Kind == System.DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        SetCreatedAt((long) ts.TotalMilliseconds);
    }
    public void SetUpdatedAt (long v)
    {
        if (this.updated_at != v) {
            isModified = true; 
        }
        this.updated_at = v;
    }
    public void SetUpdatedAt (DateTime v)
    {
        var ts = (v.Kind == System.DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        SetUpdatedAt((long) ts.TotalMilliseconds);
    }
    /// <summary>
    /// Calls the peer's delete and evicts the Blocks entity from EntityCache, both inside one
    /// transaction on the same connection. A second Delete on this object throws before any
    /// database work is done.
    /// </summary>
    public void Delete(SQLiteConnection con = null)
    {
        if (isDeleted) 
        { 
            throw new Exception("This object has already been deleted."); 
        }
        
        bool isCon = false;
        if (null == con)
        {
            con = DataBaseManager.Instance.GetConnection();
            isCon = true;
        }
        
        con.BeginTransaction();
        try {
            BaseBlocksPeer.DoDelete(this, con);
            this.isDeleted = true;
            EntityCache.RemoveEntityForKey<Blocks>(this.id);
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (isCon)
            {
                con.Close(true);
            }
            throw e;
        }

        if (isCon)
        {
            con.Close();
        }
    }
    /// <summary>
    /// Unlike Save, the upsert runs regardless of isInDB and isModified, and it is allowed after
    /// Delete. Once the write commits, it undoes the deletion by clearing isDeleted.
    /// </summary>
    public void Replace(SQLiteConnection con = null)
    {
        bool isCon = false;
        if (null == con)
        {
            con = DataBaseManager.Instance.GetConnection();
            isCon = true;
        }
        
        // isAlreadyInSave stops a nested call on the same object from writing it a second time. If
        // the upsert throws, the flag is cleared before the exception is passed on, so later
        // Replace and Save calls on this object still write.
        if (!this.isAlreadyInSave) {
            this.isAlreadyInSave = true;
            
            con.BeginTransaction();
            try {
                BaseBlocksPeer.DoUpsert(this, con);
                con.Commit();
            }
            catch (Exception e)
            {
                this.isAlreadyInSave = false;
                con.RollBack();
                if (isCon)
                {
                    con.Close(true);
                }
                throw e;
            }
            
            this.isInDB = true;
            this.isDeleted = false;
            this.isModified = false;
            this.isAlreadyInSave = false;
        }

        if (isCon)
        {
            con.Close();
        }
    }
    public void Save(SQLiteConnection con = null)
    {
        if (isDeleted) 
        { 
            throw new Exception("You cannot save an object that has been deleted."); 
        }
        
        bool isCon = false;
        if (null == con)
        {
            con = DataBaseManager.Instance.GetConnection();
            isCon = true;
        }
        
        // wasInDB and wasModified are captured before DoSave so that they can be restored if
        // DoSave has already set isInDB or cleared isModified when the commit fails. A retry then
        // inserts again, rather than attempting an update on a row the rollback removed.
        bool wasInDB = this.isInDB;
        bool wasModified = this.isModified;
        con.BeginTransaction();
        try {
            DoSave(con);
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            this.isInDB = wasInDB;
            this.isModified = wasModified;
            if (isCon)
            {
                con.Close(true);
            }
            throw e;
        }

        if (isCon)
        {
            con.Close();
        }
    }
    /// <summary>
    /// A stored, modified object is updated; a stored, unmodified one writes nothing; a new one is
    /// inserted and marked as stored. isModified is cleared in every case that completes. The
    /// finally block clears isAlreadyInSave even when the peer throws, so a failed write does not
    /// leave the guard set.
    /// </summary>
    protected void DoSave(SQLiteConnection con) 
    { 
        if (!this.isAlreadyInSave) {
            this.isAlreadyInSave = true;
            try {
                if (isInDB) 
                {
                    if (isModified) 
                    {
                        BaseBlocksPeer.DoUpdate(this, con);
                    }
                }
                else
                {
                    BaseBlocksPeer.DoInsert(this, con);
                    isInDB = true;
                }
                
                this.isModified = false;
            }
            finally {
                this.isAlreadyInSave = false;
            }
        }
    }
    /// <summary>
    /// Each column is read as a signed 64-bit integer and cast to the field's type. isDeleted and
    /// isAlreadyInSave are left as they were.
    /// </summary>
    public void Hydrate(SQLiteQuery qr)
    {
        this.id = (UInt64) qr.GetLongInteger("id");
        this.player_id = (UInt64) qr.GetLongInteger("player_id");
        this.target_id = (UInt64) qr.GetLongInteger("target_id");
        this.created_at = (long) qr.GetLongInteger("created_at");
        this.updated_at = (long) qr.GetLongInteger("updated_at");
        this.isInDB = true;
        this.isModified = false;
    }
    public override string ToString()
    {
        return String.Format("id: {0}, player_id: {1}, target_id: {2}, created_at: {3}, updated_at: {4}", id, player_id, target_id, created_at, updated_at);
    }
}
