/*
 * Fetches gacha features whose starts_at to ends_at range covers the given millisecond timestamp.
 * Full rows are read on every call, with no EntityCache.
 */
using System.Collections.Generic;

/// <summary>
/// ガチャ機能のPeer
/// </summary>
public class GachaFeaturesPeer : BaseGachaFeaturesPeer
{
	/// <summary>
	/// 引数のタイムスタンプ以内の開放されているガチャ機能を取得する
	/// </summary>
	public static List<GachaFeatures> RetrieveActiveFeaturesByTime(ulong unixtimeMilliSec, SQLiteConnection con = null)
	{
		var isCon = false;

		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isCon = true;
		}

		// BETWEEN is inclusive, so a timestamp equal to starts_at or ends_at still matches.
		var query = new SQLiteQuery(con, "SELECT * FROM gacha_features WHERE ? BETWEEN starts_at AND ends_at;");
		query.Bind(unixtimeMilliSec);
		var rows = FetchAll(query);
		query.Release();

		if (isCon)
		{
			con.Close(false);
		}

		return rows;
	}
}
