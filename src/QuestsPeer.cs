/*
 * Looks up quests per chapter in ascending id order and caches the ids in EntityCache per chapter
 * id. It also adds a RetrieveByPK overload that takes the id as a string.
 */
using System;
using System.Collections.Generic;

public class QuestsPeer : BaseQuestsPeer
{
	public static List<Quests> RetrieveByChapterId(ulong chapterId, SQLiteConnection con = null)
	{
		string key = "RetrieveByChapterId_" + chapterId;

        ulong[] ids = EntityCache.PrimaryKeyArrayForKey<Quests>(key);
        if (ids == null)
        {
			List<ulong> idsList = new List<ulong>();
			
			bool shouldCloseConnection = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection();
				shouldCloseConnection = true;
			}
			
			SQLiteQuery statement = new SQLiteQuery (con, "SELECT id FROM quests WHERE chapter_id = ? ORDER BY id ASC");
			
			statement.Bind (chapterId);
			
			while (statement.Step ()) {
				idsList.Add ((ulong)statement.GetLongInteger ("id"));
			}
			statement.Release ();
			
			if (shouldCloseConnection) {
				con.Close();
				// Resetting con to null stops RetrieveByPKs from being handed the connection just
				// closed.
				con = null;
			}
			
			ids = idsList.ToArray();
            EntityCache.SetPrimaryKeyArrayForKey<Quests>(ids, key);
        }

        return RetrieveByPKs(ids, con);
	}

	public static Quests RetrieveByPK(string idStr, SQLiteConnection con = null)
	{
		try
		{
			// A non-numeric, negative or overflowing string makes Convert.ToUInt64 throw, and the
			// catch turns that into null. A null string converts to 0. Exceptions from
			// RetrieveByPK are also swallowed into null.
			return RetrieveByPK(Convert.ToUInt64(idStr), con);
		}
		catch (Exception)
		{
			return null;
		}
	}
}
