/*
 * Fetches incentive conditions for a category and caches the matching ids in EntityCache per
 * category value. A null category returns null without touching the cache or the database.
 */
using System.Collections.Generic;

public class QuestIncentiveConditionsPeer : BaseQuestIncentiveConditionsPeer
{
    public static List<QuestIncentiveConditions> RetrieveByIncentiveCategory(ulong? incentiveCategory, SQLiteConnection con = null) {
		if (incentiveCategory == null) {
			// Callers in Quests turn this null into an empty list.
			return null;
		}
		string key = "RetrieveByIncentiveCategory_" + incentiveCategory;

		ulong[] ids = EntityCache.PrimaryKeyArrayForKey<QuestIncentiveConditions>(key);
		bool shouldCloseConnection = false;
		if (ids == null) {
			List<ulong> idsList = new List<ulong>();

			if (con == null) {
				con = DataBaseManager.Instance.GetConnection();
				shouldCloseConnection = true;
			}

			SQLiteQuery statement = new SQLiteQuery(con, "SELECT id FROM quest_incentive_conditions WHERE incentive_category = ? ORDER BY id ASC");

			statement.Bind(incentiveCategory);

			while (statement.Step()) {
				idsList.Add((ulong)statement.GetLongInteger("id"));
			}
			statement.Release();

			ids = idsList.ToArray();
			// An empty array is cached as well, so categories with no rows are not queried again.
			EntityCache.SetPrimaryKeyArrayForKey<QuestIncentiveConditions>(ids, key);
		}

		var result = RetrieveByPKs(ids, con);
		// The connection stays open until RetrieveByPKs has finished and is closed only if it was
		// opened here.
		if (shouldCloseConnection) {
			con.Close();
		}
		return result;
	}
}
