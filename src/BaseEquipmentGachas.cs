/*
 * Holds one equipment gacha row in memory: an id, gacha_id, gacha_group, equipment_id and two
 * millisecond timestamps. Setters mark the object modified when a value changes, and Hydrate loads
 * a query row and marks it as stored. Save chooses update, insert or no write from those flags,
 * Replace always upserts unless a save is running, and Delete removes the row and its EntityCache
 * entry. Each runs in a transaction through BaseEquipmentGachasPeer on a caller's or a newly taken
 * connection.
 */
using System.Collections; using System.Collections.Generic; using System;

/// <summary>
/// A base domain object.
/// </summary>
public class BaseEquipmentGachas : IEntityBase
{
    #region Private variables
    protected bool isInDB;
    protected bool isModified;
    protected bool isDeleted;
    /// <summary>
    /// Guards DoSave and Replace against re-entry. DoSave does not reset it when its insert or
    /// update throws; the catch blocks in Save and Replace do.
    /// </summary>
    protected bool isAlreadyInSave;
    protected ulong id;
    protected ulong gacha_id;
    protected ulong gacha_group;
    protected ulong equipment_id;
    protected long created_at;
    protected long updated_at;
    #endregion

    public ulong Id() { return id; }
    public ulong GachaId() { return gacha_id; }
    public ulong GachaGroup() { return gacha_group; }
    public ulong EquipmentId() { return equipment_id; }
    public long CreatedAt() { return created_at; }
    /// <summary>
    /// created_at holds milliseconds since the Unix epoch in UTC; for example, 3600000 gives
    /// 1970-01-01 01:00 UTC.
    /// </summary>
    public DateTime CreatedAtDateTime() { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(created_at); }
    public long UpdatedAt() { return updated_at; }
    public DateTime UpdatedAtDateTime() { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(updated_at); }
    /// <summary>
    /// Each setter raises isModified only on a real change, and no setter clears it.
    /// </summary>
    public void SetId(ulong v) { if (id != v) { isModified = true; } id = v; }
    public void SetGachaId(ulong v) { if (gacha_id != v) { isModified = true; } gacha_id = v; }
    public void SetGachaGroup(ulong v) { if (gacha_group != v) { isModified = true; } gacha_group = v; }
    public void SetEquipmentId(ulong v) { if (equipment_id != v) { isModified = true; } equipment_id = v; }
    public void SetCreatedAt(long v) { if (created_at != v) { isModified = true; } created_at = v; }
    /// <summary>
    /// A Local DateTime is converted to UTC first, any other is used as UTC, and any fractional
    /// milliseconds are dropped by the cast to long.
    /// </summary>
    public void SetCreatedAt(DateTime v) { var ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); SetCreatedAt((long)ts.TotalMilliseconds); }
    public void SetUpdatedAt(long v) { if (updated_at != v) { isModified = true; } updated_at = v; }
    public void SetUpdatedAt(DateTime v) { var ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); SetUpdatedAt((long)ts.TotalMilliseconds); }

    /// <summary>
    /// Deletes this object from the database.
    /// </summary>
    public void Delete(SQLiteConnection con = null)
    {
        if (isDeleted) throw new Exception("This object has already been deleted.");
        var isOriginalConShared = false;
        if (con == null) { con = DataBaseManager.Instance.GetConnection(); } else { isOriginalConShared = true; }
        con.BeginTransaction();

        try
        {
            BaseEquipmentGachasPeer.DoDelete(this, con);
            // Set only after DoDelete returns. Removing the cache entry means RetrieveByPK queries
            // the database again for this id.
            isDeleted = true;
            EntityCache.RemoveEntityForKey<EquipmentGachas>(id);
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            if (!isOriginalConShared) { con.Close(true); }
            throw e;
        }

        if (!isOriginalConShared) { con.Close(false); }
    }

    /// <summary>
    /// Preforms an UPSERT operation on the database. The Id column is used to determine insert vs update.
    /// </summary>
    public void Replace(SQLiteConnection con = null)
    {
        var isOriginalConShared = false;
        if (con == null) { con = DataBaseManager.Instance.GetConnection(); } else { isOriginalConShared = true; }

        // While a save is running, the upsert is skipped, but an owned connection is still closed
        // below.
        if (!isAlreadyInSave)
        {
            isAlreadyInSave = true;
            con.BeginTransaction();

            try
            {
                BaseEquipmentGachasPeer.DoUpsert(this, con);
                con.Commit();
            }
            catch (Exception e)
            {
                isAlreadyInSave = false;
                con.RollBack();
                if (!isOriginalConShared) { con.Close(true); }
                throw e;
            }

            isInDB = true;
            isDeleted = false;
            isModified = false;
            isAlreadyInSave = false;
        }

        if (!isOriginalConShared) { con.Close(false); }
    }

    /// <summary>
    /// Stores this object in the database.
    /// </summary>
    public void Save(SQLiteConnection con = null)
    {
        if (isDeleted) { throw new Exception("You cannot save an object that has been deleted."); }
        var isOriginalConShared = false;
        if (con == null) { con = DataBaseManager.Instance.GetConnection(); } else { isOriginalConShared = true; }

        // The flags are restored on failure, so a failed first insert leaves isInDB false and the
        // next Save inserts again.
        var wasInDB = isInDB;
        var wasModified = isModified;
        con.BeginTransaction();
        try
        {
            DoSave(con); con.Commit();
        }
        catch (Exception e)
        {
            // DoSave has no finally block, so this line is what clears the re-entry guard after a
            // failed insert or update, letting later saves write.
            isAlreadyInSave = false;
            isInDB = wasInDB;
            isModified = wasModified;
            con.RollBack();
            if (!isOriginalConShared) { con.Close(true); }
            throw e;
        }

        if (!isOriginalConShared) { con.Close(false); }
    }

    /// <summary>
    /// Stores the object in the database.
    /// </summary>
    protected void DoSave(SQLiteConnection con)
    {
        if (!isAlreadyInSave)
        {
            isAlreadyInSave = true;

            // Stored and modified runs DoUpdate, stored and unmodified writes nothing, and not
            // stored runs DoInsert.
            if (isInDB)
            {
                if (isModified)
                {
                    BaseEquipmentGachasPeer.DoUpdate(this, con);
                }
            }
            else
            {
                BaseEquipmentGachasPeer.DoInsert(this, con);
                isInDB = true;
            }

            isModified = false;
            isAlreadyInSave = false;
        }
    }

    /// <summary>
    /// Unsigned columns come from signed reads cast to ulong. The object is then stored and
    /// unmodified, so Save writes nothing until a setter changes a value.
    /// </summary>
    public void Hydrate(SQLiteQuery qr)
    {
        id = (ulong)qr.GetLongInteger("id");
        gacha_id = (ulong)qr.GetLongInteger("gacha_id");
        gacha_group = (ulong)qr.GetLongInteger("gacha_group");
        equipment_id = (ulong)qr.GetLongInteger("equipment_id");
        created_at = qr.GetLongInteger("created_at");
        updated_at = qr.GetLongInteger("updated_at");

        isInDB = true;
        isModified = false;
    }

    public override string ToString()
    {
        return string.Format(
            "id: {0}, gacha_id: {1}, gacha_group: {2}, equipment_id: {3}, created_at: {4}, updated_at: {5}",
            id, gacha_id, gacha_group, equipment_id, created_at, updated_at);
    }
}
