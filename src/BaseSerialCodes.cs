/*
 * Holds one serial_codes row in memory and tracks whether it is stored, changed or deleted.
 * Callers persist it through Save, Replace or Delete, which hand the SQL work to
 * BaseSerialCodesPeer. Each setter sets isModified only when the new value differs, and Save uses
 * that flag together with isInDB to choose an insert, an update or no write at all. Hydrate fills
 * the fields from a query row and marks the object as stored and unchanged. Each persistence
 * method opens and later closes its own connection when none is passed, and wraps its work in a
 * transaction on that connection.
 */
using System;

public class BaseSerialCodes : IEntityBase

{

    /// <summary>
    /// isInDB decides between INSERT and UPDATE in DoSave; isAlreadyInSave makes a nested save of
    /// this same object, started while one is running, return without writing.
    /// </summary>
    protected bool isInDB;
    protected bool isModified;
    protected bool isDeleted;
    protected bool isAlreadyInSave;
    protected ulong id;
    protected ulong campaign_id;
    protected string code;
    protected ulong? present_id;
    /// <summary>
    /// Defaults to 1, so a new object is written with is_valid = 1 unless SetIsValid changes it.
    /// </summary>
    protected ulong is_valid = 1;
    protected long created_at;
    protected long updated_at;
    

    public BaseSerialCodes ()
    {

    }
    public ulong Id()
    {
        return id;
    }


    public ulong CampaignId()
    {
        return campaign_id;
    }


    /// <summary>
    /// Never returns null: an unset code comes back as an empty string, and the peer binds this
    /// getter, so such a row is stored with "" rather than NULL.
    /// </summary>
    public string Code()
    {
        return code != null ? code : string.Empty;
    }


    public ulong? PresentId()
    {
        return present_id;
    }


    public ulong IsValid()
    {
        return is_valid;
    }


    public long CreatedAt()
    {
        return created_at;
    }

    public DateTime CreatedAtDateTime()
    {
        // Timestamps are milliseconds since 1970-01-01 UTC; for example created_at = 86400000
        // gives 1970-01-02 00:00:00 UTC.
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(created_at);
    }



    public long UpdatedAt()
    {
        return updated_at;
    }

    public DateTime UpdatedAtDateTime()
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(updated_at);
    }


    public void SetId(ulong v)
    {
        // Writing the same value again leaves isModified untouched, so an unchanged object causes
        // no UPDATE on Save.
        if (id != v)
        {
            isModified = true;
        }

        id = v;
    }



    public void SetCampaignId(ulong v)
    {
        if (campaign_id != v)
        {
            isModified = true;
        }

        campaign_id = v;
    }



    public void SetCode(string v)
    {
        if (code != v)
        {
            isModified = true;
        }

        code = v;
    }



    public void SetPresentId(ulong? v)
    {
        if (present_id != v)
        {
            isModified = true;
        }

        present_id = v;
    }



    public void SetIsValid(ulong v)
    {
        if (is_valid != v)
        {
            isModified = true;
        }

        is_valid = v;
    }



    public void SetCreatedAt(long v)
    {
        if (created_at != v)
        {
            isModified = true;
        }

        created_at = v;
    }

    public void SetCreatedAt(DateTime v)
    {
        // A local-time argument is converted to UTC before subtracting.
        var ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1);
        // Utc and Unspecified arguments are both taken as UTC, because the subtraction ignores
        // Kind; e.g. 1970-01-01 00:00:01.5 gives 1500 ms. The cast drops any fraction of a
        // millisecond.
        SetCreatedAt((long)ts.TotalMilliseconds);
    }
    public void SetUpdatedAt(long v)
    {
        if (updated_at != v)
        {
            isModified = true;
        }

        updated_at = v;
    }

    public void SetUpdatedAt(DateTime v)
    {
        var ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1);
        SetUpdatedAt((long)ts.TotalMilliseconds);
    }




    /*
     * This method deletes the object from the database.
     */
    public void Delete(SQLiteConnection con = null)
    {
        // Once deleted, only Replace clears isDeleted; Save throws and a second Delete throws
        // here.
        if (isDeleted)
        {
            throw new Exception("This object has already been deleted.");
        }

        bool doClose = false;
        if (con == null)
        {
            // A connection opened here is closed before returning: Close(true) after a failure,
            // Close(false) after success.
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        con.BeginTransaction();
        try
        {
            BaseSerialCodesPeer.DoDelete(this, con);
            isDeleted = true;
            // Drops the cached SerialCodes for this id so later RetrieveByPK calls query the table
            // instead of returning this object.
            EntityCache.RemoveEntityForKey<SerialCodes>(id);
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (doClose)
            {
                con.Close(true);
            }
            throw e;
        }
        if (doClose)
        {
            con.Close(false);
        }
    }



    /*
     * This method replaces an existing object into the database.
     */
    public void Replace(SQLiteConnection con = null)
    {
        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        // Skips the write when a save of this object is already under way; a connection opened
        // above is still closed below.
        if (!isAlreadyInSave)
        {
            isAlreadyInSave = true;
            con.BeginTransaction();
            try
            {
                // Writes the row whether or not it already exists and ignores isDeleted, so a
                // deleted object can be written back; the flags are reset only after the commit.
                BaseSerialCodesPeer.DoUpsert(this, con);
                
                con.Commit();
            }
            catch (Exception e)
            {
                // Cleared on failure so a later Replace or Save is not skipped by the guard.
                isAlreadyInSave = false;
                con.RollBack();
                if (doClose)
                {
                    con.Close(true);
                }
                throw e;
            }
            isInDB = true;
            isDeleted = false;
            isModified = false;
            isAlreadyInSave = false;
        }
        if (doClose)
        {
            con.Close(false);
        }
    }


    /*
     * This method insert or updates the object into the databse.
     */
    public void Save(SQLiteConnection con = null)
    {
        if (isDeleted)
        {
            throw new Exception("You cannot save an object that has been deleted.");
        }

        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        // Snapshot so a failed insert or update restores the flags and a retry repeats the same
        // write.
        bool wasInDB = isInDB;
        bool wasModified = isModified;
        con.BeginTransaction();
        try
        {
            DoSave(con);
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            isInDB = wasInDB;
            isModified = wasModified;
            if (doClose)
            {
                con.Close(true);
            }
            throw e;
        }

        if (doClose)
        {
            con.Close(false);
        }
    }


    protected void DoSave(SQLiteConnection con)
    {
        if (!isAlreadyInSave)
        {
            isAlreadyInSave = true;
            try
            {
                // A stored, unchanged object sends no query, yet isModified is still cleared
                // below.
                if (isInDB)
                {
                    if (isModified)
                    {
                        BaseSerialCodesPeer.DoUpdate(this, con);
                    }
                }
                else
                {
                    BaseSerialCodesPeer.DoInsert(this, con);
                    
                    isInDB = true;
                }
                isModified = false;
            }
            finally
            {
                // The finally clears the guard even when the peer throws, so a retried Save is not
                // skipped.
                isAlreadyInSave = false;
            }
        }
    }

    public void Hydrate(SQLiteQuery qr)
    {
        id = (ulong)qr.GetLongInteger("id");
        campaign_id = (ulong)qr.GetLongInteger("campaign_id");
        code = qr.GetString("code");

        long? serPresentId = qr.GetNullableLongInteger("present_id");
        // A NULL present_id stays null rather than becoming 0.
        present_id = serPresentId != null ? (ulong?)serPresentId : null;
        is_valid = (ulong)qr.GetLongInteger("is_valid");
        created_at = qr.GetLongInteger("created_at");
        updated_at = qr.GetLongInteger("updated_at");
        // Marks the object as stored and unchanged so a later Save issues an UPDATE only after a
        // setter changes a value.
        isInDB = true;
        isModified = false;
    }


    public override string ToString()
    {
        return string.Format("id: {0}, campaign_id: {1}, code: {2}, present_id: {3}, is_valid: {4}, created_at: {5}, updated_at: {6}", 
                             id, campaign_id, code, present_id, is_valid, created_at, updated_at);
    }
}
