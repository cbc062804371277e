/*
 * Holds one event_chapters row in memory and tracks whether it is stored, changed, deleted or
 * being written, using four flags. Getters return the raw fields, and the DateTime variants read
 * the long timestamps as milliseconds since the Unix epoch in UTC. Setters assign a field and
 * raise isModified only when the value really changes. Save, Replace and Delete each wrap a
 * BaseEventChaptersPeer call in a transaction on a given or newly obtained connection. Hydrate
 * fills every field from a query row and marks the object as stored and unchanged.
 */
using System;
public class BaseEventChapters : IEntityBase
{
    protected bool isInDB = false;
    protected bool isModified = false;
    protected bool isDeleted = false;
    /// <summary>
    /// Set while DoSave or Replace is writing. A call that finds it already set skips its write.
    /// Both clear it on success, and the public methods clear it on failure.
    /// </summary>
    protected bool isAlreadyInSave = false;
    protected ulong id;
    protected ulong chapter_id;
    protected long starts_at;
    protected long ends_at;
    /// <summary>
    /// publish_ends_at is the only nullable field here. Null means the column holds no value, and
    /// PublishEndsAtDateTime then returns null.
    /// </summary>
    protected Nullable<long> publish_ends_at;
    protected ulong event_type;
    protected ulong priority;
    protected long created_at;
    protected long updated_at;

public BaseEventChapters(){}

public ulong Id()
{
 return id;
}
public ulong ChapterId()
{
 return chapter_id;
}
public long StartsAt()
{
 return starts_at;
}
public DateTime StartsAtDateTime()
{
 // Timestamps are milliseconds since the Unix epoch in UTC. For example, 86400000 gives exactly
 // one day after the epoch, and a negative value gives a time before it.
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

public Nullable<long> PublishEndsAt()
{
 return publish_ends_at;
}
public Nullable<DateTime> PublishEndsAtDateTime()
{
 if(publish_ends_at == null)
 {
  return null;
 }
 else
 {
   return new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc).AddMilliseconds((long)publish_ends_at);
  }
}

public ulong EventType()
{
 return event_type;
}
public ulong Priority()
{
 return priority;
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
    // Assigning the current value leaves isModified as it was, so a later Save with no real change
    // issues no UPDATE.
    if (this.id != v)
    {
        this.id = v;
        this.isModified = true;
    }
}
public void SetChapterId(ulong v)
{
    if (this.chapter_id != v)
    {
        this.chapter_id = v;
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
	// The cast truncates toward zero. A time 1.9 ms after the epoch stores 1, and one 1.9 ms
	// before it stores -1.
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
public void SetPublishEndsAt(Nullable<long> v)
{
    if (this.publish_ends_at != v)
    {
        this.publish_ends_at = v;
        this.isModified = true;
    }
}
public void SetPublishEndsAt(DateTime v)
{
	TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	// This overload always stores a value. Passing null to the Nullable<long> overload is the way
	// to clear the column.
	this.SetPublishEndsAt((Nullable<long>)(long)span.TotalMilliseconds);
}
public void SetEventType(ulong v)
{
    if (this.event_type != v)
    {
        this.event_type = v;
        this.isModified = true;
    }
}
public void SetPriority(ulong v)
{
    if (this.priority != v)
    {
        this.priority = v;
        this.isModified = true;
    }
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

        // doClose records that this method obtained the connection itself, so only then is it
        // closed, with Close(true) on the failure path. A connection passed in by the caller is
        // left open.
        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        con.BeginTransaction();
        try
        {
            // The peer receives the same connection, so its DELETE runs between this method's
            // BeginTransaction and Commit.
            BaseEventChaptersPeer.DoDelete(this, con);
            this.isDeleted = true;
            // Evicts the cached entity with this id, so RetrieveByPK no longer returns it from the
            // cache.
            EntityCache.RemoveEntityForKey<EventChapters>(this.id);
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

        // A Replace reached while this object is already mid-write skips the upsert and only
        // closes a connection it opened.
        if (!this.isAlreadyInSave)
        {
            this.isAlreadyInSave = true;

            con.BeginTransaction();
            try
            {
                // The upsert writes the full row whatever isInDB and isModified say. Save, by
                // contrast, chooses between insert and update.
                BaseEventChaptersPeer.DoUpsert(this, con);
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
            // Replace does not check isDeleted on entry, so clearing it here lets a deleted object
            // be written back and saved again.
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

        // DoSave may set isInDB after its insert and clears isModified. Capturing both first lets
        // the catch restore them, so a retry repeats the same insert or update.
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
        // DoSave opens no connection or transaction of its own. Save supplies both.
        if (!this.isAlreadyInSave)
        {
            this.isAlreadyInSave = true;
            // A stored object with isModified false is not written at all. One not yet stored is
            // always inserted, whatever isModified says.
            if (this.isInDB)
            {
                if (this.isModified)
                {
                    BaseEventChaptersPeer.DoUpdate(this, con);
                }
            }
            else
            {
                BaseEventChaptersPeer.DoInsert(this, con);
                this.isInDB = true;
            }
            this.isModified = false;
            this.isAlreadyInSave = false;
        }
    }
    public void Hydrate(SQLiteQuery qr)
    {
        // Columns are read as signed 64-bit integers and cast to ulong, so a stored -1 would
        // become 18446744073709551615.
        this.id = (ulong)qr.GetLongInteger("id");
        this.chapter_id = (ulong)qr.GetLongInteger("chapter_id");
        this.starts_at = qr.GetLongInteger("starts_at");
        this.ends_at = qr.GetLongInteger("ends_at");
        this.publish_ends_at = qr.GetNullableLongInteger("publish_ends_at");
        this.event_type = (ulong)qr.GetLongInteger("event_type");
        this.priority = (ulong)qr.GetLongInteger("priority");
        this.created_at = qr.GetLongInteger("created_at");
        this.updated_at = qr.GetLongInteger("updated_at");
        // isDeleted and isAlreadyInSave are left untouched. Only the stored and unchanged state is
        // set.
        this.isInDB = true;
        this.isModified = false;
    }
    public override string ToString()
    {
        string formattedString = "id: {0}, chapter_id: {1}, starts_at: {2}, ends_at: {3}, publish_ends_at: {4}, event_type: {5}, priority: {6}, created_at: {7}, updated_at: {8}";
        // A null publish_ends_at is formatted as an empty string.
        return string.Format(formattedString, this.id, this.chapter_id, this.starts_at, this.ends_at, this.publish_ends_at, this.event_type, this.priority, this.created_at, this.updated_at);
    }
}
