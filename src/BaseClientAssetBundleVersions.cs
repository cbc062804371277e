/*
 * Holds one client_asset_bundle_versions row in memory and tracks whether it is stored, changed or
 * deleted, leaving the SQL to BaseClientAssetBundleVersionsPeer. Hydrate fills it from a query
 * row, setters flag real changes, Save inserts or updates as the flags require, Replace upserts,
 * and Delete removes the row and its EntityCache entry. Each of these three opens its own
 * connection when none is passed and wraps the peer call in a transaction.
 */
using UnityEngine;
using System;

public class BaseClientAssetBundleVersions : IEntityBase
{
	/// <summary>
	/// isInDB: a row is taken to exist; isModified: fields changed since the last load or write;
	/// isDeleted: blocks Save and a second Delete; isAlreadyInSave: stops a write starting again on
	/// this instance while one is running.
	/// </summary>
	protected bool isInDB;
	protected bool isModified;
	protected bool isDeleted;
	protected bool isAlreadyInSave;

    protected ulong id;
    protected ulong platform;
    protected string sub_dir;
    protected string file_name;
    protected ulong version;
    protected ulong crc;
    protected string tag;
    protected string situation;
    /// <summary>
    /// Both timestamps are milliseconds since the Unix epoch, UTC.
    /// </summary>
    protected long created_at;
    protected long updated_at;

    public BaseClientAssetBundleVersions()
    {
    }

    public ulong Id()
    {
        return id;
    }

    public ulong Platform()
    {
        return platform;
    }

    /// <summary>
    /// The string getters return string.Empty for a null field, so the peer never binds null from
    /// them.
    /// </summary>
    public string SubDir()
    {
        if (sub_dir != null) {
            return sub_dir;
        }
        return string.Empty;
    }

    public string FileName()
    {
        if (file_name != null) {
            return file_name;
        }
        return string.Empty;
    }

    public ulong Version()
    {
        return version;
    }

    public ulong Crc()
    {
        return crc;
    }

    public string Tag()
    {
        if (tag != null) {
            return tag;
        }
        return string.Empty;
    }

    public string Situation()
    {
        if (situation != null) {
            return situation;
        }
        return string.Empty;
    }

    public long CreatedAt()
    {
        return created_at;
    }

    public DateTime CreatedAtDateTime()
    {
        // Adds the stored count to the Unix epoch: 1500 gives a UTC time 1.5 seconds after it, and
        // a negative value gives a time before it.
        DateTime res = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        res = res.AddMilliseconds(created_at);
        return res;
    }

    public long UpdatedAt()
    {
        return updated_at;
    }

    public DateTime UpdatedAtDateTime()
    {
        DateTime res = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        res = res.AddMilliseconds(updated_at);
        return res;
    }

    public void SetId(ulong v) 
    {
        // Setters only ever set isModified, so changing a value and then changing it back still
        // leaves the object modified; Hydrate, DoSave and Replace clear it.
        if (this.id != v) 
        {
            this.isModified = true;
        }
        this.id = v;
    }

    public void SetPlatform(ulong v) 
    {
        if (this.platform != v) 
        {
            this.isModified = true;
        }
        this.platform = v;
    }

    public void SetSubDir(string v) 
    {
        // String equality is by value: an equal string leaves isModified alone, while null and
        // empty count as different.
        if (this.sub_dir != v) 
        {
            this.isModified = true;
        }
        this.sub_dir = v;
    }

    public void SetFileName(string v) 
    {
        if (this.file_name != v) 
        {
            this.isModified = true;
        }
        this.file_name = v;
    }

    public void SetVersion(ulong v) 
    {
        if (this.version != v) 
        {
            this.isModified = true;
        }
        this.version = v;
    }

    public void SetCrc(ulong v) 
    {
        if (this.crc != v) 
        {
            this.isModified = true;
        }
        this.crc = v;
    }

    public void SetTag(string v) 
    {
        if (this.tag != v) 
        {
            this.isModified = true;
        }
        this.tag = v;
    }

    public void SetSituation(string v) 
    {
        if (this.situation != v) 
        {
            this.isModified = true;
        }
        this.situation = v;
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
        // Local times are converted to UTC first; Utc and Unspecified values are used as given.
        // The cast drops fractional milliseconds, so 2.7 ms after the epoch is stored as 2.
        TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        SetCreatedAt((long)span.TotalMilliseconds);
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
        TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        SetUpdatedAt((long)span.TotalMilliseconds);
    }
    
    /// <summary>
    /// Throws on a second call for the same instance before any connection is opened; otherwise
    /// deletes the row through the peer, marks the object deleted and drops it from EntityCache.
    /// </summary>
    public void Delete(SQLiteConnection con = null)
	{
		if(isDeleted)
		{
			throw new Exception("This object has already been deleted.");
		}

		bool isOriginalCon = false;
		if(con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
            isOriginalCon = true;
		}

		con.BeginTransaction();
		try
		{
		    BaseClientAssetBundleVersionsPeer.DoDelete(this, con);
			isDeleted = true;
			EntityCache.RemoveEntityForKey<ClientAssetBundleVersions>(id);
			con.Commit();
		}
		catch(Exception e)
		{
			con.RollBack();
			if(isOriginalCon)
			{
				con.Close(true);
			}
			throw e;
		}
		
		if(isOriginalCon)
		{
			con.Close();
		}
	}

	/// <summary>
	/// Upserts whatever isInDB or isModified say, and on success marks the object stored,
	/// unmodified and not deleted, so it also rewrites an object that Delete removed. With
	/// isAlreadyInSave set, nothing is written, though an owned connection is still opened and
	/// closed.
	/// </summary>
	public void Replace(SQLiteConnection con = null)
	{
		bool isOriginalCon = false;
		if(con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
            isOriginalCon = true;
		}

	    if (!isAlreadyInSave)
	    {
	        isAlreadyInSave = true;

            con.BeginTransaction();
            try
            {
                BaseClientAssetBundleVersionsPeer.DoUpsert(this, con);
                con.Commit();
            }
            catch (Exception e)
            {
                con.RollBack();
                if (isOriginalCon)
                {
                    con.Close(true);
                }
                // On failure isAlreadyInSave is cleared, so later Replace or Save calls on this
                // instance can write again.
                isAlreadyInSave = false;
                throw e;
            }
            isInDB = true;
            isDeleted = false;
            isModified = false;
            isAlreadyInSave = false;
	    }

        if(isOriginalCon) 
		{
			con.Close();
		}
	}

	public void Save(SQLiteConnection con = null)
    {
	    if(isDeleted) 
		{
	        throw new Exception("You cannot save an object that has been deleted.");
		}

        bool isOriginalCon = false;
        if(con == null) 
		{
			con = DataBaseManager.Instance.GetConnection();
            isOriginalCon = true;
		}

        // These snapshots are restored on failure, since DoSave may set isInDB for an insert that
        // the rollback then undoes.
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
            if(isOriginalCon) 
		    {
                con.Close(true);
		    }
            throw e;
        }

        if(isOriginalCon) 
		{
			con.Close();
		}
	}

	/// <summary>
	/// Not in the database gives an insert and sets isInDB; stored and modified gives an update;
	/// stored and unmodified runs no SQL. isModified is cleared after any of these succeeds. A
	/// nested call while a save is running returns without writing, and isAlreadyInSave is cleared
	/// on success and failure alike.
	/// </summary>
	protected void DoSave(SQLiteConnection con)
	{  
        if (!isAlreadyInSave)
        {
            isAlreadyInSave = true;
            try
            {
            if(isInDB) 
            {
                if(isModified) 
    		    {
                    BaseClientAssetBundleVersionsPeer.DoUpdate(this, con);
				}
            }
            else 
            {
                BaseClientAssetBundleVersionsPeer.DoInsert(this, con);
                isInDB = true;
            }
            }
            catch
            {
                isAlreadyInSave = false;
                throw;
            }
            isModified = false;
            isAlreadyInSave = false;
        }
	}

    /// <summary>
    /// isDeleted and isAlreadyInSave are left unchanged, so hydrating an instance does not undo a
    /// Delete.
    /// </summary>
    public void Hydrate(SQLiteQuery qr)
    {
        id = (ulong)qr.GetLongInteger("id");
        platform = (ulong)qr.GetLongInteger("platform");
        sub_dir = qr.GetString("sub_dir");
        file_name = qr.GetString("file_name");
        version = (ulong)qr.GetLongInteger("version");
        crc = (ulong)qr.GetLongInteger("crc");
        tag = qr.GetString("tag");
        situation = qr.GetString("situation");
        created_at = qr.GetLongInteger("created_at");
        updated_at = qr.GetLongInteger("updated_at");
        isInDB = true;
        isModified = false;
    }


    public override string ToString() 
    {
        // String.Format prints null strings as empty.
        return
            String.Format("id: {0}, platform: {1}, sub_dir: {2}, file_name: {3}, version: {4}, crc: {5}, tag: {6}, situation: {7}, created_at: {8}, updated_at: {9}", id, platform, sub_dir, file_name, version, crc, tag, situation, created_at, updated_at);
    }
}
