/*
 * Holds one item_inventory row in memory and tracks its database state with four flags. Setters
 * mark the object modified only when a value actually changes, and Hydrate fills it from a query
 * row and marks it as stored and unchanged. Save, Replace and Delete write through
 * BaseItemInventoryPeer inside a transaction, using either the caller's connection or a pooled
 * one. Both timestamps are milliseconds since the Unix epoch in UTC.
 */
using System;
using UnityEngine;

public class BaseItemInventory : IEntityBase
{
    /// <summary>
    /// isInDB makes DoSave choose between insert and update, and isModified lets it skip unchanged
    /// objects. isDeleted blocks any further Save or Delete, and isAlreadyInSave keeps a save that
    /// is already running from writing twice.
    /// </summary>
    protected bool isInDB = false;
    protected bool isModified = false;
    protected bool isDeleted = false;
    protected bool isAlreadyInSave = false;

    protected ulong id;
    protected ulong player_id;
    protected ulong item_id;
    protected ulong count;
    protected long created_at;
    protected long updated_at;

    public ulong Id() { return this.id; }
    public ulong PlayerId() { return this.player_id; }
    public ulong ItemId() { return this.item_id; }
    public ulong Count() { return this.count; }
    public long CreatedAt() { return created_at; }
    /// <summary>
    /// Reads created_at as milliseconds after the Unix epoch with Kind Utc; for example, 86,400,000
    /// gives exactly one day after the epoch.
    /// </summary>
    public System.DateTime CreatedAtDateTime() { return new System.DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(created_at); }
    public long UpdatedAt() { return updated_at; }
    public System.DateTime UpdatedAtDateTime() { return new System.DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(updated_at); }

    /// <summary>
    /// Because the value is compared before it is assigned, setting an equal value leaves
    /// isModified false, and a later Save then writes nothing.
    /// </summary>
    public void SetId(ulong v) { if (this.id != v) { this.isModified = true; } this.id = v; }
    public void SetPlayerId(ulong v) { if (this.player_id != v) { this.isModified = true; } this.player_id = v; }
    public void SetItemId(ulong v) { if (this.item_id != v) { this.isModified = true; } this.item_id = v; }
    public void SetCount(ulong v) { if (this.count != v) { this.isModified = true; } this.count = v; }
    public void SetCreatedAt(long v) { if (created_at != v) { isModified = true; } created_at = v; }
    /// <summary>
    /// A Local DateTime is converted to UTC before the subtraction, and the value is truncated
    /// to whole milliseconds.
    /// </summary>
    public void SetCreatedAt(System.DateTime v) { TimeSpan timespan = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new System.DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc)); SetCreatedAt((long)timespan.TotalMilliseconds); }
    public void SetUpdatedAt(long v) { if (updated_at != v) { isModified = true; } updated_at = v; }
    /// <summary>
    /// Uses the same conversion as the DateTime overload of SetCreatedAt. A DateTime whose Kind is
    /// Unspecified is not converted, so it is read as UTC.
    /// </summary>
    public void SetUpdatedAt(System.DateTime v) { TimeSpan timespan = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new System.DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc)); SetUpdatedAt((long)timespan.TotalMilliseconds); }

    public void Delete(SQLiteConnection con = null)
    {
        // A second Delete on the same object throws before any connection is opened.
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
            BaseItemInventoryPeer.DoDelete(this, con: con);
            this.isDeleted = true;
            // Removing the cached instance keeps RetrieveByPK from handing this object back once
            // its row is gone.
            EntityCache.RemoveEntityForKey<ItemInventory>(this.id);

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

        // If a save is already running, nothing is written, but a pooled connection is still
        // closed below.
        if (!isAlreadyInSave)
        {
            isAlreadyInSave = true;

            con.BeginTransaction();

            try
            {
                // The upsert writes the row whatever the state of isInDB or isModified.
                BaseItemInventoryPeer.DoUpsert(this, con: con);

                con.Commit();
             } catch (Exception e) {
                con.RollBack();
                isAlreadyInSave = false;

                if (fromPool) {
                    con.Close(true);
                }

                throw e;
            }

            // The flags are reset only on success. After an exception isAlreadyInSave is cleared,
            // so later Replace and Save calls still write.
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

        // DoSave may set isInDB and clear isModified before the commit. These copies let the catch
        // block put both flags back if anything fails.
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

            // If the object is stored and unchanged, no SQL runs. A new object is inserted and
            // then counted as stored.
            if (isInDB)
            {
                if (isModified)
                {
                    BaseItemInventoryPeer.DoUpdate(this, con: con);
                }
            }
            else
            {
                BaseItemInventoryPeer.DoInsert(this, con: con);
                isInDB = true;
            }

            this.isModified = false;
            this.isAlreadyInSave = false;
        }
    }

	public void Hydrate(SQLiteQuery qr)
	{
		// Integers arrive as long and are cast to ulong. Setting the flags at the end means a Save
		// right after loading writes nothing; isDeleted is left unchanged.
		this.id = (ulong)qr.GetLongInteger("id");
		this.player_id = (ulong)qr.GetLongInteger("player_id");
		this.item_id = (ulong)qr.GetLongInteger("item_id");
		this.count = (ulong)qr.GetLongInteger("count");
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");
		this.isInDB = true;
		this.isModified = false;
	}

    public override string ToString()
    {
        return string.Format("id: {0}, player_id: {1}, item_id: {2}, count: {3}, created_at: {4}, updated_at: {5}", this.id, this.player_id, this.item_id, this.count, this.created_at, this.updated_at);
    }
}
