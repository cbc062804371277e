/*
 * Finds the stamp incentive ids for a quest and caches them in EntityCache per quest id. It
 * returns either the raw ids or the loaded entities sorted by id.
 */
using System;
using System.Collections.Generic;

public class QuestStampIncentivesPeer : BaseQuestStampIncentivesPeer
{
	public static ulong[] GetPrimaryKeysByQuestId(ulong questId, SQLiteConnection con = null)
	{
		string key = "GetPrimaryKeysByQuestId_" + questId;
		
		ulong[] ids = EntityCache.PrimaryKeyArrayForKey<QuestStampIncentives>(key);
		if (ids == null) {
			// A connection passed in by the caller is used and left open; only one opened here is
			// closed, after caching.
			SQLiteConnection connection = con;
			if (connection == null) {
				connection = DataBaseManager.Instance.GetConnection();
			}
			
			List<ulong> idsList = new List<ulong>();
			
			// This query has no ORDER BY, so the id order is not fixed here;
			// RetrieveByQuestIdOrderById sorts afterwards.
			SQLiteQuery statement = new SQLiteQuery(connection, "SELECT id FROM quest_stamp_incentives WHERE quest_id = ?");
			
			statement.Bind(questId);
			
			while (statement.Step()) {
				idsList.Add((ulong)statement.GetLongInteger("id"));
			}
			statement.Release();
			
			ids = idsList.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<QuestStampIncentives>(ids, key);

			if (con == null) {
				connection.Close();
			}
        }
		
		// Returns an empty array when the quest has no stamp incentives.
		return ids;
	}

    /// <summary>
    /// id順で取得
    /// </summary>
    public static List<QuestStampIncentives> RetrieveByQuestIdOrderById(ulong questId, SQLiteConnection con = null)
    {
        var pks = GetPrimaryKeysByQuestId(questId, con);
        var models = RetrieveByPKs(pks, con);
        // Sorts by Id in ascending order, because the id query does not order its rows.
        models.Sort((a, b) =>
        {
            return a.Id().CompareTo(b.Id());
        });

        return models;
    }
}
