/*
 * Finds the chapters of one world by caching the matching ids per world id, then loading the
 * entities through RetrieveByPKs, which uses cached ones and loads the rest.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ChaptersPeer : BaseChaptersPeer
{
  public ChaptersPeer ()
  {
  }

  public static List<Chapters> RetrieveByWorldId (UInt64 worldId, SQLiteConnection con = null)
  {
    // One cached id list per world, e.g. world 3 uses the key RetrieveByWorldId_3.
    string key = "RetrieveByWorldId_" + worldId;

    UInt64[] pks = EntityCache.PrimaryKeyArrayForKey<Chapters> (key);
    if (null == pks) {
      List<UInt64> tempPks = new List<UInt64> ();
      bool useOwnConnection = false;
      if (con == null) {
        con = DataBaseManager.Instance.GetConnection ();
        useOwnConnection = true;
      }

      SQLiteQuery qr = new SQLiteQuery (con, "SELECT id FROM chapters WHERE world_id = ? ORDER BY id ASC");
      qr.Bind (worldId);
      while (qr.Step()) {
        tempPks.Add((UInt64)qr.GetLongInteger ("id"));
      }
      qr.Release ();

      if (useOwnConnection) {
        con.Close (false);
        // Cleared so that RetrieveByPKs opens its own connection.
        con = null;
      }
			
      pks = tempPks.ToArray();
      EntityCache.SetPrimaryKeyArrayForKey<Chapters> (pks, key);
    }

    return BaseChaptersPeer.RetrieveByPKs (pks, con);
  }
}
