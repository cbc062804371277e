/*
 * Holds one campaign_presents row in memory, linking a campaign id to a present id with
 * millisecond creation and update stamps, and tracks whether the row is stored, changed or
 * deleted. Setters raise isModified only when the value differs, and Hydrate loads a row and marks
 * it stored and unchanged. Save goes through DoSave to insert or update via
 * BaseCampaignPresentsPeer, Replace upserts, and Delete removes the row and evicts the
 * CampaignPresents cache entry. Each of these uses the given connection, or opens one and closes
 * it afterwards.
 */
using System;

public class BaseCampaignPresents : IEntityBase
{
    /// <summary>
    /// Set by Hydrate and by a successful insert or Replace; DoSave uses it to choose between
    /// insert and update.
    /// </summary>
    protected bool isInDB;
    /// <summary>
    /// Raised by setters only on a real change and cleared after each successful write or Hydrate,
    /// so saving an unchanged stored object issues no update.
    /// </summary>
    protected bool isModified;
    protected bool isDeleted;
    /// <summary>
    /// Re-entry guard: while it is true, DoSave and Replace skip their write.
    /// </summary>
    protected bool isAlreadyInSave;

    protected ulong id;
    protected ulong campaign_id;
    protected ulong present_id;
    /// <summary>
    /// Milliseconds since the Unix epoch in UTC, the unit the DateTime accessors and setters
    /// convert to and from.
    /// </summary>
    protected long created_at;
    protected long updated_at;

    public BaseCampaignPresents()
    {
    }

    public ulong Id()
    {
        return this.id;
    }

    public ulong CampaignId()
    {
        return this.campaign_id;
    }

    public ulong PresentId()
    {
        return this.present_id;
    }

    public long CreatedAt()
    {
        return this.created_at;
    }

    public DateTime CreatedAtDateTime()
    {
        // Adds the stored milliseconds to the Unix epoch, so a value of 1000 gives one second past
        // the epoch; the result always has Utc kind.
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
        // Comparing first means that assigning the same value leaves isModified as it was, so
        // reassigning a loaded value does not force an update.
        if (this.id != v)
        {
            this.isModified = true;
        }

        this.id = v;
    }

    public void SetCampaignId(ulong v)
    {
        if (this.campaign_id != v)
        {
            this.isModified = true;
        }

        this.campaign_id = v;
    }

    public void SetPresentId(ulong v)
    {
        if (this.present_id != v)
        {
            this.isModified = true;
        }

        this.present_id = v;
    }

    public void SetCreatedAt(long v)
    {
        if (this.created_at != v)
        {
            this.isModified = true;
        }

        this.created_at = v;
    }

    /// <summary>
    /// A DateTime of Local kind is converted to UTC first; one of Unspecified kind is taken as UTC.
    /// Sub-millisecond ticks are truncated by the cast, so 1.9 ms is stored as 1.
    /// </summary>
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
        if (this.isDeleted)
        {
            throw new Exception("This object has already been deleted.");
        }

        // doClose records that this method opened the connection, so the method closes it only in
        // that case, on both the success and the failure path.
        bool doClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            doClose = true;
        }

        con.BeginTransaction();
        try
        {
            // The peer delete runs inside this method's transaction, and the object is marked
            // deleted and evicted from the cache before the commit.
            BaseCampaignPresentsPeer.DoDelete(this, con);
            this.isDeleted = true;
            EntityCache.RemoveEntityForKey<CampaignPresents>(this.id);
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (doClose)
            {
                con.Close(true);
            }

            // If the peer delete throws, isDeleted is still false here, so Delete can be called
            // again.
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

        // When a save is already in progress on this object, nothing is written, but a connection
        // opened here is still closed below.
        if (!this.isAlreadyInSave)
        {
            this.isAlreadyInSave = true;

            con.BeginTransaction();
            try
            {
                BaseCampaignPresentsPeer.DoUpsert(this, con);
                con.Commit();
            }
            catch (Exception e)
            {
                // Cleared on failure so that a later Replace or Save is not skipped.
                this.isAlreadyInSave = false;
                con.RollBack();
                if (doClose)
                {
                    con.Close(true);
                }

                throw e;
            }

            // After the upsert the row exists, so the object counts as stored and unmodified, and
            // an object that was deleted earlier becomes saveable again.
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

        // DoSave changes isInDB and isModified before the commit, so these snapshots are restored
        // if the write or the commit fails, and the next Save repeats the same insert or update.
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
    /// Inserts when the object has not been stored yet, and updates only when it is both stored and
    /// modified. If the peer call throws, Save clears isAlreadyInSave so later saves still write.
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
                    BaseCampaignPresentsPeer.DoUpdate(this, con);
                }
            }
            else
            {
                BaseCampaignPresentsPeer.DoInsert(this, con);
                this.isInDB = true;
            }

            this.isModified = false;
            this.isAlreadyInSave = false;
        }
    }

    public void Hydrate(SQLiteQuery qr)
    {
        // Ids are read as signed 64-bit values and cast to ulong, so under the default unchecked
        // conversion a stored -1 becomes 18446744073709551615.
        this.id = (ulong)qr.GetLongInteger("id");
        this.campaign_id = (ulong)qr.GetLongInteger("campaign_id");
        this.present_id = (ulong)qr.GetLongInteger("present_id");
        this.created_at = qr.GetLongInteger("created_at");
        this.updated_at = qr.GetLongInteger("updated_at");

        // A hydrated object is treated as stored and unchanged, so its first Save writes only if a
        // setter has changed something.
        this.isInDB = true;
        this.isModified = false;
    }

    public override string ToString()
    {
        return String.Format("id: {0}, campaign_id: {1}, present_id: {2}, created_at: {3}, updated_at: {4}", this.id, this.campaign_id, this.present_id, this.created_at, this.updated_at);
    }
}
