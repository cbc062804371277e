using UnityEngine;
using System;
using System.Linq;
using System.Text;
/// <summary>
/// Row object for the presents table. isInDB and isModified choose between insert, update or no
/// write on Save. isAlreadyInSave stops a save from re-entering while one is already running.
/// </summary>
public class BasePresents : IEntityBase {
	
	protected Boolean isInDB;
	protected Boolean isModified;
	protected Boolean isDeleted;
	protected Boolean isAlreadyInSave;
	
	
	protected UInt64 id;
	protected UInt64 present_type;
	protected UInt64 present_element_id;
	protected UInt64 amount;
	protected String title;
	protected String description;
	protected Int64 created_at;
	protected Int64 updated_at;
	
	
	public BasePresents()
	{
	}
	/// <summary>
	/// Gets the id.
	/// </summary>
	public UInt64 Id() { return this.id; }
	/// <summary>
	/// Gets the present_type.
	/// </summary>
	public UInt64 PresentType() { return this.present_type; }
	/// <summary>
	/// Gets the present_element_id.
	/// </summary>
	public UInt64 PresentElementId() { return this.present_element_id; }
	/// <summary>
	/// Gets the amount.
	/// </summary>
	public UInt64 Amount() { return this.amount; }
	/// <summary>
	/// Gets the title.
	/// </summary>
	public String Title() { if(this.title != null){ return this.title; } else { return String.Empty; } }
	/// <summary>
	/// Gets the description.
	/// </summary>
	public String Description() { if(this.description != null){ return this.description; } else { return String.Empty; } }
	/// <summary>
	/// Gets the created_at.
	/// </summary>
	public Int64 CreatedAt() { return this.created_at; }
	/// <summary>
	/// Gets the created_at in DateTime.
	/// </summary>
	public DateTime CreatedAtDateTime() { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((double)this.created_at); }
	/// <summary>
	/// Gets the updated_at.
	/// </summary>
	public Int64 UpdatedAt() { return this.updated_at; }
	/// <summary>
	/// Gets the updated_at in DateTime.
	/// </summary>
	public DateTime UpdatedAtDateTime() { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((double)this.updated_at); }
	
	/// <summary>
	/// Setter for id
	/// </summary>
	/// <param name="v">value.</param>
	public void SetId(UInt64 v) { if(this.id != v) { this.isModified = true; } this.id = v; }
	/// <summary>
	/// Setter for present_type
	/// </summary>
	/// <param name="v">value.</param>
	public void SetPresentType(UInt64 v) { if(this.present_type != v) { this.isModified = true; } this.present_type = v; }
	/// <summary>
	/// Setter for present_element_id
	/// </summary>
	/// <param name="v">value.</param>
	public void SetPresentElementId(UInt64 v) { if(this.present_element_id != v) { this.isModified = true; } this.present_element_id = v; }
	/// <summary>
	/// Setter for amount
	/// </summary>
	/// <param name="v">value.</param>
	public void SetAmount(UInt64 v) { if(this.amount != v) { this.isModified = true; } this.amount = v; }
	/// <summary>
	/// Setter for title
	/// </summary>
	/// <param name="v">value.</param>
	public void SetTitle(String v) { if(this.title != v) { this.isModified = true; } this.title = v; }
	/// <summary>
	/// Setter for description
	/// </summary>
	/// <param name="v">value.</param>
	public void SetDescription(String v) { if(this.description != v) { this.isModified = true; } this.description = v; }
	/// <summary>
	/// Setter for created_at
	/// </summary>
	/// <param name="v">value.</param>
	public void SetCreatedAt(Int64 v) { if(this.created_at != v) { this.isModified = true; } this.created_at = v; }
	
	/// <summary>
	/// Setter for created_at in DateTime
	/// </summary>
	/// <param name="v">value.</param>
	public void SetCreatedAt(DateTime v) { TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); SetCreatedAt((long)ts.TotalMilliseconds); }
	/// <summary>
	/// Setter for updated_at
	/// </summary>
	/// <param name="v">value.</param>
	public void SetUpdatedAt(Int64 v) { if(this.updated_at != v) { this.isModified = true; } this.updated_at = v; }
	
	/// <summary>
	/// Setter for updated_at in DateTime
	/// </summary>
	/// <param name="v">value.</param>
	public void SetUpdatedAt(DateTime v) { TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); SetUpdatedAt((long)ts.TotalMilliseconds); }
	
	/// <summary>
	/// Delete from the database and set a flag to prevent it from being saved duplicately.
	/// </summary>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public void Delete(SQLiteConnection con = null)
	{
		// A second Delete throws. The flag is set only after the peer delete succeeds, so a failed
		// delete can be retried.
		if (this.isDeleted)
		{
			throw new System.Exception("This object has already been deleted.");
		}
		
		bool DbClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			DbClose = true;
		}
		con.BeginTransaction();
		try
		{
			BasePresentsPeer.DoDelete(this, con);
			this.isDeleted = true;
			EntityCache.RemoveEntityForKey<Presents>(this.id);
			con.Commit();
		}
		catch(Exception e)
		{
			con.RollBack();
			if (DbClose) { con.Close(true); }
			throw e;
		}
		if (DbClose) { con.Close(); }
	}
	
	/// <summary>
	/// Save it forced to replace.
	/// </summary>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public void Replace(SQLiteConnection con = null)
	{
		bool DbClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			DbClose = true;
		}
		
		// If the object is already mid-save this call writes nothing, but it still closes a
		// connection that it opened itself.
		if(!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
			con.BeginTransaction();
			try
			{
				BasePresentsPeer.DoUpsert(this, con);
				con.Commit();
			}
			catch(Exception e)
			{
				con.RollBack();
				this.isAlreadyInSave = false;
				if (DbClose) { con.Close(true); }
				throw e;
			}
			// The stored-state flags are set only after a successful commit. If an exception is
			// thrown, isAlreadyInSave is cleared so a later Replace or DoSave can write again.
			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
		if (DbClose) { con.Close(); }
	}
	
	
	/// <summary>
	/// Save if the save flag is set.
	/// </summary>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public void Save(SQLiteConnection con = null)
	{
		// A deleted object cannot be saved again. Replace does not make this check and will write
		// the row back.
		if (this.isDeleted)
		{
			throw new System.Exception("You cannot save an object that has been deleted.");
		}
		
		bool DbClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			DbClose = true;
		}
		bool wasInDB = this.isInDB;
		bool wasModified = this.isModified;
		con.BeginTransaction();
		try
		{
			DoSave(con);
			con.Commit();
		}
		catch(Exception e)
		{
			con.RollBack();
			this.isInDB = wasInDB;
			this.isModified = wasModified;
			if (DbClose) { con.Close(true); }
			throw e;
		}
		if (DbClose) { con.Close(); }
	}
	
	/// <summary>
	/// really save
	/// </summary>
	/// <param name="con">It is a database connection object.</param>
	protected void DoSave(SQLiteConnection con)
	{
		if (!this.isAlreadyInSave) {
			this.isAlreadyInSave = true;
			try
			{
				// A row already in the database is written only if a setter changed a value. A new
				// object is always inserted.
				if (this.isInDB) {
					if (this.isModified) {
						BasePresentsPeer.DoUpdate(this, con);
					}
				} else {
					BasePresentsPeer.DoInsert(this, con);
					this.isInDB = true;
				}
				// isModified is cleared even when no write happened.
				this.isModified = false;
			}
			finally
			{
				this.isAlreadyInSave = false;
			}
		}
	}
	
	/// <summary>
	/// Fill the fields of the object from the current row of the passed SQLiteQuery.
	/// </summary>
	/// <param name="qr">SQLiteQuery.</param>
	public void Hydrate(SQLiteQuery qr)
	{
		this.id = (UInt64)qr.GetLongInteger("id");
		this.present_type = (UInt64)qr.GetLongInteger("present_type");
		this.present_element_id = (UInt64)qr.GetLongInteger("present_element_id");
		this.amount = (UInt64)qr.GetLongInteger("amount");
		this.title = qr.GetString("title");
		this.description = qr.GetString("description");
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");
		// A hydrated object counts as stored and unmodified, so a later Save with no setter calls
		// writes nothing.
		this.isInDB = true;
		this.isModified = false;
		
	}
	/**
	 * @return object to string for debug.
	 */
	public override string ToString()
	{
		return string.Format("id: {0}, present_type: {1}, present_element_id: {2}, amount: {3}, title: {4}, description: {5}, created_at: {6}, updated_at: {7}", new object[] { id, present_type, present_element_id, amount, title, description, created_at, updated_at });
	}
	
}
