using System.Collections.Generic;
using System.Linq;

public class GuerrillaEventsPeer : BaseGuerrillaEventsPeer
{
	/// <summary>
	/// イベントチャプターIDから複数取得
	/// </summary>
	/// <returns>The by event chapter identifier.</returns>
	/// <param name="eventChapterId">指定Id.</param>
	/// <param name="con">con</param>
	public static List<GuerrillaEvents> RetrieveByEventChapterId(ulong eventChapterId, SQLiteConnection con = null)
	{
		// One cache entry per chapter id; an empty result is cached as an empty array.
		var cacheKey = "RetrieveByEventChapterId_" + eventChapterId;

		var pk = EntityCache.PrimaryKeyArrayForKey<GuerrillaEvents>(cacheKey);
		if (pk == null)
		{
			var l = new List<ulong>();
			var isCon = false;
			if (con == null)
			{
				con  = DataBaseManager.Instance.GetConnection();
				isCon = true;
			}
			var query = new SQLiteQuery(con, "SELECT id FROM guerrilla_events WHERE event_chapter_id = ? ORDER BY id ASC");
			query.Bind(eventChapterId);
			while (query.Step())
			{
				l.Add((ulong)query.GetLongInteger("id"));
			}
			query.Release();
			if (isCon)
			{
				con.Close(false);
				con = null;
			}

			pk = l.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<GuerrillaEvents>(pk, cacheKey);
		}
		// con is null here when it was opened and closed inside this method.
		return RetrieveByPKs(pk, con);
	}
}
