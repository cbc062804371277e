/*
 * Holds one character row in protected fields with getters and setters, and persists it through
 * BaseCharactersPeer. Four flags track its state. isInDB and isModified decide whether Save
 * inserts, updates or does nothing; isDeleted blocks Save and a second Delete; isAlreadyInSave
 * stops a write that is already under way from starting again. Hydrate fills the fields from a
 * query row and marks the object as stored and unchanged. The setters flag a change only when the
 * value really differs, and timestamps are kept as milliseconds since the Unix epoch in UTC.
 */
using System;
using System.Text;
using UnityEngine;

public class BaseCharacters : IEntityBase
{
  protected bool isInDB;
  protected bool isModified;
  protected bool isDeleted;
  /// <summary>
  /// isAlreadyInSave is true only while DoSave or Replace is writing; a nested call during that
  /// time skips its write.
  /// </summary>
  protected bool isAlreadyInSave;

  protected ulong id;
  protected string name;
  protected string description;
  protected ulong gender;
  protected ulong bust_size;
  protected ulong special_skill_id;
  protected ulong weapon_id;
  protected ulong armor_id;
  protected string character_voice;
  protected ulong background_image_id;
  /// <summary>
  /// created_at and updated_at hold milliseconds since 1970-01-01 UTC, which the DateTime getters
  /// and setters assume.
  /// </summary>
  protected long created_at;
  protected long updated_at;

  //=========================================================================
  // CONSTRUCTOR
  //=========================================================================

  public BaseCharacters() { }

  //=========================================================================
  // GETTERS
  //=========================================================================

  public ulong Id()
  {
    return id;
  }

  public string Name()
  {
    // A null name is returned as an empty string; Description and CharacterVoice do the same.
    return name == null ? string.Empty : name;
  }

  public string Description()
  {
    return description == null ? string.Empty : description;
  }

  public ulong Gender()
  {
    return gender;
  }

  public ulong BustSize()
  {
    return bust_size;
  }

  public ulong SpecialSkillId()
  {
    return special_skill_id;
  }

  public ulong WeaponId()
  {
    return weapon_id;
  }

  public ulong ArmorId()
  {
    return armor_id;
  }

  public string CharacterVoice()
  {
    return character_voice == null ? string.Empty : character_voice;
  }

  public ulong BackgroundImageId()
  {
    return background_image_id;
  }

  public long CreatedAt()
  {
    return created_at;
  }

  public DateTime CreatedAtDateTime()
  {
    // For example, created_at = 86400000 gives 1970-01-02 00:00:00, and the result always has Kind
    // Utc.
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

  //=========================================================================
  // SETTERS
  //=========================================================================

  public void SetId(ulong v)
  {
    // isModified is raised only when the value differs, so setting the current value again leaves
    // an unchanged object unchanged. The setters never clear it.
    if (id != v) { isModified = true; }
    id = v;
  }

  public void SetName(string v)
  {
    // Strings are compared by value. Null and the empty string count as different even though
    // Name() returns an empty string for both.
    if (name != v) { isModified = true; }
    name = v;
  }

  public void SetDescription(string v)
  {
    if (description != v) { isModified = true; }
    description = v;
  }

  public void SetGender(ulong v)
  {
    if (gender != v) { isModified = true; }
    gender = v;
  }

  public void SetBustSize(ulong v)
  {
    if (bust_size != v) { isModified = true; }
    bust_size = v;
  }

  public void SetSpecialSkillId(ulong v)
  {
    if (special_skill_id != v) { isModified = true; }
    special_skill_id = v;
  }

  public void SetWeaponId(ulong v)
  {
    if (weapon_id != v) { isModified = true; }
    weapon_id = v;
  }

  public void SetArmorId(ulong v)
  {
    if (armor_id != v) { isModified = true; }
    armor_id = v;
  }

  public void SetCharacterVoice(string v)
  {
    if (character_voice != v) { isModified = true; }
    character_voice = v;
  }

  public void SetBackgroundImageId(ulong v)
  {
    if (background_image_id != v) { isModified = true; }
    background_image_id = v;
  }

  public void SetCreatedAt(long v)
  {
    if (created_at != v) { isModified = true; }
    created_at = v;
  }

  public void SetCreatedAt(DateTime v)
  {
    // A local-time value is converted to UTC first; an unspecified one is counted as UTC.
    // Fractions of a millisecond are truncated by the cast.
    TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    SetCreatedAt((long)ts.TotalMilliseconds);
  }

  public void SetUpdatedAt(long v)
  {
    if (updated_at != v) { isModified = true; }
    updated_at = v;
  }

  public void SetUpdatedAt(DateTime v)
  {
    // For example, a UTC value 1.5 seconds after the epoch gives 1500.
    TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    SetUpdatedAt((long)ts.TotalMilliseconds);
  }

  //=========================================================================
  // SAVE METHODS
  //=========================================================================

  public void Delete(SQLiteConnection con = null)
  {
    // A second Delete on the same object throws before any connection is opened.
    if (isDeleted) {
      throw new Exception("This object has already been deleted.");
    }

    bool dbLocallyCreated = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      dbLocallyCreated = true;
    }

    con.BeginTransaction();
    try {
      // The row is deleted first. Then, before the outer commit, the object is marked deleted and
      // its Characters cache entry for id is removed.
      BaseCharactersPeer.DoDelete(this, con);
      isDeleted = true;
      EntityCache.RemoveEntityForKey<Characters>(id);
      con.Commit();
    }
    catch (Exception e) {
      con.RollBack();
      if (dbLocallyCreated) {
        con.Close(true);
      }
      throw e;
    }

    if (dbLocallyCreated) {
      con.Close(false);
    }
  }

  public void Replace(SQLiteConnection con = null)
  {
    bool dbLocallyCreated = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      dbLocallyCreated = true;
    }

    // Replace writes the full row as an upsert whether or not anything changed. If a write is
    // already under way on this object, the call writes nothing.
    if (!isAlreadyInSave) {
      isAlreadyInSave = true;
      con.BeginTransaction();
      try {
        BaseCharactersPeer.DoUpsert(this, con);
        con.Commit();
      }
      catch (Exception e) {
        con.RollBack();
        isAlreadyInSave = false;
        if (dbLocallyCreated) {
          con.Close(true);
        }
        throw e;
      }
      // After success the object counts as stored and unchanged. isDeleted is cleared, so an
      // object removed with Delete can be written back and saved again.
      isInDB          = true;
      isDeleted       = false;
      isModified      = false;
      isAlreadyInSave = false;
    }

    if (dbLocallyCreated) {
      con.Close(false);
    }
  }

  public void Save(SQLiteConnection con = null)
  {
    if (isDeleted) {
      throw new Exception("You cannot save an object that has been deleted.");
    }

    bool dbLocallyCreated = false;
    if (con == null) {
      con = DataBaseManager.Instance.GetConnection();
      dbLocallyCreated = true;
    }

    // The flags are saved first because DoSave changes them before the commit. If the write or
    // commit fails they are restored, so the next Save retries the same insert or update.
    bool wasInDB      = isInDB;
    bool wasModified  = isModified;
    con.BeginTransaction();
    try {
      DoSave(con);
      con.Commit();
    }
    catch (Exception e) {
      con.RollBack();
      isInDB          = wasInDB;
      isModified      = wasModified;
      if (dbLocallyCreated) {
        con.Close(true);
      }
      throw e;
    }

    if (dbLocallyCreated) {
      con.Close(false);
    }
  }

  protected void DoSave(SQLiteConnection con)
  {
    // The guard makes a nested DoSave on this object do nothing during a write, and the finally
    // block clears it even when the peer call throws.
    if (!isAlreadyInSave) {
      isAlreadyInSave = true;
      try {
        // An unchanged object already in the database causes no query at all, while a new object
        // is always inserted regardless of isModified.
        if (isInDB) {
          if (isModified) {
            BaseCharactersPeer.DoUpdate(this, con);
          }
        } else {
          BaseCharactersPeer.DoInsert(this, con);
          isInDB = true;
        }
        isModified      = false;
      } finally {
        isAlreadyInSave = false;
      }
    }
  }

  //=========================================================================
  // UTILITY METHODS
  //=========================================================================

  public void Hydrate(SQLiteQuery qr)
  {
    // Columns are read by name, so the query's column order does not matter. Integer columns come
    // back as long and are cast to ulong.
    id                  = (ulong)qr.GetLongInteger("id");
    name                = qr.GetString("name");
    description         = qr.GetString("description");
    gender              = (ulong)qr.GetLongInteger("gender");
    bust_size           = (ulong)qr.GetLongInteger("bust_size");
    special_skill_id    = (ulong)qr.GetLongInteger("special_skill_id");
    weapon_id           = (ulong)qr.GetLongInteger("weapon_id");
    armor_id            = (ulong)qr.GetLongInteger("armor_id");
    character_voice     = qr.GetString("character_voice");
    background_image_id = (ulong)qr.GetLongInteger("background_image_id");
    created_at          = qr.GetLongInteger("created_at");
    updated_at          = qr.GetLongInteger("updated_at");
    // isDeleted keeps its previous value.
    isInDB            = true;
    isModified        = false;
  }

  public override string ToString()
  {
    // string.Format renders null fields as empty text, so the raw fields can be passed without the
    // null handling the getters apply.
    return string.Format(
        "id: {0}, " +
        "name: {1}, " +
        "description: {2}, " +
        "gender: {3}, " +
        "bust_size: {4}, " +
        "special_skill_id: {5}, " +
        "weapon_id: {6}, " +
        "armor_id: {7}, " +
        "character_voice: {8}, " +
        "background_image_id: {9}, " +
        "created_at: {10}, " +
        "updated_at: {11}",
      id,
      name,
      description,
      gender,
      bust_size,
      special_skill_id,
      weapon_id,
      armor_id,
      character_voice,
      background_image_id,
      created_at,
      updated_at
    );
  }
}
