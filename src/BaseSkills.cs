/*
 * Holds one row of the skills table in memory and tracks its persistence with four flags: isInDB,
 * isModified, isDeleted and isAlreadyInSave. Setters raise isModified only when the new value
 * differs. Hydrate fills the fields from a query row and marks the object as stored and unchanged.
 * Save picks insert, update or nothing through DoSave, Replace always upserts, and Delete removes
 * the row and the cached Skills entry for this id. All three hand the SQL to BaseSkillsPeer and
 * open and close their own connection when given null. Timestamps are kept as milliseconds since
 * the Unix epoch in UTC.
 */
using System;
using UnityEngine;

public class BaseSkills : IEntityBase
{
    /// <summary>
    /// Set by a successful insert, upsert or Hydrate; DoSave reads it to choose between inserting
    /// and updating.
    /// </summary>
    protected bool isInDB;
    protected bool isModified;
    protected bool isDeleted;
    /// <summary>
    /// Re-entry guard: while it is true, DoSave returns at once and Replace skips its upsert.
    /// </summary>
    protected bool isAlreadyInSave;
    protected ulong id;
    protected string name;
    protected long category;
    protected string description;
    protected ulong cost;
    protected ulong cast_time;
    protected ulong recast_time;
    protected ulong effective_range;
    protected ulong character_animation_id;
    protected ulong icon;
    protected long created_at;
    protected long updated_at;
        
    public BaseSkills()
    {
    }

    public ulong Id()
    {
        return id;
    }

    public string Name()
    {
        // A null name reads as an empty string, so the peer binds an empty string rather than a
        // null for this column.
        return (name != null) ? name : string.Empty;
    }

    public long Category()
    {
        return category;
    }

    public string Description()
    {
        return (description != null) ? description : string.Empty;
    }

    public ulong Cost()
    {
        return cost;
    }

    public ulong CastTime()
    {
        return cast_time;
    }

    public ulong RecastTime()
    {
        return recast_time;
    }

    public ulong EffectiveRange()
    {
        return effective_range;
    }

    public ulong CharacterAnimationId()
    {
        return character_animation_id;
    }

    public ulong Icon()
    {
        return icon;
    }

    public long CreatedAt()
    {
        return created_at;
    }

    public DateTime CreatedAtDateTime()
    {
        // created_at counts milliseconds after midnight UTC at the epoch; 86400000 gives exactly
        // one day later, with Kind Utc.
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
        // Comparing before assigning keeps isModified false when a field is set to the value it
        // already holds. Setting a field back to an earlier value still leaves the flag true until
        // the next save.
        if(this.id != v) this.isModified = true;
        this.id = v;
    }

    public void SetName(string v)
    {
        // String != compares contents, so assigning an equal but distinct string instance does not
        // mark the object modified.
        if(this.name != v) this.isModified = true;
        this.name = v;
    }

    public void SetCategory(long v)
    {
        if(this.category != v) this.isModified = true;
        this.category = v;
    }

    public void SetDescription(string v)
    {
        if(this.description != v) this.isModified = true;
        this.description = v;
    }

    public void SetCost(ulong v)
    {
        if(this.cost != v) this.isModified = true;
        this.cost = v;
    }

    public void SetCastTime(ulong v)
    {
        if(this.cast_time != v) this.isModified = true;
        this.cast_time = v;
    }

    public void SetRecastTime(ulong v)
    {
        if(this.recast_time != v) this.isModified = true;
        this.recast_time = v;
    }

    public void SetEffectiveRange(ulong v)
    {
        if(this.effective_range != v) this.isModified = true;
        this.effective_range = v;
    }

    public void SetCharacterAnimationId(ulong v)
    {
        if(this.character_animation_id != v) this.isModified = true;
        this.character_animation_id = v;
    }

    public void SetIcon(ulong v)
    {
        if(this.icon != v) this.isModified = true;
        this.icon = v;
    }

    public void SetCreatedAt(long v)
    {
        if(this.created_at != v) this.isModified = true;
        this.created_at = v;
    }

    public void SetCreatedAt(DateTime v)
    {
        // A local-time DateTime is converted to UTC first; the fractional milliseconds are
        // truncated by the cast.
        TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // Going through the long setter applies the same change check. A DateTime of kind
        // Unspecified is not converted and is counted as UTC, and a value 1.9 ms after the epoch
        // stores 1.
        SetCreatedAt((long)ts.TotalMilliseconds);
    }

    public void SetUpdatedAt(long v)
    {
        if(this.updated_at != v) this.isModified = true;
        this.updated_at = v;
    }

    public void SetUpdatedAt(DateTime v)
    {
        // Uses the same conversion as SetCreatedAt(DateTime): local times are moved to UTC and
        // other kinds are used as they are.
        TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        SetUpdatedAt((long)ts.TotalMilliseconds);
    }

    public void Delete(SQLiteConnection con = null)
    {
        if(this.isDeleted) throw new Exception("This object has already been deleted.");
        bool isNewConnection = false;
        // Passing null makes this method own the connection: it is taken from DataBaseManager and
        // closed here, with Close(true) on the error path. A connection supplied by the caller is
        // left open.
        if(con == null) { con = DataBaseManager.Instance.GetConnection(); isNewConnection = true; }
        con.BeginTransaction();
        try
        {
            // isDeleted is set once the peer delete returns, before Commit. The cache entry for
            // this id is dropped in the same step, so a later RetrieveByPK goes to the database.
            BaseSkillsPeer.DoDelete(this, con);
            this.isDeleted = true;
            EntityCache.RemoveEntityForKey<Skills>(this.id);
            con.Commit();
        }
        catch(Exception err) { con.RollBack(); if(isNewConnection) con.Close(true); throw err; }
        if(isNewConnection) con.Close();
    }

    public void Replace(SQLiteConnection con = null)
    {
        bool isNewConnection = false;
        if(con == null) { con = DataBaseManager.Instance.GetConnection(); isNewConnection = true; }
        // If a save of this object is already in progress, the upsert is skipped and the method
        // only closes a connection it opened itself.
        if(!this.isAlreadyInSave)
        {
            this.isAlreadyInSave = true;
            con.BeginTransaction();
            try
            {
                // An upsert writes the row whether or not it already exists, so isInDB is not
                // consulted here.
                BaseSkillsPeer.DoUpsert(this, con);
                con.Commit();
            }
            catch(Exception err) { this.isAlreadyInSave = false; con.RollBack(); if(isNewConnection) con.Close(true); throw err; }
            // The flags are reset only after a commit; on failure they keep their earlier values,
            // and isAlreadyInSave is cleared.
            this.isInDB = true;
            this.isDeleted = false;
            this.isModified = false;
            this.isAlreadyInSave = false;
        }
        if(isNewConnection) con.Close();
    }

    public void Save(SQLiteConnection con = null)
    {
        if(this.isDeleted) throw new Exception("You cannot save an object that has been deleted.");
        bool isNewConnection = false;
        if(con == null) { con = DataBaseManager.Instance.GetConnection(); isNewConnection = true; }
        // Snapshots the flags because DoSave can set isInDB and clear isModified before Commit.
        // Restoring them on failure means a retry inserts or updates again instead of assuming the
        // row was written.
        bool wasInDB = this.isInDB;
        bool wasModified = this.isModified;
        con.BeginTransaction();
        try
        {
            this.DoSave(con);
            con.Commit();
        }
        catch(Exception err) 
        { 
            con.RollBack(); 
            this.isInDB = wasInDB;
            this.isModified = wasModified;
            if(isNewConnection) con.Close(true); 
            throw err; 
        }
        if(isNewConnection) con.Close();
    }

    protected void DoSave(SQLiteConnection con)
    {
        // Returning early while a save is running stops a second write of the same object within
        // one Save call chain.
        if(this.isAlreadyInSave) return;
        this.isAlreadyInSave = true;
        try
        {
            // A stored, unchanged object issues no query at all. A new object is inserted and
            // becomes isInDB even if no setter was ever called.
            if(this.isInDB)
            {
                if(this.isModified) { BaseSkillsPeer.DoUpdate(this, con); }
            }
            else { BaseSkillsPeer.DoInsert(this, con); this.isInDB = true; }
            this.isModified = false;
        }
        finally { this.isAlreadyInSave = false; }
    }

    public void Hydrate(SQLiteQuery qr)
    {
        // Fields are assigned directly rather than through the setters, so loading does not raise
        // isModified for each field; the method ends with the object marked stored and unchanged.
        this.id = (ulong)qr.GetLongInteger("id");
        this.name = qr.GetString("name");
        this.category = qr.GetLongInteger("category");
        this.description = qr.GetString("description");
        this.cost = (ulong)qr.GetLongInteger("cost");
        this.cast_time = (ulong)qr.GetLongInteger("cast_time");
        this.recast_time = (ulong)qr.GetLongInteger("recast_time");
        this.effective_range = (ulong)qr.GetLongInteger("effective_range");
        this.character_animation_id = (ulong)qr.GetLongInteger("character_animation_id");
        this.icon = (ulong)qr.GetLongInteger("icon");
        this.created_at = (long)qr.GetLongInteger("created_at");
        this.updated_at = (long)qr.GetLongInteger("updated_at");
        // isDeleted and isAlreadyInSave are left as they were.
        this.isInDB = true;
        this.isModified = false;
    }

    public override string ToString()
    {
        return string.Format("id: {0}, name: {1}, category: {2}, description: {3}, cost: {4}, cast_time: {5}, recast_time: {6}, effective_range: {7}, character_animation_id: {8}, icon: {9}, created_at: {10}, updated_at: {11}", this.id, this.name, this.category, this.description, this.cost, this.cast_time, this.recast_time, this.effective_range, this.character_animation_id, this.icon, this.created_at, this.updated_at);
    }
}
