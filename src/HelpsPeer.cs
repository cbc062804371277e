/*
 * Gets the helps of one category. Ids are cached per category id in EntityCache and queried from
 * helps on a miss. The rows are then loaded through RetrieveByPKs and sorted by ascending id.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public class HelpsPeer : BaseHelpsPeer
{
	/// <summary>
	/// help_categorie_idを条件に複数のヘルプをidで昇順ソートして戻す
	/// </summary>
	public static List<Helps> RetrieveByHelpCategorieIdOrderById(ulong helpCategorieId, SQLiteConnection con = null)
	{
		var cacheKey = "RetrieveByHelpCategorieIdOrderById_" + helpCategorieId;

		var pk = EntityCache.PrimaryKeyArrayForKey<Helps>(cacheKey);
		if (pk == null)
		{
			bool isCon = (con == null);
			if (isCon)
			{
				con  = DataBaseManager.Instance.GetConnection();
			}

			var l = new List<ulong>();
			// The query has no ORDER BY, so the sort after RetrieveByPKs supplies the order.
			var query = new SQLiteQuery(con, "SELECT id FROM helps WHERE help_category_id = ?");
			query.Bind(helpCategorieId);
			while (query.Step())
			{
				l.Add((ulong)query.GetLongInteger("id"));
			}
			query.Release();

			pk = l.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<Helps>(pk, cacheKey);

			if (isCon)
			{
				con.Close(false);
				// Resetting con to null means RetrieveByPKs below receives null instead of the
				// closed connection.
				con = null;
			}
		}

		var rows = RetrieveByPKs(pk, con);

		// id順にソートする
		rows.Sort((Helps a, Helps b) => {
			return a.Id().CompareTo(b.Id());
		});

		return rows;
	}
}
