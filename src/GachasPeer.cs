/*
 * Lists gachas whose playable_type is Playable. RetrievePlayableGachaPks resolves the ids, cached
 * under one fixed key, and RetrievePlayableGachas loads the matching rows using the same
 * connection argument.
 */
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// ガチャPeer
/// ガチャDB
/// </summary>
public class GachasPeer : BaseGachasPeer
{
	/// <summary>
	/// 現在利用できるガチャ一覧を取得する
	/// </summary>
	public static List<Gachas> RetrievePlayableGachas(SQLiteConnection con = null)
	{
		var pks = RetrievePlayableGachaPks(con);
		// When con is null, RetrieveByPKs also receives null here.
		return RetrieveByPKs(pks, con);
	}

	/// <summary>
	/// ガチャ機能で利用できるガチャのプライマリキーを取得する
	/// </summary>
	/// <param name="con"></param>
	public static ulong[] RetrievePlayableGachaPks(SQLiteConnection con = null)
	{
		var cacheKey = "RetrievePlayableGachaPks";
		var pks = EntityCache.PrimaryKeyArrayForKey<Gachas>(cacheKey);
		if (pks == null)
		{
			// Only a connection opened here is closed. A caller's connection stays open for the
			// RetrieveByPKs call that follows.
			var isConnectionOpenFromOutside = (con != null);
			var conn = con ?? DataBaseManager.Instance.GetConnection();
			var query = new SQLiteQuery(conn, "SELECT id FROM gachas WHERE playable_type = ?");
			// Binds the numeric value of PlayableType.Playable, which is 1.
			query.Bind((ulong)Gachas.Types.PlayableType.Playable);
			var l = new List<ulong>();
			while (query.Step())
			{
				l.Add((ulong)query.GetLongInteger("id"));
			}
			query.Release();
			pks = l.ToArray();
			// An empty id array is cached as well, so no match does not requery until the cache
			// entry is gone.
			EntityCache.SetPrimaryKeyArrayForKey<Gachas>(pks, cacheKey);
			if (!isConnectionOpenFromOutside)
			{
				conn.Close(false);
			}
		}
		return pks;
	}
}
