
public class PlayerRanksPeer : BasePlayerRanksPeer
{
	/// <summary>
	/// 指定ランクを取得
	/// </summary>
	/// <returns>指定ランク.</returns>
	/// <param name="rank">ランク</param>
	/// <param name="con">サーバーコネクション</param>
	public static PlayerRanks RetrieveByRank(ulong rank, SQLiteConnection con = null)
	{
		// One cache entry per rank; a rank with no row is not cached and is queried again on every
		// call.
		var cacheKey = string.Format("RetrieveByRank_{0}", rank);
		var pk = EntityCache.PrimaryKeyForKey<PlayerRanks>(cacheKey);

		if (pk == ulong.MaxValue)
		{
			bool isCon = false;
			if (con == null)
			{
				con  = DataBaseManager.Instance.GetConnection();
				isCon = true;
			}
			SQLiteQuery query = new SQLiteQuery(con, "SELECT id FROM player_ranks WHERE rank = ? LIMIT 1 ;");
			query.Bind(rank);
			if (query.Step())
			{
				pk = (ulong)query.GetLongInteger("id");
				EntityCache.SetPrimaryKeyForKey<PlayerRanks>(pk, cacheKey);
			}
			query.Release();
			if (isCon)
			{
				con.Close(false);
				con = null;
			}
		}
		// con is null here when it was opened inside this method.
		return RetrieveByPK(pk, con);
	}
}
