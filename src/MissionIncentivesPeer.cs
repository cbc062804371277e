
/// <summary>
/// Resolves a mission's incentive. The id is cached in EntityCache per mission id, with
/// ulong.MaxValue meaning a miss, and on a miss it is queried from mission_incentives, taking the
/// first row returned. Only ids that are found get cached, and the row is loaded through
/// RetrieveByPK.
/// </summary>
public class MissionIncentivesPeer : BaseMissionIncentivesPeer
{
	public static MissionIncentives RetrieveByMissionId(ulong missionId, SQLiteConnection con = null)
	{
		var cacheKey = "RetrieveByMissionId_" + missionId;
		var pk = EntityCache.PrimaryKeyForKey<MissionIncentives>(cacheKey);

		if (pk == ulong.MaxValue)
		{
			bool isCon = false;
			if (con == null)
			{
				con  = DataBaseManager.Instance.GetConnection();
				isCon = true;
			}
			SQLiteQuery query = new SQLiteQuery(con, "SELECT id FROM mission_incentives WHERE mission_id = ?");
			query.Bind(missionId);

			if (query.Step())
			{
				pk = (ulong)query.GetLongInteger("id");
				EntityCache.SetPrimaryKeyForKey<MissionIncentives>(pk, cacheKey);
			}
			query.Release();
			if (isCon)
			{
				con.Close(false);
				con = null;
			}
		}
		return RetrieveByPK(pk, con);
	}
}
