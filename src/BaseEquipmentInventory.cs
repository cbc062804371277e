/*
 * Holds one equipment_inventory row in memory and tracks its state against the database. Setters
 * raise isModified only when a value actually changes. Save runs DoSave inside a transaction,
 * which inserts a new object or updates a stored, modified one through BaseEquipmentInventoryPeer,
 * and restores the flags if the transaction fails. Replace upserts whatever the flags say, and
 * Delete removes the row and evicts the object from EntityCache. Hydrate fills the fields from a
 * query row and marks the object as stored and unmodified.
 */
using System;

public class BaseEquipmentInventory : IEntityBase
{
    /// <summary>
    /// Set by Hydrate or after a successful insert or Replace; DoSave uses it to choose between
    /// insert and update.
    /// </summary>
    protected bool isInDB;
    /// <summary>
    /// Raised only by a setter that changes a value, and cleared after a write or by Hydrate.
    /// </summary>
    protected bool isModified;
    protected bool isDeleted;
    /// <summary>
    /// Guard that makes a nested Save or Replace on the same object do nothing while a write is in
    /// progress.
    /// </summary>
    protected bool isAlreadyInSave;
    protected ulong id;
    protected ulong player_id;
    protected ulong equipment_id;
    protected bool is_protected;
    /// <summary>
    /// On a new object, level and the five skill levels start at 1 rather than 0; Hydrate
    /// overwrites them with the stored values.
    /// </summary>
    protected ulong level = 1;
    protected ulong exp;
    protected ulong attack_skill_level = 1;
    protected ulong active_skill1_level = 1;
    protected ulong active_skill2_level = 1;
    protected ulong passive_skill1_level = 1;
    protected ulong passive_skill2_level = 1;
    /// <summary>
    /// Both timestamps are milliseconds since the Unix epoch, in UTC.
    /// </summary>
    protected long created_at;
    protected long updated_at;

    public BaseEquipmentInventory()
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

    public ulong EquipmentId()
    {
        return equipment_id;
    }

    public bool IsProtected()
    {
        return is_protected;
    }

    public ulong Level()
    {
        return level;
    }

    public ulong Exp()
    {
        return exp;
    }

    public ulong AttackSkillLevel()
    {
        return attack_skill_level;
    }

    public ulong ActiveSkill1Level()
    {
        return active_skill1_level;
    }

    public ulong ActiveSkill2Level()
    {
        return active_skill2_level;
    }

    public ulong PassiveSkill1Level()
    {
        return passive_skill1_level;
    }

    public ulong PassiveSkill2Level()
    {
        return passive_skill2_level;
    }

    public long CreatedAt()
    {
        return created_at;
    }

    public DateTime CreatedAtDateTime()
    {
        // Example: a created_at of 1500 gives the epoch plus 1.5 seconds, with UTC kind.
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(created_at);
    }

    public long UpdatedAt()
    {
        return updated_at;
    }

    public DateTime UpdatedAtDateTime()
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(updated_at);
    }

    public void SetId(ulong v)
    {
        // Setting an equal value leaves the flag untouched. A change marks the object even if the
        // old value is set back later, because nothing here clears the flag except a write or
        // Hydrate.
        if (this.id != v)
            this.isModified = true;
        this.id = v;
    }

    public void SetPlayerId(ulong v)
    {
        if (this.player_id != v)
            this.isModified = true;
        this.player_id = v;
    }

    public void SetEquipmentId(ulong v)
    {
        if (this.equipment_id != v)
            this.isModified = true;
        this.equipment_id = v;
    }

    public void SetIsProtected(bool v)
    {
        if (this.is_protected != v)
            this.isModified = true;
        this.is_protected = v;
    }

    public void SetLevel(ulong v)
    {
        if (this.level != v)
            this.isModified = true;
        this.level = v;
    }

    public void SetExp(ulong v)
    {
        if (this.exp != v)
            this.isModified = true;
        this.exp = v;
    }

    public void SetAttackSkillLevel(ulong v)
    {
        if (this.attack_skill_level != v)
            this.isModified = true;
        this.attack_skill_level = v;
    }

    public void SetActiveSkill1Level(ulong v)
    {
        if (this.active_skill1_level != v)
            this.isModified = true;
        this.active_skill1_level = v;
    }

    public void SetActiveSkill2Level(ulong v)
    {
        if (this.active_skill2_level != v)
            this.isModified = true;
        this.active_skill2_level = v;
    }

    public void SetPassiveSkill1Level(ulong v)
    {
        if (this.passive_skill1_level != v)
            this.isModified = true;
        this.passive_skill1_level = v;
    }

    public void SetPassiveSkill2Level(ulong v)
    {
        if (this.passive_skill2_level != v)
            this.isModified = true;
        this.passive_skill2_level = v;
    }

    public void SetCreatedAt(long v)
    {
        if (this.created_at != v)
            this.isModified = true;
        this.created_at = v;
    }

    public void SetCreatedAt(DateTime v)
    {
        // A DateTime of Local kind is converted to UTC first; one of Unspecified kind is taken as UTC.
        // Sub-millisecond parts are dropped by the cast to long.
        TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        SetCreatedAt((long)span.TotalMilliseconds);
    }

    public void SetUpdatedAt(long v)
    {
        if (this.updated_at != v)
            this.isModified = true;
        this.updated_at = v;
    }

    public void SetUpdatedAt(DateTime v)
    {
        // Example: a UTC DateTime two seconds after the epoch stores 2000.
        TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        SetUpdatedAt((long)span.TotalMilliseconds);
    }

    /// <summary>
    /// Only this object's isDeleted flag is set and its cache entry evicted, and only once the
    /// delete has succeeded. A second call throws. The row's id must already be set.
    /// </summary>
    public void Delete(SQLiteConnection con = null)
    {
        // Checked before a connection is opened, so a repeated call fails without touching the
        // database.
        if (isDeleted)
            throw new Exception("This object has already been deleted.");

        bool wasMade = false;

        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasMade = true;
        }

        con.BeginTransaction();
        try
        {
            // DoDelete receives this same connection, so its delete runs within the transaction
            // begun just above.
            BaseEquipmentInventoryPeer.DoDelete(this, con);
            isDeleted = true;
            // Evicted under EquipmentInventory, the type the peer's cache lookups use, so
            // RetrieveByPK no longer returns this instance.
            EntityCache.RemoveEntityForKey<EquipmentInventory>(id);
            con.Commit();
        }
        catch (Exception ex)
        {
            con.RollBack();
            if (wasMade)
                con.Close(true);
            throw ex;
        }

        if (wasMade)
            con.Close();
    }

    /// <summary>
    /// Writes through the peer's INSERT OR REPLACE whatever isModified and isInDB say, even for an
    /// object marked deleted. Afterwards the object counts as stored, unmodified and not deleted.
    /// If a write on this object is already in progress, only the connection handling runs.
    /// </summary>
    public void Replace(SQLiteConnection con = null)
    {
        bool wasMade = false;

        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasMade = true;
        }

        if (!isAlreadyInSave)
        {
            this.isAlreadyInSave = true;
            con.BeginTransaction();
            try
            {
                BaseEquipmentInventoryPeer.DoUpsert(this, con);
                con.Commit();
            }
            catch (Exception ex)
            {
                con.RollBack();
                // If the upsert fails, isAlreadyInSave is cleared, so later Replace or Save calls
                // on this object write again.
                isAlreadyInSave = false;
                if (wasMade)
                    con.Close(true);
                throw ex;
            }

            isInDB = true;
            isDeleted = false;
            isModified = false;
            isAlreadyInSave = false;
        }

        if (wasMade)
            con.Close();
    }

    public void Save(SQLiteConnection con = null)
    {
        if (isDeleted)
            throw new Exception("You cannot save an object that has been deleted.");

        bool wasMade = false;

        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            wasMade = true;
        }

        // The flags are captured so that a failed transaction restores them. For example, if a new
        // object's insert runs but the commit fails, isInDB goes back to false, and the next Save
        // inserts again instead of updating a row that was rolled back.
        bool wasInDB = isInDB;
        bool wasModified = isModified;
        con.BeginTransaction();
        try
        {
            DoSave(con);
            con.Commit();
        }
        catch (Exception ex)
        {
            isAlreadyInSave = false;
            isInDB = wasInDB;
            isModified = wasModified;
            con.RollBack();
            if (wasMade)
                con.Close(true);
            throw ex;
        }

        if (wasMade)
            con.Close();
    }

    /// <summary>
    /// Runs inside the caller's transaction. A stored object that is unmodified is not written, yet
    /// isModified is cleared on both branches.
    /// </summary>
    protected void DoSave(SQLiteConnection con)
    {
        if (!isAlreadyInSave)
        {
            isAlreadyInSave = true;
            if (isInDB)
            {
                // T_OBJECT is already in the db, so just update it
                if (isModified)
                    BaseEquipmentInventoryPeer.DoUpdate(this, con);
            }
            else
            {
                // T_OBJECT wasn't in the database, so insert it.
                BaseEquipmentInventoryPeer.DoInsert(this, con);
                isInDB = true;
            }

            isModified = false;
            isAlreadyInSave = false;
        }
    }

    /// <summary>
    /// Reads every column from the current row of qr. isDeleted and isAlreadyInSave are left
    /// unchanged.
    /// </summary>
    public void Hydrate(SQLiteQuery qr)
    {
        this.id = (ulong)qr.GetLongInteger("id");
        this.player_id = (ulong)qr.GetLongInteger("player_id");
        this.equipment_id = (ulong)qr.GetLongInteger("equipment_id");
        // Any nonzero stored value counts as true.
        this.is_protected = (qr.GetInteger("is_protected") == 0 ? false : true);
        this.level = (ulong)qr.GetLongInteger("level");
        this.exp = (ulong)qr.GetLongInteger("exp");
        this.attack_skill_level = (ulong)qr.GetLongInteger("attack_skill_level");
        this.active_skill1_level = (ulong)qr.GetLongInteger("active_skill1_level");
        this.active_skill2_level = (ulong)qr.GetLongInteger("active_skill2_level");
        this.passive_skill1_level = (ulong)qr.GetLongInteger("passive_skill1_level");
        this.passive_skill2_level = (ulong)qr.GetLongInteger("passive_skill2_level");
        this.created_at = qr.GetLongInteger("created_at");
        this.updated_at = qr.GetLongInteger("updated_at");
        this.isInDB = true;
        this.isModified = false;
    }

    public override string ToString()
    {
    	// Lists the column values only; the tracking flags are not included.
    	return string.Format("id: {0}, player_id: {1}, equipment_id: {2}, is_protected: {3}, level: {4}, exp: {5}, attack_skill_level: {6}, active_skill1_level: {7}, active_skill2_level: {8}, passive_skill1_level: {9}, passive_skill2_level: {10}, created_at: {11}, updated_at: {12}", this.id, this.player_id, this.equipment_id, this.is_protected, this.level, this.exp, this.attack_skill_level, this.active_skill1_level, this.active_skill2_level, this.passive_skill1_level, this.passive_skill2_level, this.created_at, this.updated_at);
    }
}
