/*
 * Holds one row of item data in memory: name, description, an optional value, type, rarity and
 * timestamps. Setters flag the object as modified only when a value changes, and Hydrate loads it
 * from a query row as stored and unchanged. Save, Replace and Delete write through BaseItemsPeer
 * in a transaction, either on a caller's connection or on one taken from DataBaseManager and
 * closed afterwards. Timestamps are milliseconds since the Unix epoch in UTC.
 */
using System;
using UnityEngine;

public class BaseItems : IEntityBase
{
    /// <summary>
    /// isInDB selects insert or update, and isModified lets DoSave skip an unchanged object.
    /// isDeleted stops further saves and deletes, and isAlreadyInSave stops a second write while
    /// one is running.
    /// </summary>
    protected bool isInDB = false;
    protected bool isModified = false;
    protected bool isDeleted = false;
    protected bool isAlreadyInSave = false;

    protected ulong id;
    protected string name;
    protected string description;
	/// <summary>
	/// Stays null when the value column is NULL, which Hydrate keeps apart from 0.
	/// </summary>
	protected ulong? value = null;
	protected ulong item_type;
    /// <summary>
    /// A new object starts with rarity 1 until SetRarity or Hydrate changes it.
    /// </summary>
    protected ulong rarity = 1;
    protected long created_at;
    protected long updated_at;

    public ulong Id() { return this.id; }
    /// <summary>
    /// A null name is returned as an empty string, although the field itself can stay null.
    /// </summary>
    public string Name() { return this.name != null ? this.name : string.Empty; }
    public string Description() { return this.description != null ? this.description : string.Empty; }
	public ulong? Value() { return this.value; }
    public ulong ItemType() { return this.item_type; }
    public ulong Rarity() { return this.rarity; }
    public long CreatedAt() { return created_at; }
    /// <summary>
    /// Converts milliseconds after the Unix epoch to a Utc DateTime; for example, 3,600,000 gives
    /// one hour after the epoch.
    /// </summary>
    public System.DateTime CreatedAtDateTime() { return new System.DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(created_at); }
    public long UpdatedAt() { return updated_at; }
    public System.DateTime UpdatedAtDateTime() { return new System.DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(updated_at); }

    public void SetId(ulong v) { if (this.id != v) { this.isModified = true; } this.id = v; }
    /// <summary>
    /// String != compares contents, so assigning an equal string keeps isModified false, while null
    /// and the empty string count as different.
    /// </summary>
    public void SetName(string v) { if (this.name != v) { this.isModified = true; } this.name = v; }
    public void SetDescription(string v) { if (this.description != v) { this.isModified = true; } this.description = v; }
	/// <summary>
	/// The comparison is on nullable values, so changing null to 0 or 0 to null marks the object
	/// modified.
	/// </summary>
	public void SetValue(ulong? v) { if (this.value != v) { this.isModified = true; } this.value = v; }
    public void SetItemType(ulong v) { if (this.item_type != v) { this.isModified = true; } this.item_type = v; }
    public void SetRarity(ulong v) { if (this.rarity != v) { this.isModified = true; } this.rarity = v; }
    public void SetCreatedAt(long v) { if (created_at != v) { isModified = true; } created_at = v; }
    /// <summary>
    /// A Local DateTime is converted to UTC before the subtraction, and any sub-millisecond part is
    /// dropped.
    /// </summary>
    public void SetCreatedAt(System.DateTime v) { TimeSpan timespan = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new System.DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc)); SetCreatedAt((long)timespan.TotalMilliseconds); }
    public void SetUpdatedAt(long v) { if (updated_at != v) { isModified = true; } updated_at = v; }
    /// <summary>
    /// Uses the same conversion as the DateTime overload of SetCreatedAt. An Unspecified Kind is
    /// not converted and is read as UTC.
    /// </summary>
    public void SetUpdatedAt(System.DateTime v) { TimeSpan timespan = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new System.DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc)); SetUpdatedAt((long)timespan.TotalMilliseconds); }

    public void Delete(SQLiteConnection con = null)
    {
        // Deleting the same object a second time throws before any connection is taken.
        if (isDeleted) throw new Exception("This object has already been deleted.");

        bool fromPool = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            fromPool = true;
        }

        con.BeginTransaction();

        try
        {
            BaseItemsPeer.DoDelete(this, con: con);
            this.isDeleted = true;
            // Dropping the cached Items entry keeps later cache lookups from returning this
            // deleted object.
            EntityCache.RemoveEntityForKey<Items>(this.id);

            con.Commit();
        } catch (Exception e) {
            con.RollBack();

            if (fromPool) {
                con.Close(true);
            }

            throw e;
        }

        if (fromPool) {
            con.Close();
        }
    }

    public void Replace(SQLiteConnection con = null)
    {
        bool fromPool = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            fromPool = true;
        }

        // While a save is running, nothing is written, but a pooled connection is still closed at
        // the end.
        if (!isAlreadyInSave)
        {
            isAlreadyInSave = true;

            con.BeginTransaction();

            try
            {
                // The upsert writes the row whether or not it is stored or modified.
                BaseItemsPeer.DoUpsert(this, con: con);

                con.Commit();
             } catch (Exception e) {
                con.RollBack();
                isAlreadyInSave = false;

                if (fromPool) {
                    con.Close(true);
                }

                throw e;
            }

            // These flags are reset only after a successful commit. If an exception occurs,
            // isAlreadyInSave is cleared so later saves of this object still write.
            isInDB = true;
            isDeleted = false;
            isModified = false;
            isAlreadyInSave = false;
        }

        if (fromPool) {
            con.Close();
        }
    }

    /// <summary>
    /// An internal save method for this exact object.
    /// </summary>
    public void Save(SQLiteConnection con = null)
    {
        if(isDeleted)
        {
            throw new Exception("You cannot save an object that has been deleted.");
        }

        bool fromPool = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            fromPool = true;
        }

        // DoSave can set isInDB and clear isModified before the commit. These copies let a failed
        // save put both flags back.
        bool wasInDB = isInDB;
        bool wasModified = isModified;
        con.BeginTransaction();

        try
        {
            DoSave(con);

            con.Commit();
         } catch (Exception e) {
            con.RollBack();
            isAlreadyInSave = false;
            isInDB = wasInDB;
            isModified = wasModified;

            if (fromPool) {
                con.Close(true);
            }

            throw e;
        }

        if (fromPool) {
            con.Close();
        }
    }

    protected void DoSave(SQLiteConnection con)
    {
        if (!isAlreadyInSave)
        {
            isAlreadyInSave = true;

            // A stored, unmodified object causes no SQL at all. A new one is inserted and then
            // marked as stored.
            if (isInDB)
            {
                if (isModified)
                {
                    BaseItemsPeer.DoUpdate(this, con: con);
                }
            }
            else
            {
                BaseItemsPeer.DoInsert(this, con: con);
                isInDB = true;
            }

            this.isModified = false;
            this.isAlreadyInSave = false;
        }
    }

	public void Hydrate(SQLiteQuery qr)
	{
		this.id = (ulong)qr.GetLongInteger("id");
		this.name = qr.GetString("name");
		this.description = qr.GetString("description");
		// A NULL column gives null here, so value stays null instead of becoming 0. A non-null
		// long is cast to ulong.
		long? rawValue = qr.GetNullableLongInteger("value");
		this.value = rawValue.HasValue ? (ulong?)(ulong)rawValue.Value : null;
		this.item_type = (ulong)qr.GetLongInteger("item_type");
		this.rarity = (ulong)qr.GetLongInteger("rarity");
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");
		this.isInDB = true;
		this.isModified = false;
	}

    public override string ToString()
    {
        // Uses the raw fields, so a null name, description or value prints as empty text.
        return string.Format("id: {0}, name: {1}, description: {2}, value: {3}, item_type: {4}, rarity: {5}, created_at: {6}, updated_at: {7}", this.id, this.name, this.description, this.value, this.item_type, this.rarity, this.created_at, this.updated_at);
    }
}
