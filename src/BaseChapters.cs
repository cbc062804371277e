using System;
/// <summary>
/// Base Entity class Chapters
/// </summary>
public class BaseChapters : IEntityBase {
	
	// member variables
	/// <summary> flag that this record is already exist in the db </summary>
	protected bool isInDB;
	/// <summary> flag that this entity has some modified field </summary>
	protected bool isModified;
	/// <summary> flag that this record is already deleted. </summary>
	protected bool isDeleted;
	/// <summary> flag for Save or DoSave method is already called in the context or not </summary>
	protected bool isAlreadyInSave;
	
	/// <summary> Member variable for Id </summary>
	protected ulong id;
	/// <summary> Member variable for WorldId </summary>
	protected ulong? world_id;
	/// <summary> Member variable for Name </summary>
	protected string name;
	/// <summary> Member variable for ObtainedRank </summary>
	protected ulong? obtained_rank;
	/// <summary> Member variable for Background </summary>
	protected ulong background;
	/// <summary> Member variable for Bgm </summary>
	protected ulong bgm;
	/// <summary> Member variable for CreatedAt </summary>
	protected long created_at;
	/// <summary> Member variable for UpdatedAt </summary>
	protected long updated_at;

	/// <summary>
	/// Constructor
	/// </summary>
	public BaseChapters()
	{
	}

	// getters
	/// <summary>
	/// getter for Id
	/// </summary>
	public ulong Id()
	{
		return id;
	}
    /// <summary>
	/// getter for WorldId
	/// </summary>
	public ulong? WorldId()
	{
		return world_id;
	}
    /// <summary>
	/// getter for Name
	/// </summary>
	public string Name()
	{
		// A null name reads as an empty string, so the insert and update methods write '' rather
		// than NULL.
		return this.name != null ?
				this.name : string.Empty;
	}
    /// <summary>
	/// getter for ObtainedRank
	/// </summary>
	public ulong? ObtainedRank()
	{
		return obtained_rank;
	}
    /// <summary>
	/// getter for Background
	/// </summary>
	public ulong Background()
	{
		return background;
	}
    /// <summary>
	/// getter for Bgm
	/// </summary>
	public ulong Bgm()
	{
		return bgm;
	}
    /// <summary>
	/// getter for CreatedAt
	/// </summary>
	public long CreatedAt()
	{
		return created_at;
	}
    /// <summary>
	/// getter as DateTime for CreatedAt
	/// </summary>
	public DateTime CreatedAtDateTime()
    {
        // Stored value is milliseconds since 1970-01-01 UTC; for example, 1000 gives 1970-01-01
        // 00:00:01 UTC.
        return new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds(created_at);
    }
    /// <summary>
	/// getter for UpdatedAt
	/// </summary>
	public long UpdatedAt()
	{
		return updated_at;
	}
    /// <summary>
	/// getter as DateTime for UpdatedAt
	/// </summary>
	public DateTime UpdatedAtDateTime()
    {
        return new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds(updated_at);
    }

	
	// setters
	/// <summary>
	/// setter for Id
	/// </summary>
	public void SetId(ulong v)
	{
		// isModified is set only when the value actually changes, so setting the same value does
		// not trigger an update in DoSave.
		if (this.id != v)
		{
			this.id = v;
			isModified = true;
		}
	}
    /// <summary>
	/// setter for WorldId
	/// </summary>
	public void SetWorldId(ulong? v)
	{
		if (this.world_id != v)
		{
			this.world_id = v;
			isModified = true;
		}
	}
    /// <summary>
	/// setter for Name
	/// </summary>
	public void SetName(string v)
	{
		if (this.name != v)
		{
			this.name = v;
			isModified = true;
		}
	}
    /// <summary>
	/// setter for ObtainedRank
	/// </summary>
	public void SetObtainedRank(ulong? v)
	{
		if (this.obtained_rank != v)
		{
			this.obtained_rank = v;
			isModified = true;
		}
	}
    /// <summary>
	/// setter for Background
	/// </summary>
	public void SetBackground(ulong v)
	{
		if (this.background != v)
		{
			this.background = v;
			isModified = true;
		}
	}
    /// <summary>
	/// setter for Bgm
	/// </summary>
	public void SetBgm(ulong v)
	{
		if (this.bgm != v)
		{
			this.bgm = v;
			isModified = true;
		}
	}
    /// <summary>
	/// setter for CreatedAt
	/// </summary>
	public void SetCreatedAt(long v)
	{
		if (this.created_at != v)
		{
			this.created_at = v;
			isModified = true;
		}
	}
    /// <summary>
	/// setter as DateTime for CreatedAt
	/// </summary>
	public void SetCreatedAt(DateTime v)
    {
        // A local time is converted to UTC first; an unspecified one is stored as if it were UTC.
        TimeSpan span = (v.Kind == System.DateTimeKind.Local ? v.ToUniversalTime() : v) - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);;
        // Fractional milliseconds are truncated by the cast; 1500.9 ms is stored as 1500.
        SetCreatedAt((long)span.TotalMilliseconds);
    }
    /// <summary>
	/// setter for UpdatedAt
	/// </summary>
	public void SetUpdatedAt(long v)
	{
		if (this.updated_at != v)
		{
			this.updated_at = v;
			isModified = true;
		}
	}
    /// <summary>
	/// setter as DateTime for UpdatedAt
	/// </summary>
	public void SetUpdatedAt(DateTime v)
    {
        TimeSpan span = (v.Kind == System.DateTimeKind.Local ? v.ToUniversalTime() : v) - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);;
        SetUpdatedAt((long)span.TotalMilliseconds);
    }
	
	// member methods

	public void Delete(SQLiteConnection con = null)
	{
		// A second Delete on the same instance throws instead of issuing another DELETE.
		if (isDeleted) {
			throw new Exception("This object has already been deleted.");
		}

		bool isOpen = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isOpen = true;
		}

		con.BeginTransaction();
		try {
			// The peer call runs on this connection, so its own work falls inside this
			// transaction.
			BaseChaptersPeer.DoDelete(this, con);
			this.isDeleted = true;
			EntityCache.RemoveEntityForKey<Chapters>(this.id);
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			if (isOpen) {
				con.Close(true);
			}
			throw e;
		}
		if (isOpen) {
			con.Close(false);
		}
	}

	/// <summary>
	/// Replace or insert this entity
	/// </summary>
	public void Replace(SQLiteConnection con = null)
	{
		bool isOpen = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isOpen = true;
		}
		// isAlreadyInSave stops a re-entrant Replace or Save on this instance from writing again
		// while one is in progress.
		if (isAlreadyInSave == false)
		{
			isAlreadyInSave = true;
			con.BeginTransaction();
			try {
				BaseChaptersPeer.DoUpsert(this, con);
				con.Commit();
			} catch (Exception e) {
				isAlreadyInSave = false;
				con.RollBack();
				if (isOpen) {
					con.Close(true);
				}
				throw e;
			}
			// Flags are reset only after the commit succeeds; a failure clears only isAlreadyInSave
			// and rethrows before reaching them.
			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
		if (isOpen) {
			con.Close(false);
		}
	}
	
	/// <summary>
	/// Save this entity
	/// </summary>
	public void Save(SQLiteConnection con = null)
	{
		// A deleted instance cannot be saved; Replace has no such check and clears isDeleted.
		if (this.isDeleted) {
			throw new Exception("You cannot save an object that has been deleted.");
		}

		bool isOpen = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isOpen = true;
		}

		bool wasInDB = isInDB;
		bool wasModified = isModified;
		con.BeginTransaction();
		
		try {
				
			DoSave(con);
			
			con.Commit();
		
		} catch (Exception e) {
			isAlreadyInSave = false;
			isInDB = wasInDB;
			isModified = wasModified;
			con.RollBack();
			if (isOpen) {
				con.Close(true);
			}
			throw e;
		}
		if (isOpen) {
			con.Close(false);
		}
	}
	
	/// <summary>
	/// Saves the entity to the DB by checking its initial state and then either inserting or updating as needed.
	/// </summary>
	protected void DoSave(SQLiteConnection con)
	{
		if (isAlreadyInSave == false)
		{
			isAlreadyInSave = true;
			// A row already in the database is written only when some setter changed a value;
			// otherwise Save makes no write.
			if (isInDB)
			{
				if (isModified)
				{
					BaseChaptersPeer.DoUpdate(this, con);
				}
			}
			else
			{
				BaseChaptersPeer.DoInsert(this, con);
				// After the first insert, later saves take the update path.
				isInDB = true;
			}
			isModified = false;
			isAlreadyInSave = false;
		}
	}
	
	/// <summary>
	/// Hydrates the object from the specified SQLiteQuery object.
	/// </summary>
	public void Hydrate(SQLiteQuery qr)
	{
		id = (ulong)qr.GetLongInteger("id");
        // The nullable column is read twice: once to test for NULL and once to convert it.
        world_id = qr.GetNullableLongInteger("world_id") != null ? (ulong?)qr.GetNullableLongInteger("world_id") : null;
        name = qr.GetString("name");
        obtained_rank = qr.GetNullableLongInteger("obtained_rank") != null ? (ulong?)qr.GetNullableLongInteger("obtained_rank") : null;
        // The signed column value is cast to ulong, so a negative stored value wraps to a very
        // large number.
        background = (ulong)qr.GetLongInteger("background");
        bgm = (ulong)qr.GetLongInteger("bgm");
        created_at = qr.GetLongInteger("created_at");
        updated_at = qr.GetLongInteger("updated_at");
        
		// Hydrated entities count as stored and unmodified, so a Save right after loading makes no
		// write.
		isInDB = true;
		isModified = false;
	}
		
	/// <summary>
	/// Returns a string the uniquely identifies this object instance.
	/// </summary>
	public override string ToString() {
		return string.Format (
						"id: {0}, world_id: {1}, name: {2}, obtained_rank: {3}, background: {4}, bgm: {5}, created_at: {6}, updated_at: {7}", 
						id, world_id, name, obtained_rank, background, bgm, created_at, updated_at);
	}
}
