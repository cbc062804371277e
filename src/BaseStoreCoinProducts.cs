/*
 * Holds one store_coin_products row in memory and tracks whether it exists in the database, has
 * unsaved changes, or has been deleted. Setters raise isModified only when the new value differs.
 * DateTime overloads convert to milliseconds since the Unix epoch, the unit every timestamp field
 * uses. Hydrate fills the object from a query row and marks it stored and clean. Save then chooses
 * insert or update through BaseStoreCoinProductsPeer, Replace upserts unconditionally, and Delete
 * removes the row and the cached entity. Each persistence method can use a caller's connection or
 * open and close its own.
 */
using System;

using UnityEngine;

public class BaseStoreCoinProducts : IEntityBase
{
    /// <summary>
    /// True once the row is known to exist in the table (set by Hydrate, by an insert in DoSave, or
    /// by Replace); it decides between insert and update.
    /// </summary>
    protected bool isInDB;
    /// <summary>
    /// Set by a setter that changes a value and cleared after a save or Hydrate; DoSave skips the
    /// UPDATE while it is false.
    /// </summary>
    protected bool isModified;
    /// <summary>
    /// Set by Delete; Save and a second Delete refuse to run while it is true, and Replace clears
    /// it again.
    /// </summary>
    protected bool isDeleted;
    /// <summary>
    /// Guards DoSave and Replace against re-entering while a write for this object is already in
    /// progress.
    /// </summary>
    protected bool isAlreadyInSave;
    protected ulong id;
    protected string product_id;
    protected ulong platform;
    protected ulong quantity;
    protected ulong service_quantity;
    protected string name;
    protected string description;
    protected ulong limited_number;
    /// <summary>
    /// starts_at and ends_at may be absent and are read with GetNullableLongInteger, unlike
    /// created_at and updated_at.
    /// </summary>
    protected long? starts_at;
    protected long? ends_at;
    /// <summary>
    /// Holds the row's deleted column, read and written by Hydrate and the peer. It is separate
    /// from isDeleted, which tracks whether this object's row was removed.
    /// </summary>
    protected bool deleted;
    protected long created_at;
    protected long updated_at;

    public BaseStoreCoinProducts ()
    {
    }

    public ulong Id ()
    {
        return id;
    }

    public string ProductId ()
    {
        // A null field is reported as an empty string, so the peer binds "" rather than null for
        // it.
        return product_id == null ? string.Empty : product_id;
    }

    public ulong Platform ()
    {
        return platform;
    }

    public ulong Quantity ()
    {
        return quantity;
    }

    public ulong ServiceQuantity ()
    {
        return service_quantity;
    }

    public string Name ()
    {
        return name == null ? string.Empty : name;
    }

    public string Description ()
    {
        return description == null ? string.Empty : description;
    }

    public ulong LimitedNumber ()
    {
        return limited_number;
    }

    public long? StartsAt ()
    {
        return starts_at;
    }

    public DateTime? StartsAtDateTime ()
    {
        if (!starts_at.HasValue)
            return null;
        // Milliseconds since 1970-01-01 UTC; for example, 86400000 gives 1970-01-02 00:00 UTC. A
        // missing value stays null.
        return new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds (starts_at.Value);
    }

    public long? EndsAt ()
    {
        return ends_at;
    }

    public DateTime? EndsAtDateTime ()
    {
        if (!ends_at.HasValue)
            return null;
        return new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds (ends_at.Value);
    }

    public bool Deleted ()
    {
        return deleted;
    }

    public long CreatedAt ()
    {
        return created_at;
    }

    public DateTime CreatedAtDateTime ()
    {
        return new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds (created_at);
    }

    public long UpdatedAt ()
    {
        return updated_at;
    }

    public DateTime UpdatedAtDateTime ()
    {
        return new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds (updated_at);
    }

    public void SetId (ulong v)
    {
        // Comparing before assigning keeps an unchanged value from marking the object dirty; a
        // changed id makes the next update target the row with the new id.
        if (id != v) {
            isModified = true;
        }
        id = v;
    }

    public void SetProductId (string v)
    {
        // String != compares contents, so setting an equal string leaves isModified as it was.
        if (product_id != v) {
            isModified = true;
        }
        product_id = v;
    }

    public void SetPlatform (ulong v)
    {
        if (platform != v) {
            isModified = true;
        }
        platform = v;
    }

    public void SetQuantity (ulong v)
    {
        if (quantity != v) {
            isModified = true;
        }
        quantity = v;
    }

    public void SetServiceQuantity (ulong v)
    {
        if (service_quantity != v) {
            isModified = true;
        }
        service_quantity = v;
    }

    public void SetName (string v)
    {
        if (name != v) {
            isModified = true;
        }
        name = v;
    }

    public void SetDescription (string v)
    {
        if (description != v) {
            isModified = true;
        }
        description = v;
    }

    public void SetLimitedNumber (ulong v)
    {
        if (limited_number != v) {
            isModified = true;
        }
        limited_number = v;
    }

    public void SetStartsAt (long? v)
    {
        // Nullable comparison: null to null is no change, while null to 0 counts as a change.
        if (starts_at != v) {
            isModified = true;
        }
        starts_at = v;
    }

    /// <summary>
    /// The DateTime is subtracted from a UTC epoch after a Local value is converted to UTC.
    /// Sub-millisecond ticks are truncated by the cast to long.
    /// </summary>
    public void SetStartsAt (DateTime v)
    {
        TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        SetStartsAt ((long)ts.TotalMilliseconds);
    }

    public void SetEndsAt (long? v)
    {
        if (ends_at != v) {
            isModified = true;
        }
        ends_at = v;
    }

    public void SetEndsAt (DateTime v)
    {
        // A value whose Kind is Unspecified is used as is, that is, read as UTC; for example,
        // 1970-01-01 00:00:01 UTC stores 1000.
        TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        SetEndsAt ((long)ts.TotalMilliseconds);
    }

    public void SetDeleted (bool v)
    {
        if (deleted != v) {
            isModified = true;
        }
        deleted = v;
    }

    public void SetCreatedAt (long v)
    {
        if (created_at != v) {
            isModified = true;
        }
        created_at = v;
    }

    public void SetCreatedAt (DateTime v)
    {
        TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        SetCreatedAt ((long)ts.TotalMilliseconds);
    }

    public void SetUpdatedAt (long v)
    {
        if (updated_at != v) {
            isModified = true;
        }
        updated_at = v;
    }

    public void SetUpdatedAt (DateTime v)
    {
        TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        SetUpdatedAt ((long)ts.TotalMilliseconds);
    }

    public void Delete (SQLiteConnection con = null)
    {
        // Deleting twice throws before any connection is opened.
        if (isDeleted) {
            throw new Exception ("This object has already been deleted.");
        }
        bool is_open = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            is_open = true;
        }
        con.BeginTransaction ();
        try {
            // DoDelete receives this connection so its statement runs within the transaction begun
            // here.
            BaseStoreCoinProductsPeer.DoDelete (this, con);
            isDeleted = true;
            // Only this entity's cache entry is dropped; an id list cached by RetrieveAll is not
            // changed here.
            EntityCache.RemoveEntityForKey<StoreCoinProducts>(id);
            con.Commit ();
        } catch (Exception e) {
            con.RollBack ();
            if (is_open) {
                con.Close (true);
            }
            throw e;
        }
        if (is_open) {
            con.Close ();
        }
    }

    public void Replace (SQLiteConnection con = null)
    {
        bool is_open = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            is_open = true;
        }
        // When a save for this object is already underway, Replace writes nothing and only closes
        // an owned connection.
        if (!isAlreadyInSave) {
            isAlreadyInSave = true;
            con.BeginTransaction ();
            try {
                BaseStoreCoinProductsPeer.DoUpsert (this, con);
                con.Commit ();
            } catch (Exception e) {
                // The guard is cleared on failure so later calls are not blocked; the other flags
                // keep their old values because they are only set after the commit.
                isAlreadyInSave = false;
                con.RollBack ();
                if (is_open) {
                    con.Close (true);
                }
                throw e;
            }
            isInDB = true;
            isDeleted = false;
            isModified = false;
            isAlreadyInSave = false;
        }
        if (is_open) {
            con.Close ();
        }
    }

    public void Save (SQLiteConnection con = null)
    {
        if (isDeleted) throw new Exception ("You cannot save an object that has been deleted.");
        bool is_open = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection ();
            is_open = true;
        }
        // The flags are captured because DoSave may already have set isInDB or cleared isModified
        // before a failure; restoring them after the rollback keeps the object matching the table.
        bool wasInDB = isInDB;
        bool wasModified = isModified;
        con.BeginTransaction ();
        try {
            DoSave (con);
            con.Commit ();
        } catch (Exception e) {
            con.RollBack ();
            isInDB = wasInDB;
            isModified = wasModified;
            if (is_open) {
                con.Close (true);
            }
            throw e;
        }
        if (is_open) {
            con.Close ();
        }
    }

    protected void DoSave (SQLiteConnection con)
    {
        if (!isAlreadyInSave) {
            isAlreadyInSave = true;
            try {
                if (isInDB) {
                    // A stored but unchanged object causes no database write.
                    if (isModified)
                        BaseStoreCoinProductsPeer.DoUpdate (this, con);
                } else {
                    BaseStoreCoinProductsPeer.DoInsert (this, con);
                    isInDB = true;
                }
                // Reached on both paths, so a successful insert also leaves the object clean.
                isModified = false;
            } finally {
                // The finally block resets the guard even when the peer call throws.
                isAlreadyInSave = false;
            }
        }
    }

    public void Hydrate (SQLiteQuery qr)
    {
        id = (ulong)qr.GetLongInteger ("id");
        product_id = qr.GetString ("product_id");
        platform = (ulong)qr.GetLongInteger ("platform");
        quantity = (ulong)qr.GetLongInteger ("quantity");
        service_quantity = (ulong)qr.GetLongInteger ("service_quantity");
        name = qr.GetString ("name");
        description = qr.GetString ("description");
        limited_number = (ulong)qr.GetLongInteger ("limited_number");
        starts_at = qr.GetNullableLongInteger ("starts_at");
        ends_at = qr.GetNullableLongInteger ("ends_at");
        // Any nonzero integer reads as true.
        deleted = qr.GetInteger ("deleted") == 0 ? false : true;
        created_at = qr.GetLongInteger ("created_at");
        updated_at = qr.GetLongInteger ("updated_at");
        // Marks the object as loaded and clean, so a Save right after Hydrate writes nothing.
        isInDB = true;
        isModified = false;
    }

    public override string ToString ()
    {
        return string.Format ("id: {0}, product_id: {1}, platform: {2}, quantity: {3}, service_quantity: {4}, name: {5}, description: {6}, limited_number: {7}, starts_at: {8}, ends_at: {9}, deleted: {10}, created_at: {11}, updated_at: {12}", id, product_id, platform, quantity, service_quantity, name, description, limited_number, starts_at, ends_at, deleted, created_at, updated_at);
    }
}
