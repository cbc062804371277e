/*
 * Holds one gacha_features row as an entity with its ids, start and end times and created and
 * updated stamps, all times kept as milliseconds since the Unix epoch in UTC. Setters raise
 * isModified only when a value really changes, Hydrate loads a queried row and marks it stored and
 * clean, and Save, Replace and Delete wrap the matching BaseGachaFeaturesPeer writes in a
 * transaction. Save uses isInDB and isModified to choose insert, update or nothing, while
 * isAlreadyInSave stops a write from re-entering itself. A passed connection stays open; one
 * fetched here is closed.
 */
using System;

/// <summary>
/// Base gacha feature.
/// WARNING: THIS IS AN AUTO-GENERATED FILE.
/// If change is needed, please modify the entity file instead.
/// Never ever modify this file directly becase you will lose all your changes
/// in the next build/deployment.
/// </summary>
public class BaseGachaFeatures : IEntityBase
{
    /// <summary>
    /// isInDB picks insert versus update in DoSave, isModified lets DoSave skip unchanged rows, and
    /// isDeleted blocks Save and a second Delete.
    /// </summary>
    protected bool isInDB;
    protected bool isModified;
    protected bool isDeleted;
    /// <summary>
    /// True only while DoSave or Replace is writing, so a nested call on the same object returns
    /// without writing.
    /// </summary>
    protected bool isAlreadyInSave;
    
    protected ulong id;
    protected ulong gacha_id;
    protected ulong feature_id;
    protected long starts_at;
    protected long ends_at;
    protected long created_at;
    protected long updated_at;

    public BaseGachaFeatures()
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
    
    public ulong FeatureId()
    {
        return feature_id;
    }
    
    public long StartsAt()
    {
        return starts_at;
    }

    /// <summary>
    /// Converts the stored milliseconds to a UTC DateTime; e.g. 90000 yields the epoch plus one
    /// minute thirty seconds.
    /// </summary>
    public DateTime StartsAtDateTime()
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(starts_at);
    }
    
    public long EndsAt()
    {
        return ends_at;
    }

    public DateTime EndsAtDateTime()
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(ends_at);
    }
    
    public long CreatedAt()
    {
        return created_at;
    }

    public DateTime CreatedAtDateTime()
    {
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

    /// <summary>
    /// Assigning the same value leaves isModified as it was, so it stays true if another field
    /// changed earlier. Changing the id makes a later update target the new id, not the row first
    /// loaded.
    /// </summary>
    public void SetId(ulong v)
    {
        if (this.id != v)
        {
            this.isModified = true;
        }

        this.id = v;
    }
    
    public void SetGachaId(ulong v)
    {
        if (this.gacha_id != v)
        {
            this.isModified = true;
        }

        this.gacha_id = v;
    }
    
    public void SetFeatureId(ulong v)
    {
        if (this.feature_id != v)
        {
            this.isModified = true;
        }

        this.feature_id = v;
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
    /// A Local DateTime is converted to UTC first; an Unspecified one is taken as UTC.
    /// Sub-millisecond parts are dropped by the cast to long.
    /// </summary>
    public void SetStartsAt(DateTime v)
    {
        TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        SetStartsAt((long)ts.TotalMilliseconds);
    }
    public void SetEndsAt(long v)
    {
        if (this.ends_at != v)
        {
            this.isModified = true;
        }

        this.ends_at = v;
    }
    
    /// <summary>
    /// Same conversion as SetStartsAt(DateTime): an instant 2.5 seconds after the epoch in UTC
    /// stores 2500.
    /// </summary>
    public void SetEndsAt(DateTime v)
    {
        TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        SetEndsAt((long)ts.TotalMilliseconds);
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
        TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        SetCreatedAt((long)ts.TotalMilliseconds);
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
        TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        SetUpdatedAt((long)ts.TotalMilliseconds);
    }

    /// <summary>
    /// Throws on a second call. The peer delete runs on this same connection and transaction, then
    /// the entity is flagged deleted and evicted from EntityCache under its id before the commit.
    /// </summary>
    public void Delete(SQLiteConnection con = null)
    {
        if (isDeleted)
        {
            throw new System.Exception("This object has already been deleted.");
        }
        
        bool wasNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasNull = true;
        }
        
        con.BeginTransaction();
        try
        {
            BaseGachaFeaturesPeer.DoDelete(this, con);
            this.isDeleted = true;
            EntityCache.RemoveEntityForKey<GachaFeatures>(this.id);
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (wasNull)
            {
                con.Close(true);
            }
            throw e;
        }
        
        if (wasNull)
        {
            con.Close();
        }
    }

    /// <summary>
    /// Writes with INSERT OR REPLACE whatever isInDB says. isAlreadyInSave blocks re-entry while a
    /// write is in progress; a nested call then does nothing. After a failure the flag is cleared
    /// again, so later Replace and Save calls still write.
    /// </summary>
    public void Replace(SQLiteConnection con = null)
    {
        bool wasNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasNull = true;
        }

        if (!isAlreadyInSave)
        {
            isAlreadyInSave = true;
            con.BeginTransaction();
            try
            {
                BaseGachaFeaturesPeer.DoUpsert(this, con);
                con.Commit();
            }
            catch (System.Exception e)
            {
                isAlreadyInSave = false;
                con.RollBack();
                if (wasNull)
                {
                    con.Close(true);
                }
                throw e;
            }
            
            // Flags change only after a successful commit, leaving the object counted as stored
            // and clean and clearing any earlier deleted state, so Save works on it again.
            this.isInDB = true;
            this.isDeleted = false;
            this.isModified = false;
            isAlreadyInSave = false;
        }

        if (wasNull)
        {
            con.Close();
        }
    }
    
    public void Save(SQLiteConnection con = null)
    {
        if (isDeleted)
        {
            throw new System.Exception("You cannot save an object that has been deleted.");
        }
        
        bool wasNull = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasNull = true;
        }
        
        // Snapshots the flags because DoSave sets isInDB and clears isModified before the commit;
        // restoring them on rollback keeps the object matching the table, so the next Save retries
        // the insert or update.
        bool wasInDB = this.isInDB;
        bool wasModified = this.isModified;
        con.BeginTransaction();
        try
        {
            DoSave(con);
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            this.isInDB = wasInDB;
            this.isModified = wasModified;
            if (wasNull)
            {
                con.Close(true);
            }
            throw e;
        }
        
        if (wasNull)
        {
            con.Close();
        }
    }
    
    /// <summary>
    /// Not in the table: inserts whatever isModified says and marks it stored. In the table:
    /// updates only when modified, so an unchanged loaded row costs no query. isModified is cleared
    /// in both cases; Save supplies the surrounding transaction.
    /// </summary>
    protected void DoSave(SQLiteConnection con)
    {
        if (!isAlreadyInSave)
        {
            isAlreadyInSave = true;
            try
            {
                if (this.isInDB)
                {
                    if (this.isModified)
                    {
                        BaseGachaFeaturesPeer.DoUpdate(this, con);
                    }
                }
                else
                {
                    BaseGachaFeaturesPeer.DoInsert(this, con);
                    this.isInDB = true;
                }

                this.isModified = false;
            }
            finally
            {
                // Runs even when the peer call throws, so one failed write does not block later
                // saves of this object.
                isAlreadyInSave = false;
            }
        }
    }

    /// <summary>
    /// Reads columns by name from the current row of qr, so the caller must have stepped it onto a
    /// row. isDeleted and isAlreadyInSave are left as they are.
    /// </summary>
    public void Hydrate(SQLiteQuery qr)
    {
        id = (ulong)qr.GetLongInteger("id");
        gacha_id = (ulong)qr.GetLongInteger("gacha_id");
        feature_id = (ulong)qr.GetLongInteger("feature_id");
        starts_at = qr.GetLongInteger("starts_at");
        ends_at = qr.GetLongInteger("ends_at");
        created_at = qr.GetLongInteger("created_at");
        updated_at = qr.GetLongInteger("updated_at");
        isInDB = true;
        isModified = false;
    }
    /// <summary>
    /// Prints the raw millisecond values, not DateTime forms.
    /// </summary>
    public override string ToString()
    {
        return string.Format("id: {0}, gacha_id: {1}, feature_id: {2}, starts_at: {3}, ends_at: {4}, created_at: {5}, updated_at: {6}", id, gacha_id, feature_id, starts_at, ends_at, created_at, updated_at);
    }
}
