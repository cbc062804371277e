/*
 * Holds one enemy_units row in memory and writes it back through BaseEnemyUnitsPeer. Getters and
 * setters wrap the columns, and each setter marks the object modified only when the new value
 * differs from the stored one. Hydrate fills the fields from a query row and marks the object as
 * already stored. Save then picks DoUpdate, DoInsert or no write at all from the isInDB and
 * isModified flags, while Replace upserts regardless of them. Delete removes the row and its
 * EntityCache entry. Each write runs in a transaction on either a caller's connection, which it
 * leaves open, or one taken from DataBaseManager, which it closes itself.
 */
using System.Collections; using System.Collections.Generic; using System;

/// <summary>
/// A base domain object.
/// </summary>
public class BaseEnemyUnits : IEntityBase
{
    #region Private variables
    /// <summary>
    /// True once the row is known to exist. Hydrate, a successful insert in DoSave and a successful
    /// Replace set it, and Save uses it to choose between insert and update.
    /// </summary>
    protected bool isInDB;
    /// <summary>
    /// Set by any setter that changes a value and cleared after each successful write. When isInDB
    /// is true and this is false, DoSave issues no SQL.
    /// </summary>
    protected bool isModified;
    /// <summary>
    /// Set by Delete. Save and Delete both throw while it is true, and only a successful Replace
    /// clears it again.
    /// </summary>
    protected bool isDeleted;
    /// <summary>
    /// Guards DoSave and Replace against re-entry; both clear it on every exit, also after a thrown
    /// exception, so later saves still write.
    /// </summary>
    protected bool isAlreadyInSave;
    /// <summary>
    /// Primary key. It is bound in every insert, update and delete, and it is the key under which
    /// EntityCache holds this object.
    /// </summary>
    protected ulong id;
    protected ulong enemy_id;
    protected ulong gambit_category;
    /// <summary>
    /// Starts at 1 for objects built in code; Hydrate overwrites it with the stored value.
    /// </summary>
    protected ulong level = 1;
    protected ulong hp;
    protected ulong attack;
    protected ulong defense;
    protected ulong magic_attack;
    protected ulong magic_defense;
    protected ulong dexterity;
    protected ulong critical;
    protected ulong agility;
    protected long element_fire;
    protected long element_water;
    protected long element_wood;
    protected long element_light;
    protected long element_dark;
    protected ulong drop_gold;
    protected ulong drop_character_exp;
    protected ulong max_cumulative_hate;
    protected ulong max_volatile_hate;
    protected string memo;
    protected long created_at;
    protected long updated_at;
    #endregion

    public ulong Id() { return id; }
    public ulong EnemyId() { return enemy_id; }
    public ulong GambitCategory() { return gambit_category; }
    public ulong Level() { return level; }
    public ulong Hp() { return hp; }
    public ulong Attack() { return attack; }
    public ulong Defense() { return defense; }
    public ulong MagicAttack() { return magic_attack; }
    public ulong MagicDefense() { return magic_defense; }
    public ulong Dexterity() { return dexterity; }
    public ulong Critical() { return critical; }
    public ulong Agility() { return agility; }
    public long ElementFire() { return element_fire; }
    public long ElementWater() { return element_water; }
    public long ElementWood() { return element_wood; }
    public long ElementLight() { return element_light; }
    public long ElementDark() { return element_dark; }
    public ulong DropGold() { return drop_gold; }
    public ulong DropCharacterExp() { return drop_character_exp; }
    public ulong MaxCumulativeHate() { return max_cumulative_hate; }
    public ulong MaxVolatileHate() { return max_volatile_hate; }
    /// <summary>
    /// A null memo reads as an empty string, so inserts and updates bind an empty string rather
    /// than null for this column.
    /// </summary>
    public string Memo() { return memo != null ? memo : string.Empty; }
    public long CreatedAt() { return created_at; }
    /// <summary>
    /// created_at holds milliseconds since the Unix epoch in UTC; for example, 86400000 gives
    /// 1970-01-02 00:00 UTC.
    /// </summary>
    public DateTime CreatedAtDateTime() { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(created_at); }
    public long UpdatedAt() { return updated_at; }
    public DateTime UpdatedAtDateTime() { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(updated_at); }
    /// <summary>
    /// Setters only ever raise isModified, never clear it. Writing back the same value, such as
    /// SetLevel(1) on a level already 1, leaves the flag as it was.
    /// </summary>
    public void SetId(ulong v) { if (id != v) { isModified = true; } id = v; }
    public void SetEnemyId(ulong v) { if (enemy_id != v) { isModified = true; } enemy_id = v; }
    public void SetGambitCategory(ulong v) { if (gambit_category != v) { isModified = true; } gambit_category = v; }
    public void SetLevel(ulong v) { if (level != v) { isModified = true; } level = v; }
    public void SetHp(ulong v) { if (hp != v) { isModified = true; } hp = v; }
    public void SetAttack(ulong v) { if (attack != v) { isModified = true; } attack = v; }
    public void SetDefense(ulong v) { if (defense != v) { isModified = true; } defense = v; }
    public void SetMagicAttack(ulong v) { if (magic_attack != v) { isModified = true; } magic_attack = v; }
    public void SetMagicDefense(ulong v) { if (magic_defense != v) { isModified = true; } magic_defense = v; }
    public void SetDexterity(ulong v) { if (dexterity != v) { isModified = true; } dexterity = v; }
    public void SetCritical(ulong v) { if (critical != v) { isModified = true; } critical = v; }
    public void SetAgility(ulong v) { if (agility != v) { isModified = true; } agility = v; }
    public void SetElementFire(long v) { if (element_fire != v) { isModified = true; } element_fire = v; }
    public void SetElementWater(long v) { if (element_water != v) { isModified = true; } element_water = v; }
    public void SetElementWood(long v) { if (element_wood != v) { isModified = true; } element_wood = v; }
    public void SetElementLight(long v) { if (element_light != v) { isModified = true; } element_light = v; }
    public void SetElementDark(long v) { if (element_dark != v) { isModified = true; } element_dark = v; }
    public void SetDropGold(ulong v) { if (drop_gold != v) { isModified = true; } drop_gold = v; }
    public void SetDropCharacterExp(ulong v) { if (drop_character_exp != v) { isModified = true; } drop_character_exp = v; }
    public void SetMaxCumulativeHate(ulong v) { if (max_cumulative_hate != v) { isModified = true; } max_cumulative_hate = v; }
    public void SetMaxVolatileHate(ulong v) { if (max_volatile_hate != v) { isModified = true; } max_volatile_hate = v; }
    public void SetMemo(string v) { if (memo != v) { isModified = true; } memo = v; }
    public void SetCreatedAt(long v) { if (created_at != v) { isModified = true; } created_at = v; }
    /// <summary>
    /// A DateTime of Local kind is converted to UTC first, one of Unspecified kind is taken as UTC,
    /// and fractional milliseconds are truncated by the cast.
    /// </summary>
    public void SetCreatedAt(DateTime v) { var ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); SetCreatedAt((long)ts.TotalMilliseconds); }
    public void SetUpdatedAt(long v) { if (updated_at != v) { isModified = true; } updated_at = v; }
    /// <summary>
    /// Uses the same epoch conversion as the created_at overload, then goes through
    /// SetUpdatedAt(long) so the change check still decides isModified.
    /// </summary>
    public void SetUpdatedAt(DateTime v) { var ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); SetUpdatedAt((long)ts.TotalMilliseconds); }

    /// <summary>
    /// Deletes this object from the database.
    /// </summary>
    public void Delete(SQLiteConnection con = null)
    {
        // Throws before a connection is taken, so a second Delete on the same object touches
        // neither the database nor the cache.
        if (isDeleted) throw new Exception("This object has already been deleted.");
        var isOriginalConShared = false;
        // A caller-supplied connection counts as shared: this method commits or rolls back its own
        // transaction but leaves closing the connection to the caller.
        if (con == null) { con = DataBaseManager.Instance.GetConnection(); } else { isOriginalConShared = true; }
        con.BeginTransaction();

        try
        {
            BaseEnemyUnitsPeer.DoDelete(this, con);
            // The flag and the cache removal follow the row delete, so a throwing DoDelete leaves
            // both untouched. Once the entry is removed, RetrieveByPK goes back to the database
            // for this id.
            isDeleted = true;
            EntityCache.RemoveEntityForKey<EnemyUnits>(id);
            con.Commit();
        }
        catch (Exception e)
        {
            // Rollback comes before closing. An owned connection is closed with true on this error
            // path and with false after success.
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

        // If a save is already running on this object, the upsert is skipped, but a connection
        // taken above is still closed at the end.
        if (!isAlreadyInSave)
        {
            isAlreadyInSave = true;
            con.BeginTransaction();

            try
            {
                BaseEnemyUnitsPeer.DoUpsert(this, con);
                con.Commit();
            }
            catch (Exception e)
            {
                isAlreadyInSave = false;
                con.RollBack();
                if (!isOriginalConShared) { con.Close(true); }
                throw e;
            }

            // These flags are updated only after a successful commit; on failure only
            // isAlreadyInSave is cleared and the others keep their previous values.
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

        // The flags are captured before the write and restored if DoSave or Commit throws. As a
        // result, a failed first insert leaves isInDB false and the next Save attempts the insert
        // again.
        var wasInDB = isInDB;
        var wasModified = isModified;
        con.BeginTransaction();
        try
        {
            DoSave(con); con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            isInDB = wasInDB;
            isModified = wasModified;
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
        // There are three outcomes: stored and modified runs DoUpdate, stored and unmodified
        // writes nothing, and not stored runs DoInsert. All three end with isModified false.
        if (!isAlreadyInSave)
        {
            isAlreadyInSave = true;
            try
            {

            if (isInDB)
            {
                if (isModified)
                {
                    BaseEnemyUnitsPeer.DoUpdate(this, con);
                }
            }
            else
            {
                BaseEnemyUnitsPeer.DoInsert(this, con);
                // Set only after DoInsert returns, so a throwing insert leaves the object
                // unstored.
                isInDB = true;
            }

            isModified = false;
            }
            finally
            {
                isAlreadyInSave = false;
            }
        }
    }

    /// <summary>
    /// Reads the current row of qr. Unsigned fields come from signed 64-bit reads cast to ulong, so
    /// a stored -1 becomes 18446744073709551615, while the element columns keep their sign.
    /// </summary>
    public void Hydrate(SQLiteQuery qr)
    {
        id = (ulong)qr.GetLongInteger("id");
        enemy_id = (ulong)qr.GetLongInteger("enemy_id");
        gambit_category = (ulong)qr.GetLongInteger("gambit_category");
        level = (ulong)qr.GetLongInteger("level");
        hp = (ulong)qr.GetLongInteger("hp");
        attack = (ulong)qr.GetLongInteger("attack");
        defense = (ulong)qr.GetLongInteger("defense");
        magic_attack = (ulong)qr.GetLongInteger("magic_attack");
        magic_defense = (ulong)qr.GetLongInteger("magic_defense");
        dexterity = (ulong)qr.GetLongInteger("dexterity");
        critical = (ulong)qr.GetLongInteger("critical");
        agility = (ulong)qr.GetLongInteger("agility");
        element_fire = qr.GetLongInteger("element_fire");
        element_water = qr.GetLongInteger("element_water");
        element_wood = qr.GetLongInteger("element_wood");
        element_light = qr.GetLongInteger("element_light");
        element_dark = qr.GetLongInteger("element_dark");
        drop_gold = (ulong)qr.GetLongInteger("drop_gold");
        drop_character_exp = (ulong)qr.GetLongInteger("drop_character_exp");
        max_cumulative_hate = (ulong)qr.GetLongInteger("max_cumulative_hate");
        max_volatile_hate = (ulong)qr.GetLongInteger("max_volatile_hate");
        memo = qr.GetString("memo");
        created_at = qr.GetLongInteger("created_at");
        updated_at = qr.GetLongInteger("updated_at");

        // Marking the object stored and unmodified means a later Save writes nothing until a
        // setter changes a value. isDeleted is not touched here.
        isInDB = true;
        isModified = false;
    }

    public override string ToString()
    {
        // Lists all 24 columns in declaration order; a null memo prints as empty text.
        return string.Format(
            "id: {0}, enemy_id: {1}, gambit_category: {2}, level: {3}, hp: {4}, attack: {5}, defense: {6}, magic_attack: {7}, magic_defense: {8}, dexterity: {9}, critical: {10}, agility: {11}, element_fire: {12}, element_water: {13}, element_wood: {14}, element_light: {15}, element_dark: {16}, drop_gold: {17}, drop_character_exp: {18}, max_cumulative_hate: {19}, max_volatile_hate: {20}, memo: {21}, created_at: {22}, updated_at: {23}",
            id, enemy_id, gambit_category, level, hp, attack, defense, magic_attack, magic_defense, dexterity, critical, agility, element_fire, element_water, element_wood, element_light, element_dark, drop_gold, drop_character_exp, max_cumulative_hate, max_volatile_hate, memo, created_at, updated_at);
    }
}
