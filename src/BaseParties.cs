/*
 * Holds one row of the parties table as an entity and tracks its persistence state with four
 * flags. Setters mark the object modified only when a value changes, and Hydrate fills the fields
 * from a query and marks the object as stored and unmodified. Save, Replace and Delete open or
 * reuse a connection, run inside a transaction and hand the SQL to BasePartiesPeer, updating the
 * flags only after the peer call succeeds. Timestamps are kept as milliseconds since the Unix
 * epoch in UTC, and DateTime accessors convert them both ways.
 */
using System;
using System.Data;

public class BaseParties
    : IEntityBase
{
    /// <summary>
    /// isInDB picks insert or update in DoSave, and isModified lets DoSave skip unchanged rows.
    /// isDeleted blocks Save and a second Delete. isAlreadyInSave makes a nested Save or Replace on
    /// the same object write nothing while one is running.
    /// </summary>
    protected bool  isInDB;
    protected bool  isModified;
    protected bool  isDeleted;
    protected bool  isAlreadyInSave;

    protected ulong id;
    protected ulong player_id;
    protected ulong number;
    protected string name;
    protected ulong player_unit1_id;
    protected ulong player_unit2_id;
    protected ulong player_unit3_id;
    protected long  created_at;
    protected long  updated_at;

    public BaseParties()
    {

    }

    // getters
    /**
     * The id property
     */
    public ulong Id()
    {
        return this.id;
    }
    /**
     * The player_id property
     */
    public ulong PlayerId()
    {
        return this.player_id;
    }
    /**
     * The number property
     */
    public ulong Number()
    {
        return this.number;
    }
    /**
     * The name property
     */
    public string Name()
    {
        // A null name reads as an empty string, so Name() never returns null and the peer binds a
        // non-null string.
        return this.name == null ? string.Empty : this.name;
    }
    /**
     * The player_unit1_id property
     */
    public ulong PlayerUnit1Id()
    {
        return this.player_unit1_id;
    }
    /**
     * The player_unit2_id property
     */
    public ulong PlayerUnit2Id()
    {
        return this.player_unit2_id;
    }
    /**
     * The player_unit3_id property
     */
    public ulong PlayerUnit3Id()
    {
        return this.player_unit3_id;
    }
    /**
     * The created_at property
     */
    public long CreatedAt()
    {
        return this.created_at;
    }
    /**
     * The created_at property as DateTime
     */
    public DateTime CreatedAtDateTime()
    {
        // For example, created_at 86400000 gives 1970-01-02 00:00 UTC, and negative values give
        // times before 1970.
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(this.created_at);
    }

    /**
     * The updated_at property
     */
    public long UpdatedAt()
    {
        return this.updated_at;
    }
    /**
     * The updated_at property as DateTime
     */
    public DateTime UpdatedAtDateTime()
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(this.updated_at);
    }
    // end getters

    #region // setters and hydrate
    /**
     * setter for the id property
     */
    public void SetId(ulong v)
    {
        // isModified is set only when the value differs and is never cleared here. Only Hydrate,
        // DoSave and a successful Replace clear it.
        if (this.id != v)
            this.isModified = true;
        this.id = v;
    }
    /**
     * setter for the player_id property
     */
    public void SetPlayerId(ulong v)
    {
        if (this.player_id != v)
            this.isModified = true;
        this.player_id = v;
    }
    /**
     * setter for the number property
     */
    public void SetNumber(ulong v)
    {
        if (this.number != v)
            this.isModified = true;
        this.number = v;
    }
    /**
     * setter for the name property
     */
    public void SetName(string v)
    {
        // Strings compare by value, so assigning an equal string does not mark the object
        // modified. Setting "" while the field is null does, even though Name() reports both as
        // empty.
        if (this.name != v)
            this.isModified = true;
        this.name = v;
    }
    /**
     * setter for the player_unit1_id property
     */
    public void SetPlayerUnit1Id(ulong v)
    {
        if (this.player_unit1_id != v)
            this.isModified = true;
        this.player_unit1_id = v;
    }
    /**
     * setter for the player_unit2_id property
     */
    public void SetPlayerUnit2Id(ulong v)
    {
        if (this.player_unit2_id != v)
            this.isModified = true;
        this.player_unit2_id = v;
    }
    /**
     * setter for the player_unit3_id property
     */
    public void SetPlayerUnit3Id(ulong v)
    {
        if (this.player_unit3_id != v)
            this.isModified = true;
        this.player_unit3_id = v;
    }
    /**
     * setter for the created_at property
     */
    public void SetCreatedAt(long v)
    {
        if (this.created_at != v)
            this.isModified = true;
        this.created_at = v;
    }

    /**
     * setter for the created_at property using DateTime
     */
    public void SetCreatedAt(DateTime v)
    {
        // A Local value is converted to UTC first. The cast drops fractions. For example,
        // 00:00:01.5 gives 1500.
        TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        SetCreatedAt((long)span.TotalMilliseconds);
    }

    /**
     * setter for the updated_at property
     */
    public void SetUpdatedAt(long v)
    {
        if (this.updated_at != v)
            this.isModified = true;
        this.updated_at = v;
    }

    /**
     * setter for the updated_at property using DateTime
     */
    public void SetUpdatedAt(DateTime v)
    {
        // Only Local values are converted, so Utc and Unspecified values are both treated as UTC.
        // The cast truncates toward zero.
        TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        SetUpdatedAt((long)span.TotalMilliseconds);
    }
    #endregion

    #region // instance db methods
    /**
     * Deletes this instance from the database.
     *
     * @throws Exception
     */
    public void Delete(SQLiteConnection con = null)
    {
        if (this.isDeleted)
            throw new Exception("This object has already been deleted.");

        bool shouldCloseConnection = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        con.BeginTransaction();
        try
        {
            // The peer's delete runs on the connection passed here, so it shares this method's
            // transaction handling.
            BasePartiesPeer.DoDelete(this, con);
            this.isDeleted = true;
            // The cached Parties entry is dropped, so RetrieveByPK no longer returns this object
            // from the cache.
            EntityCache.RemoveEntityForKey<Parties>(this.id);
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();

            if (shouldCloseConnection)
                con.Close(true);
            throw e;
        }
        if (shouldCloseConnection)
            con.Close(false);
    }
    /**
     * Executes an update or insert depending on
     * whether the instance exists in the database already.
     * In most cases you should use the safer method
     * `replace` or `save`.
     *
     * @throws Exception
     * @see save()
     * @see replace()
     */
    public void Replace(SQLiteConnection con = null)
    {
        bool shouldCloseConnection = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        // While isAlreadyInSave is set, Replace writes nothing and only closes a connection it
        // opened itself.
        if (!this.isAlreadyInSave)
        {
            this.isAlreadyInSave = true;
            con.BeginTransaction();
            try
            {
                // The upsert writes the row whatever isInDB and isModified hold.
                BasePartiesPeer.DoUpsert(this, con);
                con.Commit();
            }
            catch (Exception e)
            {
                con.RollBack();
                // Only isAlreadyInSave is reset on failure, because the other flags have not been
                // changed yet.
                this.isAlreadyInSave = false;

                if (shouldCloseConnection)
                    con.Close(true);
                throw e;
            }
            // After success, the object counts as stored, not deleted and unmodified.
            this.isInDB = true;
            this.isDeleted = false;
            this.isModified = false;
            this.isAlreadyInSave = false;
        }
        if (shouldCloseConnection)
            con.Close(false);
    }
    /**
     * Inserts or updates the row irregardless of whether the model
     * was edited or not.
     *
     * @throws Exception
     */
    public void Save(SQLiteConnection con = null)
    {
        if (this.isDeleted)
            throw new Exception("You cannot save an object that has been deleted.");
        
        bool shouldCloseConnection = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        // DoSave changes isInDB and isModified before the commit, so their earlier values are kept
        // to restore them if the transaction fails.
        bool wasInDB = this.isInDB;
        bool wasModified = this.isModified;
        con.BeginTransaction();
        try
        {
            this.DoSave(con);
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            this.isInDB = wasInDB;
            this.isModified = wasModified;
            this.isAlreadyInSave = false;

            if (shouldCloseConnection)
                con.Close(true);
            throw e;
        }
        if (shouldCloseConnection)
            con.Close(false);
    }
    /// <summary>
    /// Inserts when the object is not yet stored, updates only when it is stored and modified, and
    /// otherwise writes nothing; every path that runs clears isModified. Example: a hydrated object
    /// with no setter calls has isInDB true and isModified false, so no SQL runs.
    /// </summary>
    protected void DoSave(SQLiteConnection con)
    {
        if (!this.isAlreadyInSave)
        {
            this.isAlreadyInSave = true;
            if (this.isInDB)
            {
                if (this.isModified)
                {
                    BasePartiesPeer.DoUpdate(this, con);
                }
            }
            else
            {
                BasePartiesPeer.DoInsert(this, con);
                // Set right after the insert so that a later DoSave takes the update path.
                this.isInDB = true;
            }
            this.isModified = false;
            this.isAlreadyInSave = false;
        }
    }
    public void Hydrate(SQLiteQuery qr)
    {
        // Unsigned columns are read as signed long and cast to ulong; the timestamps stay long.
        this.id = (ulong)qr.GetLongInteger("id");
        this.player_id = (ulong)qr.GetLongInteger("player_id");
        this.number = (ulong)qr.GetLongInteger("number");
        this.name = qr.GetString("name");
        this.player_unit1_id = (ulong)qr.GetLongInteger("player_unit1_id");
        this.player_unit2_id = (ulong)qr.GetLongInteger("player_unit2_id");
        this.player_unit3_id = (ulong)qr.GetLongInteger("player_unit3_id");
        this.created_at = qr.GetLongInteger("created_at");
        this.updated_at = qr.GetLongInteger("updated_at");
        
        // isDeleted is left unchanged here.
        this.isInDB = true;
        this.isModified = false;
    }
    #endregion // instance db methods

    public override string ToString()
    {
        // name is formatted from the field, so a null name prints as empty text.
        return string.Format("id: {0}, player_id: {1}, number: {2}, name: {3}, player_unit1_id: {4}, player_unit2_id: {5}, player_unit3_id: {6}, created_at: {7}, updated_at: {8}", id, player_id, number, name, player_unit1_id, player_unit2_id, player_unit3_id, created_at, updated_at);
    }
}
