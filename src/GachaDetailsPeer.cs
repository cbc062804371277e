/*
 * Loads the detail rows of one gacha. Ids come from EntityCache or, on a miss, from gacha_details.
 * Rows are then fetched with RetrieveByPKs and sorted by id in ascending order, so callers get a
 * stable order.
 */
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// ガチャ詳細Peer
/// ガチャDB
/// </summary>
public class GachaDetailsPeer : BaseGachaDetailsPeer
{
	/// <summary>
	/// ガチャIDから、ガチャの詳細を取得
	/// </summary>
	/// <param name="gachaId">ガチャID</param>
	/// <returns>ガチャ詳細リスト</returns>
	public static List<GachaDetails> RetrieveByGachaId(ulong gachaId, SQLiteConnection con = null)
	{
		var cacheKey = "RetrieveByGachaId_" + gachaId.ToString();
		var pk = EntityCache.PrimaryKeyArrayForKey<GachaDetails>(cacheKey);
		if (pk == null)
		{
			var isCon = false;
			if (con == null)
			{
				con  = DataBaseManager.Instance.GetConnection();
				isCon = true;
			}

			var l = new List<ulong>();
			var query = new SQLiteQuery(con, "SELECT id FROM gacha_details WHERE gacha_id = ?;");
			query.Bind(gachaId);
			while (query.Step())
			{
				l.Add((ulong)query.GetLongInteger("id"));
			}
			query.Release();
			query = null;

			pk = l.ToArray();
			// An empty result is stored as an empty array rather than null, so the pk == null
			// check sees it as a cached result.
			EntityCache.SetPrimaryKeyArrayForKey<GachaDetails>(pk, cacheKey);

			if (isCon)
			{
				con.Close(false);
				// Setting con to null means RetrieveByPKs below receives null instead of the
				// closed connection.
				con = null;
			}
		}

		var rows = RetrieveByPKs(pk, con);

		// id順にソートする
		rows.Sort((GachaDetails a, GachaDetails b) => {
			// The id query has no ORDER BY, so the ordering is set here.
			return a.Id().CompareTo(b.Id());
		});

		return rows;
	}
}
