/*
 * Finds one character's equipment entries by caching the matching ids per character id and loading
 * the entities through RetrieveByPKs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CharacterEquipmentsPeer : BaseCharacterEquipmentsPeer
{
  public CharacterEquipmentsPeer ()
  {
  }

  public static List<CharacterEquipments> RetrieveByCharacterId (UInt64 characterId, SQLiteConnection con = null)
  {
    // The format string has no placeholders, so the key is the plain concatenation, e.g.
    // RetrieveByCharacterId_42.
    string key = string.Format("RetrieveByCharacterId_" + characterId);

    UInt64[] pks = EntityCache.PrimaryKeyArrayForKey<CharacterEquipments> (key);
    if (null == pks) {
      List<UInt64> tempPks = new List<UInt64> ();
      bool useOwnConnection = false;
      if (con == null) {
        con = DataBaseManager.Instance.GetConnection ();
        useOwnConnection = true;
      }

      SQLiteQuery qr = new SQLiteQuery (con, "SELECT id FROM character_equipments WHERE character_id = ? ORDER BY id ASC");
      qr.Bind (characterId);
      while (qr.Step()) {
        tempPks.Add((UInt64)qr.GetLongInteger ("id"));
      }
      qr.Release ();

      if (useOwnConnection) {
        con.Close (false);
        con = null;
      }
			
      pks = tempPks.ToArray();
      EntityCache.SetPrimaryKeyArrayForKey<CharacterEquipments> (pks, key);
    }

    // Cached entities come first in the result, so it may not keep the ascending id order of the
    // query.
    return BaseCharacterEquipmentsPeer.RetrieveByPKs (pks, con);
  }

}
