/*
 * Holds one follows row (id, player_id, target_id and two millisecond timestamps) and tracks its
 * persistence with four flags. Setters mark the object modified only when a value really changes,
 * and Hydrate fills it from a query row as stored and clean. Save chooses between insert and
 * update through DoSave, Replace always upserts, and Delete removes the row and its EntityCache
 * entry. All three pass the SQL work to BaseFollowsPeer inside a transaction on the given
 * connection or one they open and close themselves.
 */
using System;
using UnityEngine;  

public class BaseFollows : IEntityBase
{
    /// <summary>
    /// isInDB picks insert or update in DoSave; isModified lets DoSave skip unchanged rows;
    /// isDeleted blocks Save and a second Delete; isAlreadyInSave stops a second write while one is
    /// running on this object.
    /// </summary>
    protected bool isInDB;
    protected bool isModified;
    protected bool isDeleted;
    protected bool isAlreadyInSave;

    protected ulong id;
    protected ulong player_id;
    protected ulong target_id;
    /// <summary>
    /// Both timestamps count milliseconds since the Unix epoch in UTC, as the DateTime getters and
    /// setters convert them.
    /// </summary>
    protected long created_at;
    protected long updated_at;

    public BaseFollows()
    {
    }

    public ulong Id()
    {
        return id;
    }

    public ulong PlayerId()
    {
        return player_id;
    }

    public ulong TargetId()
    {
        return target_id;
    }

    public long CreatedAt()
    {
        return created_at;
    }

    public DateTime CreatedAtDateTime()
    {
        // created_at 86,400,000 gives exactly one day after the epoch, returned with Kind Utc.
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

    /// <summary>
    /// Changing the id marks the object modified, and a later DoUpdate then targets the row with
    /// the new id, not the one it was loaded from.
    /// </summary>
    public void SetId(ulong v)
    {
        if(this.id != v)
            this.isModified = true;
            
        this.id = v;
    }

    public void SetPlayerId(ulong v)
    {
        if(this.player_id != v)
            this.isModified = true;
            
        this.player_id = v;
    }

    public void SetTargetId(ulong v)
    {
        if(this.target_id != v)
            this.isModified = true;
            
        this.target_id = v;
    }

    public void SetCreatedAt(long v)
    {
        if(this.created_at != v)
            this.isModified = true;
            
        this.created_at = v;
    }

    public void SetCreatedAt(DateTime v)
    {
        // A DateTime whose Kind is Local is converted to UTC first; one whose Kind is Unspecified
        // is taken as UTC. The fractional part of a millisecond is dropped.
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
        // The check runs before any connection is opened, so a second Delete throws without
        // touching the database.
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
            BaseFollowsPeer.DoDelete(this, con);
            // isDeleted and the cache removal happen inside the try, before the commit.
            this.isDeleted = true;
            EntityCache.RemoveEntityForKey<Follows>(this.id);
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

        // While a save or replace is already running on this object the upsert is skipped, and
        // only an owned connection is closed.
        if(isAlreadyInSave == false)
        {
            isAlreadyInSave = true;


            con.BeginTransaction();

            try
            {
                BaseFollowsPeer.DoUpsert(this, con);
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

            // These flags are set only after a successful commit. On failure isAlreadyInSave is
            // cleared before the method throws, so later Replace and DoSave calls still write.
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

        // The flags are captured before DoSave changes them. If Commit fails after a successful
        // insert, isInDB would otherwise stay true and the next Save would run an UPDATE for a row
        // that was rolled back.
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
    /// Issues only the needed write: a stored, unmodified object runs no SQL, a stored, modified
    /// one is updated, and a new one is inserted and marked stored. isModified is cleared on every
    /// path that runs. If the peer call throws, isAlreadyInSave stays true here and Save's catch
    /// resets it.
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
                    BaseFollowsPeer.DoUpdate(this, con);
                }
            }
            else
            {
                BaseFollowsPeer.DoInsert(this, con);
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
        // Columns are read by name, and the id columns are cast from long to ulong.
        this.id = (ulong)qr.GetLongInteger("id");
        this.player_id = (ulong)qr.GetLongInteger("player_id");
        this.target_id = (ulong)qr.GetLongInteger("target_id");
        this.created_at = qr.GetLongInteger("created_at");
        this.updated_at = qr.GetLongInteger("updated_at");
        // The object is marked stored and clean, while isDeleted and isAlreadyInSave keep their
        // current values.
        this.isInDB = true;
        this.isModified = false;
    }

    public override string ToString()
    {
        // Prints the raw field values, with the timestamps as millisecond numbers, not dates.
        return string.Format("id: {0}, player_id: {1}, target_id: {2}, created_at: {3}, updated_at: {4}", id, player_id, target_id, created_at, updated_at);
    }
}
