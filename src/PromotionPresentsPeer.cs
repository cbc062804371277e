/*
 * Looks up the present rows tied to a promotion. The matching ids, in ascending order, are cached
 * in EntityCache under a key built from the promotion id, so later calls skip the query and only
 * load entities by primary key.
 */
using System.Collections.Generic;

public class PromotionPresentsPeer : BasePromotionPresentsPeer
{
	/// <summary>
	/// 指定したプロモーションに紐づく報酬のリストを取得する
	/// </summary>
	/// <returns>The by promotion identifier.</returns>
	/// <param name="promotionId">Promotion identifier.</param>
	/// <param name="con">Con.</param>
	public static List<PromotionPresents> RetrieveByPromotionId(ulong promotionId, SQLiteConnection con = null) {
		string key = "RetrieveByPromotionId_" + promotionId;

		// A cache miss returns null. A cached empty array means there are no rows and is not
		// queried again.
		ulong[] ids = EntityCache.PrimaryKeyArrayForKey<PromotionPresents>(key);
		if (ids == null) {
			List<ulong> idsList = new List<ulong>();

			bool shouldCloseConnection = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection();
				shouldCloseConnection = true;
			}

			SQLiteQuery statement = new SQLiteQuery(con, "SELECT id FROM promotion_presents WHERE promotion_id = ? ORDER BY id ASC");

			statement.Bind(promotionId);

			while (statement.Step()) {
				idsList.Add((ulong)statement.GetLongInteger("id"));
			}
			statement.Release();

			if (shouldCloseConnection) {
				con.Close();
				// Resetting con to null stops RetrieveByPKs from being handed the connection just
				// closed.
				con = null;
			}

			ids = idsList.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<PromotionPresents>(ids, key);
		}

		return RetrieveByPKs(ids, con);
	}
}
