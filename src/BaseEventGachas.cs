/*
 * Holds one event_gachas row in memory: ids, event_type, image_id, value1, value2 and four
 * timestamps kept as milliseconds since the Unix epoch in UTC. Setters raise isModified only when
 * a value changes, and the DateTime overloads use the same epoch arithmetic the getters reverse.
 * Save and Delete wrap BaseEventGachasPeer calls in a transaction, with Save choosing insert or
 * update from isInDB and isModified. Replace hands the whole row to the peer's DoUpsert. Hydrate
 * loads a query row and marks the object as stored and unchanged.
 */
using System;
public class BaseEventGachas : IEntityBase
{
    protected bool isInDB = false;
    protected bool isModified = false;
    protected bool isDeleted = false;
    /// <summary>
    /// Guards against a nested write. DoSave and Replace set it while writing and skip their work
    /// if it is already set. Save and Replace clear it again on failure.
    /// </summary>
    protected bool isAlreadyInSave = false;
    /// <summary>
    /// id is also the key under which Delete evicts this entity from EntityCache.
    /// </summary>
    protected ulong id;
    protected ulong gacha_id;
    protected ulong gacha_detail_id;
    protected ulong event_type;
    protected ulong image_id;
    protected ulong value1;
    protected ulong value2;
    protected long starts_at;
    protected long ends_at;
    protected long created_at;
    protected long updated_at;

public BaseEventGachas(){}

public ulong Id()
{
 return id;
}
public ulong GachaId()
{
 return gacha_id;
}
public ulong GachaDetailId()
{
 return gacha_detail_id;
}
public ulong EventType()
{
 return event_type;
}
public ulong ImageId()
{
 return image_id;
}
public ulong Value1()
{
 return value1;
}
public ulong Value2()
{
 return value2;
}
public long StartsAt()
{
 return starts_at;
}
public DateTime StartsAtDateTime()
{
 // For example, starts_at of 3600000 gives one hour after the epoch in UTC, and a negative value
 // gives a time before it.
 return new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc).AddMilliseconds(starts_at);
}

public long EndsAt()
{
 return ends_at;
}
public DateTime EndsAtDateTime()
{
 return new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc).AddMilliseconds(ends_at);
}

public long CreatedAt()
{
 return created_at;
}
public DateTime CreatedAtDateTime()
{
 return new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc).AddMilliseconds(created_at);
}

public long UpdatedAt()
{
 return updated_at;
}
public DateTime UpdatedAtDateTime()
{
 return new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc).AddMilliseconds(updated_at);
}


public void SetId(ulong v)
{
    // Reassigning an equal value leaves isModified alone, so Save then skips the UPDATE for an
    // unchanged stored row.
    if (this.id != v)
    {
        this.id = v;
        this.isModified = true;
    }
}
public void SetGachaId(ulong v)
{
    if (this.gacha_id != v)
    {
        this.gacha_id = v;
        this.isModified = true;
    }
}
public void SetGachaDetailId(ulong v)
{
    if (this.gacha_detail_id != v)
    {
        this.gacha_detail_id = v;
        this.isModified = true;
    }
}
public void SetEventType(ulong v)
{
    if (this.event_type != v)
    {
        this.event_type = v;
        this.isModified = true;
    }
}
public void SetImageId(ulong v)
{
    if (this.image_id != v)
    {
        this.image_id = v;
        this.isModified = true;
    }
}
public void SetValue1(ulong v)
{
    if (this.value1 != v)
    {
        this.value1 = v;
        this.isModified = true;
    }
}
public void SetValue2(ulong v)
{
    if (this.value2 != v)
    {
        this.value2 = v;
        this.isModified = true;
    }
}
public void SetStartsAt(long v)
{
    if (this.starts_at != v)
    {
        this.starts_at = v;
        this.isModified = true;
    }
}
public void SetStartsAt(DateTime v)
{
	// A Local DateTime is converted to UTC first; an Unspecified one is subtracted by ticks alone
	// with no zone shift. Fractional milliseconds are truncated.
	TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	// TotalMilliseconds is a double, and the cast drops the fraction toward zero. So 2.7 ms after
	// the epoch stores 2, and 2.7 ms before stores -2.
	this.SetStartsAt((long)span.TotalMilliseconds);
}
public void SetEndsAt(long v)
{
    if (this.ends_at != v)
    {
        this.ends_at = v;
        this.isModified = true;
    }
}
public void SetEndsAt(DateTime v)
{
	TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	this.SetEndsAt((long)span.TotalMilliseconds);
}
public void SetCreatedAt(long v)
{
    if (this.created_at != v)
    {
        this.created_at = v;
        this.isModified = true;
    }
}
public void SetCreatedAt(DateTime v)
{
	TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	this.SetCreatedAt((long)span.TotalMilliseconds);
}
public void SetUpdatedAt(long v)
{
    if (this.updated_at != v)
    {
        this.updated_at = v;
        this.isModified = true;
    }
}
public void SetUpdatedAt(DateTime v)
{
	TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	this.SetUpdatedAt((long)span.TotalMilliseconds);
}


    public void Delete(SQLiteConnection con = null)
    {
        if (this.isDeleted)
        {
            throw new Exception("This object has already been deleted.");
        }

        // The connection is closed only when this method obtained it. The failure path uses
        // Close(true), while a caller's connection stays open.
        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        con.BeginTransaction();
        try
        {
            // Passing this connection keeps the peer's delete inside the BeginTransaction and
            // Commit opened just above.
            BaseEventGachasPeer.DoDelete(this, con);
            this.isDeleted = true;
            // Removing the cache entry keeps later cached lookups by this id from returning the
            // deleted entity.
            EntityCache.RemoveEntityForKey<EventGachas>(this.id);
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
          con.Close();
        }
    }

    public void Replace(SQLiteConnection con = null)
    {
        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        // If a write for this object is already under way, the upsert is skipped and only a
        // connection opened here is closed.
        if (!this.isAlreadyInSave)
        {
            this.isAlreadyInSave = true;

            con.BeginTransaction();
            try
            {
                // Replace does not consult isInDB or isModified. The whole row goes to DoUpsert
                // every time this branch runs.
                BaseEventGachasPeer.DoUpsert(this, con);
                con.Commit();
            }
            catch (Exception e)
            {
                con.RollBack();
                this.isAlreadyInSave = false;
                if (doClose)
                {
                 con.Close(true);
                }
                throw e;
            }

            // These flags are reset only on success. After an exception only isAlreadyInSave is
            // cleared, so later Replace or Save calls still write.
            this.isInDB = true;
            // isDeleted is not checked on entry, so a deleted object written back here becomes
            // saveable again.
            this.isDeleted = false;
            this.isModified = false;
            this.isAlreadyInSave = false;
        }
        if (doClose)
        {
          con.Close();
        }
    }
    public void Save(SQLiteConnection con = null)
    {
        if (this.isDeleted)
        {
            throw new Exception("You cannot save an object that has been deleted.");
        }

        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        // DoSave may mark the object stored and clear isModified before the commit fails. These
        // copies restore both, so a retry repeats the same insert or update.
        bool wasInDB = this.isInDB;
        bool wasModified = this.isModified;
        con.BeginTransaction();
        try
        {
            this.DoSave(con);
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            this.isAlreadyInSave = false;
            this.isInDB = wasInDB;
            this.isModified = wasModified;
            if (doClose)
            {
             con.Close(true);
            }
            throw e;
        }
        if (doClose)
        {
          con.Close();
        }
    }
    protected void DoSave(SQLiteConnection con)
    {
        if (!this.isAlreadyInSave)
        {
            this.isAlreadyInSave = true;
            // A stored object is written only when isModified is set. An unstored one is always
            // inserted and then marked as stored.
            if (this.isInDB)
            {
                if (this.isModified)
                {
                    BaseEventGachasPeer.DoUpdate(this, con);
                }
            }
            else
            {
                BaseEventGachasPeer.DoInsert(this, con);
                this.isInDB = true;
            }
            this.isModified = false;
            this.isAlreadyInSave = false;
        }
    }
    public void Hydrate(SQLiteQuery qr)
    {
        // Each column comes back as a signed 64-bit integer, so the cast to ulong turns a stored
        // -1 into 18446744073709551615.
        this.id = (ulong)qr.GetLongInteger("id");
        this.gacha_id = (ulong)qr.GetLongInteger("gacha_id");
        this.gacha_detail_id = (ulong)qr.GetLongInteger("gacha_detail_id");
        this.event_type = (ulong)qr.GetLongInteger("event_type");
        this.image_id = (ulong)qr.GetLongInteger("image_id");
        this.value1 = (ulong)qr.GetLongInteger("value1");
        this.value2 = (ulong)qr.GetLongInteger("value2");
        this.starts_at = qr.GetLongInteger("starts_at");
        this.ends_at = qr.GetLongInteger("ends_at");
        this.created_at = qr.GetLongInteger("created_at");
        this.updated_at = qr.GetLongInteger("updated_at");
        // Marks the object as a clean copy of a stored row. isDeleted and isAlreadyInSave keep
        // whatever values they had.
        this.isInDB = true;
        this.isModified = false;
    }
    public override string ToString()
    {
        string formattedString = "id: {0}, gacha_id: {1}, gacha_detail_id: {2}, event_type: {3}, image_id: {4}, value1: {5}, value2: {6}, starts_at: {7}, ends_at: {8}, created_at: {9}, updated_at: {10}";
        return string.Format(formattedString, this.id, this.gacha_id, this.gacha_detail_id, this.event_type, this.image_id, this.value1, this.value2, this.starts_at, this.ends_at, this.created_at, this.updated_at);
    }
}
