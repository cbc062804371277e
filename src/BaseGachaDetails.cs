/*
 * Represents one gacha_details row (id, gacha_id, count and two millisecond timestamps) together
 * with four flags that record whether it is stored, changed, deleted or being saved. Values come
 * in through the setters, which flag a change only when a value differs, or through Hydrate from a
 * query row. Save writes through DoSave as an insert or an update, Replace upserts without
 * checking state, and Delete removes the row and evicts the cached GachaDetails. All SQL goes
 * through BaseGachaDetailsPeer in a transaction on the caller's connection or one opened and
 * closed here.
 */
using System;
using UnityEngine;  

public class BaseGachaDetails : IEntityBase
{
    /// <summary>
    /// DoSave reads isInDB and isModified to choose its write, Save and Delete check isDeleted
    /// first, and isAlreadyInSave guards against a second write during one in progress.
    /// </summary>
    protected bool isInDB;
    protected bool isModified;
    protected bool isDeleted;
    protected bool isAlreadyInSave;

    protected ulong id;
    protected ulong gacha_id;
    /// <summary>
    /// count is stored as ulong but read and written through long-based query calls.
    /// </summary>
    protected ulong count;
    protected long created_at;
    protected long updated_at;

    public BaseGachaDetails()
    {
    }

    public ulong Id()
    {
        return id;
    }

    public ulong GachaId()
    {
        return gacha_id;
    }

    public ulong Count()
    {
        return count;
    }

    public long CreatedAt()
    {
        return created_at;
    }

    public DateTime CreatedAtDateTime()
    {
        // Adds created_at as milliseconds to the UTC epoch; a value of 1,500 gives one and a half
        // seconds after it.
        return new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds (created_at);
    }

    public long UpdatedAt()
    {
        return updated_at;
    }

    public DateTime UpdatedAtDateTime()
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds (updated_at);
    }

    public void SetId(ulong v)
    {
        // An unchanged value leaves isModified as it was, so setting the same value again causes
        // no UPDATE on the next Save.
        if(this.id != v)
            this.isModified = true;
            
        this.id = v;
    }

    public void SetGachaId(ulong v)
    {
        if(this.gacha_id != v)
            this.isModified = true;
            
        this.gacha_id = v;
    }

    public void SetCount(ulong v)
    {
        if(this.count != v)
            this.isModified = true;
            
        this.count = v;
    }

    public void SetCreatedAt(long v)
    {
        if(this.created_at != v)
            this.isModified = true;
            
        this.created_at = v;
    }

    public void SetCreatedAt(DateTime v)
    {
        // A Local v is converted to UTC first, and fractional milliseconds are truncated by the
        // cast to long.
        TimeSpan span = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
        SetCreatedAt((long)span.TotalMilliseconds);
    }

    public void SetUpdatedAt(long v)
    {
        if(this.updated_at != v)
            this.isModified = true;
            
        this.updated_at = v;
    }

    public void SetUpdatedAt(DateTime v)
    {
        TimeSpan span = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
        SetUpdatedAt((long)span.TotalMilliseconds);
    }

    /**
     * Delete this object from the database
     */
    public void Delete(SQLiteConnection con = null)
    {
        // Checked before any connection is opened, so deleting twice throws at once.
        if(this.isDeleted)
            throw new Exception("This object has already been deleted.");

        bool useTransaction = false;

        if(con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            useTransaction = true;
        }


        con.BeginTransaction();

        try
        {
            BaseGachaDetailsPeer.DoDelete(this, con);
            // The object is flagged deleted and evicted from the cache before the commit runs.
            this.isDeleted = true;
            EntityCache.RemoveEntityForKey<GachaDetails>(this.id);
            con.Commit();
        }
        catch(Exception x)
        {
            // Roll it back.
            con.RollBack();

            if(useTransaction)
                con.Close(true);

            throw x;
        }

        if(useTransaction)
            con.Close (false);
    }

    /**
     * Replace this object to the database
     */
    public void Replace(SQLiteConnection con = null)
    {
        bool useTransaction = false;

        if(con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            useTransaction = true;
        }

        // If a save is already running, the upsert is skipped. An exception clears isAlreadyInSave
        // again, so later saves of this object still write.
        if(isAlreadyInSave == false)
        {
            isAlreadyInSave = true;


            con.BeginTransaction();

            try
            {
                BaseGachaDetailsPeer.DoUpsert(this, con);
                con.Commit();
            }
            catch(Exception x)
            {
                // Roll it back.
                con.RollBack();
                isAlreadyInSave = false;

                if(useTransaction)
                    con.Close(true);

                throw x;
            }

            // The object now counts as stored and clean, and isDeleted is cleared, so an object
            // that was deleted can be written back with Replace and then saved again.
            this.isInDB = true;
            this.isDeleted = false;
            this.isModified = false;
            this.isAlreadyInSave = false;
        }

        if(useTransaction)
            con.Close (false);
    }

    /**
     * Save this object to the database
     */
    public void Save(SQLiteConnection con = null)
    {
        if(this.isDeleted)
            throw new Exception("You cannot save an object that has been deleted.");

        bool useTransaction = false;

        if(con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            useTransaction = true;
        }

        // Saved so that the catch can restore them; a commit that fails after DoSave has already
        // set isInDB and cleared isModified would otherwise leave flags that no longer match the
        // table.
        bool wasInDB = this.isInDB;
        bool wasModified = this.isModified;
        con.BeginTransaction();

        try
        {
            this.DoSave(con);
            con.Commit();
        }
        catch(Exception x)
        {
            // Roll it back.
            con.RollBack();
            this.isAlreadyInSave = false;
            this.isInDB = wasInDB;
            this.isModified = wasModified;

            if(useTransaction)
                con.Close(true);

            throw x;
        }

        if(useTransaction)
            con.Close (false);
    }

    /// <summary>
    /// A new object is inserted and marked stored, a stored and modified one is updated, and a
    /// stored, unchanged one causes no SQL. isModified ends false on every path that runs.
    /// </summary>
    protected void DoSave(SQLiteConnection con)
    {
        if(this.isAlreadyInSave == false)
        {
            this.isAlreadyInSave = true;

            if(this.isInDB == true)
            {
                if(this.isModified == true)
                {
                    BaseGachaDetailsPeer.DoUpdate(this, con);
                }
            }
            else
            {
                BaseGachaDetailsPeer.DoInsert(this, con);
                this.isInDB = true;
            }

            this.isModified = false;
            this.isAlreadyInSave = false;
        }
    }

    /**
     * Populate this object for a DB row
     */
    public void Hydrate(SQLiteQuery qr)
    {
        // Each column is read by name; ids and count are cast from the long the query returns to
        // ulong.
        this.id = (ulong)qr.GetLongInteger("id");
        this.gacha_id = (ulong)qr.GetLongInteger("gacha_id");
        this.count = (ulong)qr.GetLongInteger("count");
        this.created_at = qr.GetLongInteger("created_at");
        this.updated_at = qr.GetLongInteger("updated_at");
        // After hydration the object counts as stored and unchanged, so Save does nothing until a
        // setter changes a value.
        this.isInDB = true;
        this.isModified = false;
    }

    public override string ToString()
    {
        // Shows the stored field values, with the timestamps as millisecond numbers.
        return string.Format("id: {0}, gacha_id: {1}, count: {2}, created_at: {3}, updated_at: {4}", id, gacha_id, count, created_at, updated_at);
    }
}
