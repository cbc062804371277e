/*
 * Holds one stamp category record (id, name, count and two timestamps) and tracks whether it is
 * stored, changed, deleted or mid-save, in the same way as BaseSkills. Setters mark isModified
 * only on a real change, and Hydrate loads a query row and marks it stored and unchanged. Save,
 * Replace and Delete hand the SQL to BaseStampCategoriesPeer while managing the transaction and,
 * for a null argument, their own connection. Delete also drops the cached StampCategories entry
 * for this id.
 */
using System;
using UnityEngine;

public class BaseStampCategories : IEntityBase
{
    protected bool isInDB;
    protected bool isModified;
    protected bool isDeleted;
    protected bool isAlreadyInSave;
    protected ulong id;
    protected string name;
    protected ulong count;
    protected long created_at;
    protected long updated_at;

    public BaseStampCategories()
    {
    }

    public ulong Id()
    {
        return id;
    }

    public string Name()
    {
        // A null name is returned as an empty string, which is also what the peer receives.
        return (name != null) ? name : string.Empty;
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
        // created_at counts milliseconds after the Unix epoch in UTC, so 60000 gives one minute
        // after it.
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
        // The flag is raised only when the value changes, so repeating a value keeps an unchanged
        // object unchanged.
        if(this.id != v) this.isModified = true;
        this.id = v;
    }

    public void SetName(string v)
    {
        if(this.name != v) this.isModified = true;
        this.name = v;
    }

    public void SetCount(ulong v)
    {
        if(this.count != v) this.isModified = true;
        this.count = v;
    }

    public void SetCreatedAt(long v)
    {
        if(this.created_at != v) this.isModified = true;
        this.created_at = v;
    }

    public void SetCreatedAt(DateTime v)
    {
        // A local DateTime is converted to UTC first; sub-millisecond time is truncated.
        TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // A DateTime of kind Unspecified is used as it is and so counted as UTC; 2.7 ms past the
        // epoch stores 2.
        SetCreatedAt((long)ts.TotalMilliseconds);
    }

    public void SetUpdatedAt(long v)
    {
        if(this.updated_at != v) this.isModified = true;
        this.updated_at = v;
    }

    public void SetUpdatedAt(DateTime v)
    {
        TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        SetUpdatedAt((long)ts.TotalMilliseconds);
    }

    public void Delete(SQLiteConnection con = null)
    {
        if(this.isDeleted) throw new Exception("This object has already been deleted.");
        bool isNewConnection = false;
        if(con == null) { con = DataBaseManager.Instance.GetConnection(); isNewConnection = true; }
        con.BeginTransaction();
        try
        {
            BaseStampCategoriesPeer.DoDelete(this, con);
            // Once the peer delete returns, isDeleted stays set, and any further Delete or Save
            // call throws at its opening check.
            this.isDeleted = true;
            EntityCache.RemoveEntityForKey<StampCategories>(this.id);
            con.Commit();
        }
        catch(Exception err) { con.RollBack(); if(isNewConnection) con.Close(true); throw err; }
        if(isNewConnection) con.Close();
    }

    public void Replace(SQLiteConnection con = null)
    {
        bool isNewConnection = false;
        if(con == null) { con = DataBaseManager.Instance.GetConnection(); isNewConnection = true; }
        // While a save of this object is running, no upsert happens and only a connection opened
        // here is closed.
        if(!this.isAlreadyInSave)
        {
            this.isAlreadyInSave = true;
            con.BeginTransaction();
            try
            {
                BaseStampCategoriesPeer.DoUpsert(this, con);
                con.Commit();
            }
            catch(Exception err) { con.RollBack(); this.isAlreadyInSave = false; if(isNewConnection) con.Close(true); throw err; }
            // The other flags are cleared only after a successful commit; an error clears only
            // isAlreadyInSave.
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
        // The flags are kept so that a failed commit leaves them as they were before this call,
        // and a retry takes the same insert or update path.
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
        // Guards against re-entry during one save; the finally block clears the guard even when
        // the peer throws.
        if(this.isAlreadyInSave) return;
        this.isAlreadyInSave = true;
        try
        {
            if(this.isInDB)
            {
                // Nothing is written for a stored object without changes, while a new object is
                // inserted even if unchanged.
                if(this.isModified) { BaseStampCategoriesPeer.DoUpdate(this, con); }
            }
            else { BaseStampCategoriesPeer.DoInsert(this, con); this.isInDB = true; }
            this.isModified = false;
        }
        finally { this.isAlreadyInSave = false; }
    }

    public void Hydrate(SQLiteQuery qr)
    {
        // Fields are set directly instead of through the setters, so loading does not mark the
        // object modified.
        this.id = (ulong)qr.GetLongInteger("id");
        this.name = qr.GetString("name");
        this.count = (ulong)qr.GetLongInteger("count");
        this.created_at = (long)qr.GetLongInteger("created_at");
        this.updated_at = (long)qr.GetLongInteger("updated_at");
        this.isInDB = true;
        this.isModified = false;
    }

    public override string ToString()
    {
        return string.Format("id: {0}, name: {1}, count: {2}, created_at: {3}, updated_at: {4}", this.id, this.name, this.count, this.created_at, this.updated_at);
    }
}
