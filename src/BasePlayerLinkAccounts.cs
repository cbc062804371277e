/*
 * Holds one row of the player_link_accounts table in memory, with dirty tracking and its own
 * persistence methods. Setters raise isModified only when a value actually changes, while Hydrate
 * fills the fields from a query row and marks the object as stored and unmodified. Save inserts a
 * new object or updates a stored, modified one through BasePlayerLinkAccountsPeer, Replace always
 * upserts, and Delete removes the row and evicts the cached entity. Each of these runs in a
 * transaction on a given or self-opened connection, and timestamps are kept as milliseconds since
 * the Unix epoch in UTC.
 */
using System;
using System.Text;
using System.Timers;

public class BasePlayerLinkAccounts : IEntityBase
{
	/// <summary>
	/// isInDB chooses between insert and update in DoSave, and isModified lets an update be
	/// skipped. isDeleted blocks Save and a second Delete, and isAlreadyInSave keeps a save or
	/// replace from re-entering while one is already running.
	/// </summary>
	protected bool isInDB;
	protected bool isModified;
	protected bool isDeleted;
	protected bool isAlreadyInSave;
	protected ulong id;
	protected ulong player_id;
	protected long link_type;
	protected string token;
	protected string password;
	protected ulong player_platform;
	protected long created_at;
	protected long updated_at;


	public BasePlayerLinkAccounts()
	{
	}
	  
	
	public ulong Id()
	{
		return id;
	}
	
	public ulong PlayerId()
	{
		return player_id;
	}
	
	public long LinkType()
	{
		return link_type;
	}
	
	public string Token()
	{
		// Null is returned as an empty string, so the peer always binds a string for token;
		// Password below does the same.
		return token != null ? token : string.Empty;
	}
	
	public string Password()
	{
		return password != null ? password : string.Empty;
	}
	
	public ulong PlayerPlatform()
	{
		return player_platform;
	}
	
	public long CreatedAt()
	{
		return created_at;
	}
	
	public System.DateTime CreatedAtDateTime()
	{
		// created_at is read as milliseconds after 1970-01-01 UTC, so 86400000 gives 1970-01-02
		// 00:00 UTC.
		return new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds(created_at);
	}
	
	public long UpdatedAt()
	{
		return updated_at;
	}
	
	public System.DateTime UpdatedAtDateTime()
	{
		return new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds(updated_at);
	}
	
	// Setters
	public void SetId(ulong v)
	{
		if (this.id != v) {
			this.isModified = true;
		}
		
		this.id = v;
	}
	
	public void SetPlayerId(ulong v)
	{
		if (this.player_id != v) {
			this.isModified = true;
		}
		
		this.player_id = v;
	}
	
	public void SetLinkType(long v)
	{
		if (this.link_type != v) {
			this.isModified = true;
		}
		
		this.link_type = v;
	}
	
	public void SetToken(string v)
	{
		// String != compares values, so assigning an equal string does not mark the object
		// modified.
		if (this.token != v) {
			this.isModified = true;
		}
		
		this.token = v;
	}
	
	public void SetPassword(string v)
	{
		if (this.password != v) {
			this.isModified = true;
		}
		
		this.password = v;
	}
	
	public void SetPlayerPlatform(ulong v)
	{
		if (this.player_platform != v) {
			this.isModified = true;
		}
		
		this.player_platform = v;
	}
	
	public void SetCreatedAt(long v)
	{
		if (this.created_at != v) {
			this.isModified = true;
		}
		
		this.created_at = v;
	}
	
	/// <summary>
	/// A local time is converted to UTC before the subtraction.
	/// Fractions of a millisecond are truncated by the long cast.
	/// </summary>
	public void SetCreatedAt(System.DateTime v)
	{
		var epochTimeSpan = (v.Kind == System.DateTimeKind.Local ? v.ToUniversalTime() : v) - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		this.SetCreatedAt((long)epochTimeSpan.TotalMilliseconds);
	}
	
	public void SetUpdatedAt(long v)
	{
		if (this.updated_at != v) {
			this.isModified = true;
		}
		
		this.updated_at = v;
	}
	
	public void SetUpdatedAt(System.DateTime v)
	{
		// Same conversion as SetCreatedAt(DateTime). A DateTime of Unspecified kind is taken as
		// already UTC, so 1970-01-01 00:00:01.5 gives 1500.
		var epochTimeSpan = (v.Kind == System.DateTimeKind.Local ? v.ToUniversalTime() : v) - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		this.SetUpdatedAt((long)epochTimeSpan.TotalMilliseconds);
	}

	public void Delete(SQLiteConnection con = null)
	{
		if (isDeleted) {
			throw new Exception("This object has already been deleted.");
		}

		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}
		
		con.BeginTransaction();

		try {
			// The peer opens its own transaction on this same connection, and the cache entry
			// under id is removed only after the row delete returns without throwing.
			BasePlayerLinkAccountsPeer.DoDelete(this, con);
			isDeleted = true;
			EntityCache.RemoveEntityForKey<PlayerLinkAccounts>(id);
			
			con.Commit();
		}
		catch (Exception e) {
			con.RollBack();
			if (shouldCloseConnection) {
				con.Close (true);
			}
			throw e;
		}
		
		if (shouldCloseConnection) {
			con.Close (false);
		}
	}
	
	/// <summary>
	/// Upserts whatever the values of isModified or isDeleted, and on success clears isDeleted, so
	/// a deleted object can be written back. If a save is already in progress, nothing is written.
	/// </summary>
	public void Replace(SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}
		
		if (!isAlreadyInSave) {
			isAlreadyInSave = true;

			con.BeginTransaction();
			
			try {
				BasePlayerLinkAccountsPeer.DoUpsert(this, con);
				con.Commit();
			}
			catch (Exception e) {
				con.RollBack();
				isAlreadyInSave = false;
				if (shouldCloseConnection) {
					con.Close (true);
				}
				throw e;
			}
			
			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;

			isAlreadyInSave = false;
		}

		if (shouldCloseConnection) {
			con.Close (false);
		}
	}
	
	public void Save(SQLiteConnection con = null)
	{
		if (this.isDeleted) {
			throw new Exception("You cannot save an object that has been deleted.");
		}

		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}
		
		// The flags are recorded before the write so that a failed transaction restores them, and
		// a retry then takes the same insert-or-update path.
		bool wasInDB = this.isInDB;
		bool wasModified = this.isModified;
		con.BeginTransaction();
		
		try {
			DoSave(con);
			con.Commit();
		}
		catch (Exception e) {
			con.RollBack();
			this.isInDB = wasInDB;
			this.isModified = wasModified;
			if (shouldCloseConnection) {
				con.Close (true);
			}
			throw e;
		}
		
		if (shouldCloseConnection) {
			con.Close (false);
		}
	}
	
	/// <summary>
	/// A stored, unmodified object causes no write at all, and the finally block clears the guard
	/// even when the peer throws.
	/// </summary>
	protected void DoSave(SQLiteConnection con)
	{
		if (!isAlreadyInSave) {
			isAlreadyInSave = true;

			try {
				if (this.isInDB) {
					if (this.isModified) {
						BasePlayerLinkAccountsPeer.DoUpdate(this, con);
					}
				}
				else {
					BasePlayerLinkAccountsPeer.DoInsert(this, con);
					this.isInDB = true;
				}
				
				this.isModified = false;
			}
			finally {
				isAlreadyInSave = false;
			}
		}
	}
	
	public void Hydrate(SQLiteQuery qr)
	{
		// Fields are assigned directly, bypassing the setters, so loading a row never marks the
		// object modified.
		id = (ulong)qr.GetLongInteger ("id");
		player_id = (ulong)qr.GetLongInteger ("player_id");
		link_type = qr.GetLongInteger ("link_type");
		token = qr.GetString ("token");
		password = qr.GetString ("password");
		player_platform = (ulong)qr.GetLongInteger ("player_platform");
		created_at = qr.GetLongInteger ("created_at");
		updated_at = qr.GetLongInteger ("updated_at");
	    
		this.isInDB = true;
		this.isModified = false;
	}
	
	public override string ToString()
	{
		// Token and password are masked with *** so their values never appear in the string.
		return string.Format("id: {0}, player_id: {1}, link_type: {2}, token: ***, password: ***, player_platform: {3}, created_at: {4}, updated_at: {5}", id, player_id, link_type, player_platform, created_at, updated_at);
	}
}
