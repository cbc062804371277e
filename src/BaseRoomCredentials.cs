using UnityEngine;
using System;

/// <summary>
/// This class is the base class for the RoomCredentials.
/// </summary>
public class BaseRoomCredentials : IEntityBase
{

	/// <summary>
	/// Construct a new instance of the RoomCredentials.
	/// Should you need to get a new instance, you should use the RoomCredentialsPeer to do so.
	/// </summary>
	public BaseRoomCredentials()
	{
		// A new instance counts as not stored, unmodified and not deleted, so its first Save
		// issues an INSERT.
		this.isInDB = false;
		this.isModified = false;
		this.isDeleted = false;
	}

	/// <summary>
	/// Return the Id.
	/// </summary>
	public ulong Id()
	{
		return this.id;
	}

	/// <summary>
	/// Return the RoomId.
	/// </summary>
	public ulong RoomId()
	{
		return this.room_id;
	}

	/// <summary>
	/// Return the PlayerId.
	/// </summary>
	public ulong PlayerId()
	{
		return this.player_id;
	}

	/// <summary>
	/// Return the Token.
	/// </summary>
	public string Token()
	{
		// A null token is returned as an empty string, so the writes never bind null for this
		// required column.
		return this.token == null ? string.Empty : this.token;
	}

	/// <summary>
	/// Return the ExpiresAt.
	/// </summary>
	public long ExpiresAt()
	{
		return this.expires_at;
	}

	/// <summary>
	/// Return the ExpiresAt as a DateTime.
	/// </summary>
	public DateTime ExpiresAtDateTime()
	{
		// expires_at holds milliseconds since the Unix epoch in UTC. For example, 3600000 gives
		// 1970-01-01 01:00 UTC.
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(this.expires_at);
	}

	/// <summary>
	/// Return the CreatedAt.
	/// </summary>
	public long CreatedAt()
	{
		return this.created_at;
	}

	/// <summary>
	/// Return the CreatedAt as a DateTime.
	/// </summary>
	public DateTime CreatedAtDateTime()
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(this.created_at);
	}

	/// <summary>
	/// Return the UpdatedAt.
	/// </summary>
	public long UpdatedAt()
	{
		return this.updated_at;
	}

	/// <summary>
	/// Return the UpdatedAt as a DateTime.
	/// </summary>
	public DateTime UpdatedAtDateTime()
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(this.updated_at);
	}


	/// <summary>
	/// Set the value of Id.
	/// </summary>
	public void SetId(ulong v)
	{
		// The object is flagged modified only when the value differs, so a Save after setting
		// equal values issues no UPDATE.
		if (this.id != v)
		{
			this.isModified = true;
		}

		this.id = v;
	}

	/// <summary>
	/// Set the value of RoomId.
	/// </summary>
	public void SetRoomId(ulong v)
	{
		if (this.room_id != v)
		{
			this.isModified = true;
		}

		this.room_id = v;
	}

	/// <summary>
	/// Set the value of PlayerId.
	/// </summary>
	public void SetPlayerId(ulong v)
	{
		if (this.player_id != v)
		{
			this.isModified = true;
		}

		this.player_id = v;
	}

	/// <summary>
	/// Set the value of Token.
	/// </summary>
	public void SetToken(string v)
	{
		if (this.token != v)
		{
			this.isModified = true;
		}

		this.token = v;
	}

	/// <summary>
	/// Set the value of ExpiresAt.
	/// </summary>
	public void SetExpiresAt(long v)
	{
		if (this.expires_at != v)
		{
			this.isModified = true;
		}

		this.expires_at = v;
	}

	/// <summary>
	/// Set the value of ExpiresAt.
	/// </summary>
	public void SetExpiresAt(DateTime v)
	{
		// A local time is converted to UTC before the subtraction. The cast drops fractional
		// milliseconds.
		TimeSpan elapsedTime = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v)-new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		this.SetExpiresAt((long)elapsedTime.TotalMilliseconds);
	}

	/// <summary>
	/// Set the value of CreatedAt.
	/// </summary>
	public void SetCreatedAt(long v)
	{
		if (this.created_at != v)
		{
			this.isModified = true;
		}

		this.created_at = v;
	}

	/// <summary>
	/// Set the value of CreatedAt.
	/// </summary>
	public void SetCreatedAt(DateTime v)
	{
		TimeSpan elapsedTime = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v)-new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		this.SetCreatedAt((long)elapsedTime.TotalMilliseconds);
	}

	/// <summary>
	/// Set the value of UpdatedAt.
	/// </summary>
	public void SetUpdatedAt(long v)
	{
		if (this.updated_at != v)
		{
			this.isModified = true;
		}

		this.updated_at = v;
	}

	/// <summary>
	/// Set the value of UpdatedAt.
	/// </summary>
	public void SetUpdatedAt(DateTime v)
	{
		TimeSpan elapsedTime = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v)-new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		this.SetUpdatedAt((long)elapsedTime.TotalMilliseconds);
	}


	/// <summary>
	/// Handle the deleting of this RoomCredentials
	/// The passed in SQLiteConnection may be null, if it is null this method will open and close its own connection,
	/// otherwise it is expected that the connection is valid and transaction is pending.
	/// If failure occurs this method will throw an exception and a rollback should be issued.
	/// Separating this from the public delete method allows us to do larger transactions
	/// without opening and closing the connection on each delete but rather
	/// doing it once for the entire transaction.
	/// </summary>
	public void Delete(SQLiteConnection con = null)
	{
		// A deleted object cannot be deleted again. Only Replace clears this flag.
		if (this.isDeleted)
		{
			throw new Exception("This object has already been deleted.");
		}

		bool isSelfManaged = false;

		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isSelfManaged = true;
		}

		// DoDelete runs on the same connection, inside this transaction. A self-opened connection
		// is closed on both success and failure.
		con.BeginTransaction();

		try
		{
			BaseRoomCredentialsPeer.DoDelete(this, con);
			this.isDeleted = true;
			EntityCache.RemoveEntityForKey<RoomCredentials>(this.id);
			con.Commit();

		}
		catch (Exception ex)
		{
			con.RollBack();
			if (isSelfManaged)
			{
				con.Close(true);
			}
			throw ex;
		}

		if (isSelfManaged)
		{
			con.Close(false);
		}
	}


	/// <summary>
	/// Issue a Replace for this RoomCredentials.
	/// The passed in SQLiteConnection may be null, if it is null this method will open and close its own connection,
	/// otherwise it is expected that the connection is valid and transaction is pending.
	/// If failure occurs this method will throw an exception and a rollback should be issued.
	/// </summary>
	public void Replace(SQLiteConnection con = null)
	{
		bool isSelfManaged = false;

		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isSelfManaged = true;
		}

		// isAlreadyInSave prevents re-entry while the upsert runs. A nested call writes nothing
		// but still closes a connection it opened itself.
		if (this.isAlreadyInSave == false)
		{
			this.isAlreadyInSave = true;
			con.BeginTransaction();

			try
			{
				BaseRoomCredentialsPeer.DoUpsert(this, con);
				con.Commit();

			}
			catch (Exception ex)
			{
				this.isAlreadyInSave = false;
				con.RollBack();
				if (isSelfManaged)
				{
					con.Close(true);
				}
				throw ex;
			}

			// After the upsert the row exists, so even a deleted object becomes live again and a
			// later Save issues an UPDATE.
			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			this.isAlreadyInSave = false;
		}

		if (isSelfManaged)
		{
			con.Close(false);
		}
	}


	/// <summary>
	/// This function will call an insert or an update depending on
	/// the internal state of this object, and making it so that you don't have to.
	/// This object will consider itself modified if any setters are called and the values differ from what they already were.
	/// If this is a freshly minted object then an insert is issued and this object will now respond as if it has already been in the database.
	/// If this object was pulled out of the DB and has been modified then by calling this Save function you will update its row.
	///
	/// Our Save method allows you to specify a connection eg. from a DataBaseManager Instance, this allows you to do complex
	/// database functions and keep the same connection alive across multiple calls to this Save.
	/// If you decide to pass in a SQLiteConnection then you are expected to enclose this call in a transaction
	/// and to handle all error scenarios as the SQLiteConnection can be null.
	/// </summary>
	public void Save(SQLiteConnection con = null)
	{
		// Saving a deleted object throws before any connection is opened.
		if (this.isDeleted)
		{
			throw new Exception("You cannot save an object that has been deleted.");
		}

		bool isSelfManaged = false;

		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isSelfManaged = true;
		}

		bool wasInDB = this.isInDB;
		bool wasModified = this.isModified;
		con.BeginTransaction();

		try
		{
			this.DoSave(con);
			con.Commit();

		}
		catch (Exception ex)
		{
			this.isAlreadyInSave = false;
			con.RollBack();
			this.isInDB = wasInDB;
			this.isModified = wasModified;
			if (isSelfManaged)
			{
				con.Close(true);
			}
			throw ex;
		}

		if (isSelfManaged)
		{
			con.Close(false);
		}
	}

	/// <summary>
	/// Handle saving this object and using the passed in SQLiteConnection.
	/// </summary>
	protected void DoSave(SQLiteConnection con)
	{
		// Not in the DB leads to an INSERT; in the DB and modified leads to an UPDATE; otherwise
		// no statement runs. isModified is cleared in every case.
		if (this.isAlreadyInSave == false)
		{
			this.isAlreadyInSave = true;

			if (this.isInDB == true)
			{
				if (this.isModified == true)
				{
					BaseRoomCredentialsPeer.DoUpdate(this, con);
				}
			}
			else
			{
				BaseRoomCredentialsPeer.DoInsert(this, con);
				this.isInDB = true;
			}
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
	}

	/// <summary>
	/// Hydrate from the SQLiteQuery and populate our members.
	/// </summary>
	public void Hydrate(SQLiteQuery qr)
	{
		// Signed 64-bit columns are cast to ulong in an unchecked context, so a stored -1 would
		// read as 18446744073709551615.
		this.id = (ulong)qr.GetLongInteger("id");
		this.room_id = (ulong)qr.GetLongInteger("room_id");
		this.player_id = (ulong)qr.GetLongInteger("player_id");
		this.token = qr.GetString("token");
		this.expires_at = qr.GetLongInteger("expires_at");
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");
		// Hydrated objects count as stored and clean, so Save does nothing until a setter changes
		// a value.
		this.isInDB = true;
		this.isModified = false;
	}


	/// <summary>
	/// Return this object as a string.
	/// </summary>
	public override string ToString()
	{
		return string.Format(
					"id: {0}, room_id: {1}, player_id: {2}, token: ***, expires_at: {3}, created_at: {4}, updated_at: {5}",
					id, room_id, player_id, expires_at, created_at, updated_at);
	}

	protected bool isInDB;
	protected bool isModified;
	protected bool isDeleted;
	protected bool isAlreadyInSave;

	protected UInt64 id;
	/// <summary>
	/// This column is for: RoomId
	/// This column maps to a required database column.
	/// </summary>
	protected UInt64 room_id;
	/// <summary>
	/// This column is for: PlayerId
	/// This column maps to a required database column.
	/// </summary>
	protected UInt64 player_id;
	/// <summary>
	/// This column is for: Token
	/// This column maps to a required database column.
	/// </summary>
	protected string token;
	/// <summary>
	/// This column is for: ExpiresAt
	/// This column maps to a required database column.
	/// </summary>
	protected Int64 expires_at;
	/// <summary>
	/// This column is for: CreatedAt
	/// This column maps to a required database column.
	/// </summary>
	protected Int64 created_at;
	/// <summary>
	/// This column is for: UpdatedAt
	/// This column maps to a required database column.
	/// </summary>
	protected Int64 updated_at;
}
