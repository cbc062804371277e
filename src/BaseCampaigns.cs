/*
 * Holds one campaigns row: a serial code type, a description, a start and end time, and creation
 * and update stamps, with all times kept as UTC milliseconds since the Unix epoch. Flags record
 * whether the object is stored, changed, deleted or mid-save. Setters raise isModified only on a
 * real change, and Hydrate clears it. Save inserts the first time and afterwards updates only
 * changed objects through BaseCampaignsPeer, Replace upserts regardless, and Delete removes the
 * row and evicts the Campaigns cache entry. Each write uses the given connection, or opens its own
 * and closes it when done.
 */
using System;

public class BaseCampaigns : IEntityBase
{
    protected bool isInDB;
    protected bool isModified;
    protected bool isDeleted;
    protected bool isAlreadyInSave;

    protected ulong id;
    protected ulong serial_code_type;
    protected string description;
    /// <summary>
    /// New objects start with both starts_at and ends_at set to this same value rather than zero,
    /// so StartsAt and EndsAt are equal until set; Hydrate overwrites both.
    /// </summary>
    protected long starts_at = 946684800000;
    protected long ends_at = 946684800000;
    protected long created_at;
    protected long updated_at;

    public BaseCampaigns()
    {
    }

    public ulong Id()
    {
        return this.id;
    }

    public ulong SerialCodeType()
    {
        return this.serial_code_type;
    }

    public string Description()
    {
        // A null description reads as an empty string here, while ToString prints the raw field.
        return (this.description == null ? string.Empty : this.description);
    }

    public long StartsAt()
    {
        return this.starts_at;
    }

    public DateTime StartsAtDateTime()
    {
        DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return ((System.DateTime)(dt.AddMilliseconds(this.starts_at)));
    }

    public long EndsAt()
    {
        return this.ends_at;
    }

    public DateTime EndsAtDateTime()
    {
        DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return ((System.DateTime)(dt.AddMilliseconds(this.ends_at)));
    }

    public long CreatedAt()
    {
        return this.created_at;
    }

    public DateTime CreatedAtDateTime()
    {
        DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return ((System.DateTime)(dt.AddMilliseconds(this.created_at)));
    }

    public long UpdatedAt()
    {
        return this.updated_at;
    }

    public DateTime UpdatedAtDateTime()
    {
        DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return ((System.DateTime)(dt.AddMilliseconds(this.updated_at)));
    }

    public void SetId(ulong v)
    {
        if (this.id != v)
        {
            this.isModified = true;
        }

        this.id = v;
    }

    public void SetSerialCodeType(ulong v)
    {
        if (this.serial_code_type != v)
        {
            this.isModified = true;
        }

        this.serial_code_type = v;
    }

    public void SetDescription(string v)
    {
        // Strings compare by value, so assigning equal text leaves isModified alone, but changing
        // null to an empty string counts as a change.
        if (this.description != v)
        {
            this.isModified = true;
        }

        this.description = v;
    }

    public void SetStartsAt(long v)
    {
        if (this.starts_at != v)
        {
            this.isModified = true;
        }

        this.starts_at = v;
    }

    /// <summary>
    /// A Local value is converted to UTC first, any other is treated as UTC, and it is truncated to
    /// whole milliseconds, the same as the other DateTime setters.
    /// </summary>
    public void SetStartsAt(DateTime v)
    {
        TimeSpan time = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		SetStartsAt((long)time.TotalMilliseconds);
    }

    public void SetEndsAt(long v)
    {
        if (this.ends_at != v)
        {
            this.isModified = true;
        }

        this.ends_at = v;
    }

    public void SetEndsAt(DateTime v)
    {
        // Same conversion as SetStartsAt(DateTime): a Utc value 2.5 seconds past the epoch stores
        // 2500.
        TimeSpan time = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		SetEndsAt((long)time.TotalMilliseconds);
    }

    public void SetCreatedAt(long v)
    {
        if (this.created_at != v)
        {
            this.isModified = true;
        }

        this.created_at = v;
    }

    public void SetCreatedAt(DateTime v)
    {
        TimeSpan time = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		SetCreatedAt((long)time.TotalMilliseconds);
    }

    public void SetUpdatedAt(long v)
    {
        if (this.updated_at != v)
        {
            this.isModified = true;
        }

        this.updated_at = v;
    }

    public void SetUpdatedAt(DateTime v)
    {
        TimeSpan time = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		SetUpdatedAt((long)time.TotalMilliseconds);
    }

    public void Delete(SQLiteConnection con = null)
    {
        // A second Delete on the same object throws. Replace is the only method here that clears
        // isDeleted.
        if (this.isDeleted)
        {
            throw new Exception("This object has already been deleted.");
        }

        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        con.BeginTransaction();
        try
        {
            BaseCampaignsPeer.DoDelete(this, con);
            this.isDeleted = true;
            // Only the per-id entry is removed from EntityCache.
            EntityCache.RemoveEntityForKey<Campaigns>(this.id);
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

        // While isAlreadyInSave is set, the upsert is skipped without an error.
        if (!this.isAlreadyInSave)
        {
            this.isAlreadyInSave = true;

            con.BeginTransaction();
            try
            {
                BaseCampaignsPeer.DoUpsert(this, con);
                con.Commit();
            }
            catch (Exception e)
            {
                this.isAlreadyInSave = false;
                con.RollBack();
                if (doClose)
                {
                    con.Close(true);
                }

                throw e;
            }

            // The flags change only after the commit succeeds; on failure, only isAlreadyInSave is
            // reset.
            this.isInDB = true;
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

        // Both flags are restored if the write or the commit fails, because DoSave changes them
        // before the commit.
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
            this.isAlreadyInSave = false;
            this.isInDB = wasInDB;
            this.isModified = wasModified;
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

    /// <summary>
    /// Inserts on the first save. After that, it updates only when something has changed. If the
    /// write throws, Save clears isAlreadyInSave.
    /// </summary>
    protected void DoSave(SQLiteConnection con)
    {
        if (!this.isAlreadyInSave)
        {
            this.isAlreadyInSave = true;

            if (this.isInDB)
            {
                if (this.isModified)
                {
                    BaseCampaignsPeer.DoUpdate(this, con);
                }
            }
            else
            {
                BaseCampaignsPeer.DoInsert(this, con);
                this.isInDB = true;
            }

            this.isModified = false;
            this.isAlreadyInSave = false;
        }
    }

    public void Hydrate(SQLiteQuery qr)
    {
        this.id = (ulong)qr.GetLongInteger("id");
        this.serial_code_type = (ulong)qr.GetLongInteger("serial_code_type");
        // Every column is read by name, so the query must return all seven columns under these
        // names.
        this.description = qr.GetString("description");
        this.starts_at = qr.GetLongInteger("starts_at");
        this.ends_at = qr.GetLongInteger("ends_at");
        this.created_at = qr.GetLongInteger("created_at");
        this.updated_at = qr.GetLongInteger("updated_at");

        // Marks the object stored and unchanged, so a Save right after loading issues no update.
        this.isInDB = true;
        this.isModified = false;
    }

    public override string ToString()
    {
        // Times print as raw millisecond counts, and description prints as its field value.
        return String.Format("id: {0}, serial_code_type: {1}, description: {2}, starts_at: {3}, ends_at: {4}, created_at: {5}, updated_at: {6}", this.id, this.serial_code_type, this.description, this.starts_at, this.ends_at, this.created_at, this.updated_at);
    }
}
