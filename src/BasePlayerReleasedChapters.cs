/*
 * Holds one player_released_chapters row and tracks whether it is stored, changed or deleted.
 * Setters raise isModified on a real change, and Hydrate fills the fields from a query row. Save
 * inserts or updates depending on those flags, Replace upserts regardless of them, and Delete
 * removes the row and its cache entry, all through BasePlayerReleasedChaptersPeer inside a
 * transaction. Timestamps are stored as milliseconds since the Unix epoch.
 */
using System;

// Object model representation of player_released_chapters table
public class BasePlayerReleasedChapters : IEntityBase
{
    //protected fields
    protected bool isInDB;
    /// <summary>
    /// isModified is raised by setters; along with isInDB it decides whether DoSave inserts,
    /// updates or writes nothing.
    /// </summary>
    protected bool isModified;
    /// <summary>
    /// Once Delete sets this, later Delete and Save calls throw; Replace clears it again.
    /// </summary>
    protected bool isDeleted;
    /// <summary>
    /// Re-entry guard: while DoSave or Replace runs on this object, nested DoSave or Replace calls
    /// on it write nothing.
    /// </summary>
    protected bool isAlreadyInSave;

    // Fields
    protected ulong id ;
    protected ulong player_id ;
    protected ulong chapter_id ;
    /// <summary>
    /// The four long timestamp fields count milliseconds from the Unix epoch.
    /// </summary>
    protected long starts_at ;
    protected long ends_at ;
    protected long created_at ;
    protected long updated_at ;


    // Properties (get-only)
    public ulong Id() {
        return id ;
    }

    public ulong PlayerId() {
        return player_id ;
    }

    public ulong ChapterId() {
        return chapter_id ;
    }

    public long StartsAt() {
        return starts_at ;
    }

    public DateTime StartsAtDateTime() {
        // A value of 86400000 gives exactly one day after the epoch; the result has Utc kind, and
        // negative values give times before the epoch.
        return new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds((double)starts_at);
    }

    public long EndsAt() {
        return ends_at ;
    }

    public DateTime EndsAtDateTime() {
        return new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds((double)ends_at);
    }

    public long CreatedAt() {
        return created_at ;
    }

    public DateTime CreatedAtDateTime() {
        return new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds((double)created_at);
    }

    public long UpdatedAt() {
        return updated_at ;
    }

    public DateTime UpdatedAtDateTime() {
        return new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds((double)updated_at);
    }



    // Setters
    public void SetId( ulong v ) {
        // Setters only raise isModified, so restoring an earlier value still leaves the object
        // modified. Changing id changes which row DoUpdate and DoDelete address.
        if( id != v ) {
            isModified |= true ;
        }
        id = v ;
    }

    public void SetPlayerId( ulong v ) {
        if( player_id != v ) {
            isModified |= true ;
        }
        player_id = v ;
    }

    public void SetChapterId( ulong v ) {
        if( chapter_id != v ) {
            isModified |= true ;
        }
        chapter_id = v ;
    }

    public void SetStartsAt( long v ) {
        if( starts_at != v ) {
            isModified |= true ;
        }
        starts_at = v ;
    }
    public void SetStartsAt( DateTime v ) {
        // A DateTime with Local kind is converted to UTC first; one with Unspecified kind is
        // subtracted as if it were UTC. Casting to long drops any fractional milliseconds.
        TimeSpan t = (v.Kind == System.DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        SetStartsAt((long)(t.TotalMilliseconds));
    }

    public void SetEndsAt( long v ) {
        if( ends_at != v ) {
            isModified |= true ;
        }
        ends_at = v ;
    }

    public void SetEndsAt( DateTime v ) {
        // A UTC value 1.5 seconds after the epoch stores 1500, and the long overload then decides
        // whether isModified is raised.
        TimeSpan t = (v.Kind == System.DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        SetEndsAt((long)(t.TotalMilliseconds));
    }

    public void SetCreatedAt( long v ) {
        if( created_at != v ) {
            isModified |= true ;
        }
        created_at = v ;
    }

    public void SetCreatedAt( DateTime v ) {
        TimeSpan t = (v.Kind == System.DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        SetCreatedAt((long)(t.TotalMilliseconds));
    }

    public void SetUpdatedAt( long v ) {
        if( updated_at != v ) {
            isModified |= true ;
        }
        updated_at = v ;
    }

    public void SetUpdatedAt( DateTime v ) {
        TimeSpan t = (v.Kind == System.DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        SetUpdatedAt((long)(t.TotalMilliseconds));
    }



    // Deletes the object from database, use with care
    public void Delete(SQLiteConnection con = null) {
        // A repeated Delete throws before any connection is opened.
        if (isDeleted) {
            throw new Exception("This object has already been deleted.");
        }
        bool writeClose = false;
        if (con == null) {
            con =  DataBaseManager.Instance.GetConnection();
            writeClose = true;
        }

        con.BeginTransaction();
        try 
        {
            // isDeleted and the cache entry keyed by id change before Commit is reached.
            BasePlayerReleasedChaptersPeer.DoDelete(this, con);
            isDeleted = true;
            EntityCache.RemoveEntityForKey<PlayerReleasedChapters>(id);
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (writeClose) 
            {
                con.Close(true);
            }
            throw e;
        }
        if (writeClose) 
        {
            con.Close();
        }
    }

    // Inserts the object, or replaces the row with the same id
    public void Replace(SQLiteConnection con = null)
    {
        bool writeClose = false;
        if (con == null) {
            con =  DataBaseManager.Instance.GetConnection();
            writeClose = true;
        }
        // When a write on this object is already running, the upsert is skipped. isDeleted is not
        // checked here, so a deleted object can be written back.
        if (!isAlreadyInSave) {
            isAlreadyInSave = true;

            con.BeginTransaction();
            try 
            {
                BasePlayerReleasedChaptersPeer.DoUpsert(this, con);
                con.Commit();
            }
            catch (Exception e)
            {
                con.RollBack();
                if (writeClose)
                {
                    con.Close(true);
                }
                // If the upsert or commit fails, isAlreadyInSave is cleared so later Replace and
                // Save calls on this object still write.
                isAlreadyInSave = false;
                throw e;
            }
            isInDB = true;
            isDeleted = false;
            isModified = false;
            isAlreadyInSave = false;
        }
        if (writeClose)
        {
            con.Close();
        }
    }

    // Saves the object to database
    public void Save(SQLiteConnection con = null)
    {
        if (isDeleted) {
            throw new Exception("You cannot save an object that has been deleted.");
        }
        bool writeClose = false;
        if (con == null) {
            con =  DataBaseManager.Instance.GetConnection();
            writeClose = true;
        }
        // The flags are captured so a failed DoSave or Commit restores them. Otherwise an insert
        // that set isInDB and was rolled back would make the next Save try an UPDATE.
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
            if (writeClose) 
            {
                con.Close(true);
            }
            throw e;
        }
        if (writeClose) 
        {
            con.Close();
        }
    }

    // Real save, occurs within a transaction
    protected void DoSave(SQLiteConnection con) {
        if (!isAlreadyInSave) {
            isAlreadyInSave = true;
            
            try {
            // In DB and modified: update. In DB and unmodified: no statement. Not in DB: insert
            // and mark stored. isModified is cleared whenever no exception occurs.
            if (isInDB) 
            {
                if (isModified) 
                {
                    BasePlayerReleasedChaptersPeer.DoUpdate(this, con);
                }
            } 
            else
            {
                BasePlayerReleasedChaptersPeer.DoInsert(this, con);
                isInDB = true;
            }
            isModified = false;
            } finally {
                // The guard is lowered even when the peer throws, so one failed save does not
                // block later ones.
                isAlreadyInSave = false;
            }
        }
    }

    // Hydrates the object from a SQLiteQuery object (direct from row)
    public void Hydrate(SQLiteQuery qr) 
    {
        id = (ulong)qr.GetLongInteger("id");
        player_id = (ulong)qr.GetLongInteger("player_id");
        chapter_id = (ulong)qr.GetLongInteger("chapter_id");
        starts_at = (long)qr.GetLongInteger("starts_at");
        ends_at = (long)qr.GetLongInteger("ends_at");
        created_at = (long)qr.GetLongInteger("created_at");
        updated_at = (long)qr.GetLongInteger("updated_at");

        // A Save that follows issues no statement until a setter changes a value; isDeleted is
        // left unchanged.
        isInDB = true;
        isModified = false;
    }


    public override string ToString()
    {
        // Timestamps print as raw millisecond counts.
        return String.Format("id: {0}, player_id: {1}, chapter_id: {2}, starts_at: {3}, ends_at: {4}, created_at: {5}, updated_at: {6}", id, player_id, chapter_id, starts_at, ends_at, created_at, updated_at);
    }
}
