/*
 * Holds one encounter_enemies record in memory and tracks whether it is stored, changed or
 * deleted, so that Save, Replace and Delete can pick the right statement on
 * BaseEncounterEnemiesPeer. Setters raise isModified only when a value really changes. Hydrate
 * fills every field from a query row. Save inserts a new record or updates a changed stored one,
 * Replace always upserts, and Delete removes the row and its EntityCache entry. Each of these
 * opens and closes its own connection when none is passed.
 */
using System;

public class BaseEncounterEnemies : IEntityBase
{
	/// <summary>
	/// isInDB chooses update over insert in DoSave. isModified is raised by setters and cleared
	/// after a write or by Hydrate. isDeleted blocks Save and a second Delete. isAlreadyInSave
	/// stops a write from starting while another write on this instance is under way.
	/// </summary>
	protected bool	isInDB;
	protected bool	isModified;
	protected bool	isDeleted;
	protected bool	isAlreadyInSave;
	protected ulong	id;
	protected ulong	pattern;
	protected ulong	enemy_unit_id;
	protected ulong	position;
	protected ulong	coordinate_value;
	protected ulong	enemy_type;
	/// <summary>
	/// Both timestamps count milliseconds since the Unix epoch in UTC, which is how the DateTime
	/// helpers below read and write them.
	/// </summary>
	protected long	created_at;
	protected long	updated_at;

	public BaseEncounterEnemies()
	{

	}

	public ulong Id()
	{
		return this.id;
	}

	public ulong Pattern()
	{
		return this.pattern;
	}

	public ulong EnemyUnitId()
	{
		return this.enemy_unit_id;
	}

	public ulong Position()
	{
		return this.position;
	}

	public ulong CoordinateValue()
	{
		return this.coordinate_value;
	}

	public ulong EnemyType()
	{
		return this.enemy_type;
	}

	public long CreatedAt()
	{
		return this.created_at;
	}

	public DateTime CreatedAtDateTime()
	{
		// For example, created_at 1500 gives the epoch plus 1.5 seconds, with Kind Utc.
		return (new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).AddMilliseconds(this.created_at);		
	}

	public long UpdatedAt()
	{
		return this.updated_at;
	}

	public DateTime UpdatedAtDateTime()
	{
		return (new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).AddMilliseconds(this.updated_at);		
	}

	public void SetId( ulong v)
	{
		// Assigning the value the field already holds leaves isModified as it was, and no setter
		// ever clears the flag.
		if (this.id != v)
		{
			this.isModified = true;
		}
		this.id = v;
	}

	public void SetPattern( ulong v)
	{
		if (this.pattern != v)
		{
			this.isModified = true;
		}
		this.pattern = v;
	}

	public void SetEnemyUnitId( ulong v)
	{
		if (this.enemy_unit_id != v)
		{
			this.isModified = true;
		}
		this.enemy_unit_id = v;
	}

	public void SetPosition( ulong v)
	{
		if (this.position != v)
		{
			this.isModified = true;
		}
		this.position = v;
	}

	public void SetCoordinateValue( ulong v)
	{
		if (this.coordinate_value != v)
		{
			this.isModified = true;
		}
		this.coordinate_value = v;
	}

	public void SetEnemyType( ulong v)
	{
		if (this.enemy_type != v)
		{
			this.isModified = true;
		}
		this.enemy_type = v;
	}

	public void SetCreatedAt( long v)
	{
		if (this.created_at != v)
		{
			this.isModified = true;
		}
		this.created_at = v;
	}

	public void SetCreatedAt( DateTime v)
	{
		// A DateTime with Kind Local is converted to UTC first; one with Kind Unspecified is
		// subtracted as though it were UTC. The cast to long drops any fraction of a millisecond.
		var ts = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		this.SetCreatedAt((long)ts.TotalMilliseconds);
	}

	public void SetUpdatedAt( long v)
	{
		if (this.updated_at != v)
		{
			this.isModified = true;
		}
		this.updated_at = v;
	}

	public void SetUpdatedAt( DateTime v)
	{
		// This uses the same conversion as SetCreatedAt(DateTime), so a value 2.5 ms after the
		// epoch is stored as 2.
		var ts = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		this.SetUpdatedAt((long)ts.TotalMilliseconds);
	}

	public void Delete(SQLiteConnection con = null)
	{
		if (this.isDeleted)
		{
			throw new Exception("This object has already been deleted.");
		}
		var autoclose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			autoclose = true;
		}
		con.BeginTransaction();
		// Any exception from the peer delete or the commit rolls back the transaction and is
		// rethrown to the caller.
		try
		{
			BaseEncounterEnemiesPeer.DoDelete(this, con);
			this.isDeleted = true;
			EntityCache.RemoveEntityForKey<EncounterEnemies>(this.id);
			con.Commit();

		}
		catch (Exception e)
		{
			con.RollBack();
			if (autoclose)
			{
				con.Close(true); // broken connection
			}
			throw e;
		}
		if (autoclose)
		{
			con.Close();
		}
	}

	public void Replace(SQLiteConnection con = null)
	{
		// There is no isDeleted check here, and a successful upsert clears isDeleted, so a deleted
		// record can be written back with Replace.
		var autoclose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			autoclose = true;
		}
		// If a write on this instance is already under way, nothing is written, and the call only
		// closes a connection it opened itself.
		if (!this.isAlreadyInSave)
		{
			this.isAlreadyInSave = true;
			con.BeginTransaction();
			try
			{
				BaseEncounterEnemiesPeer.DoUpsert(this, con);
				con.Commit();

			}
			catch (Exception e)
			{
				con.RollBack();
				this.isAlreadyInSave = false;
				if (autoclose)
				{
					con.Close(true); // broken connection
				}
				throw e;
			}
			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
		if (autoclose)
		{
			con.Close();
		}
	}

	public void Save(SQLiteConnection con = null)
	{
		if(this.isDeleted)
		{
			throw new Exception("You cannot save an object that has been deleted.");
		}
		var autoclose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			autoclose = true;
		}
		// The flags are captured so that a failure restores them; a commit that fails after a
		// successful insert would otherwise leave isInDB true, and the next Save would update
		// instead of insert.
		var wasInDB = this.isInDB;
		var wasModified = this.isModified;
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
			if (autoclose)
			{
				con.Close(true); // broken connection
			}
			throw e;
		}
		if (autoclose)
		{
			con.Close();
		}
	}

	protected void DoSave(SQLiteConnection con)
	{
		// isAlreadyInSave is cleared even if the insert or update throws, so later saves of this
		// instance still write.
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
			try {
				// A stored, unchanged record writes nothing. A new record is always inserted,
				// whatever isModified says.
				if(this.isInDB) {
					if(this.isModified) {
						BaseEncounterEnemiesPeer.DoUpdate(this, con);
					}
				} else {
					BaseEncounterEnemiesPeer.DoInsert(this, con);
					this.isInDB = true;
				}
				this.isModified = false;
			} finally {
				this.isAlreadyInSave = false;
			}
		}
	}

	public void Hydrate(SQLiteQuery qr)
	{
		// Each column is read as a signed 64-bit integer and cast to ulong, so a negative stored
		// value wraps; for example, -1 becomes 18446744073709551615.
		this.id			= (ulong)qr.GetLongInteger("id");
		this.pattern			= (ulong)qr.GetLongInteger("pattern");
		this.enemy_unit_id			= (ulong)qr.GetLongInteger("enemy_unit_id");
		this.position			= (ulong)qr.GetLongInteger("position");
		this.coordinate_value			= (ulong)qr.GetLongInteger("coordinate_value");
		this.enemy_type			= (ulong)qr.GetLongInteger("enemy_type");
		this.created_at			= qr.GetLongInteger("created_at");
		this.updated_at			= qr.GetLongInteger("updated_at");
		// After Hydrate, a Save with no setter calls in between writes nothing.
		this.isInDB = true;
		this.isModified = false;
	}

	public override string ToString()
	{
		return String.Format("id: {0}, pattern: {1}, enemy_unit_id: {2}, position: {3}, coordinate_value: {4}, enemy_type: {5}, created_at: {6}, updated_at: {7}", this.id, this.pattern, this.enemy_unit_id, this.position, this.coordinate_value, this.enemy_type, this.created_at, this.updated_at);
	}
}
