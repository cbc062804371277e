using System.Collections.Generic;
using System.Linq;

public class ItemEvolutionRequirementsPeer : BaseItemEvolutionRequirementsPeer
{

	/// <summary>
	/// アイテムの進化途中Idから条件を取得する
	/// </summary>
	/// <returns>The by source item identifier.</returns>
	/// <param name="sourceItemId">進化途中アイテムId.</param>
	/// <param name="con">Con.</param>
	public static ItemEvolutionRequirements RetrieveBySourceItemId(ulong sourceItemId, SQLiteConnection con = null)
	{
		var cacheKey = string.Format("RetrieveBySourceItemId_{0}", sourceItemId);
		var pk = EntityCache.PrimaryKeyForKey<ItemEvolutionRequirements>(cacheKey);

		// Only the first matching row is used; a miss leaves pk at ulong.MaxValue and is not
		// cached, so it is queried again.
		if (pk == ulong.MaxValue)
		{
			bool isCon = false;
			if (con == null)
			{
				con  = DataBaseManager.Instance.GetConnection();
				isCon = true;
			}
			SQLiteQuery query = new SQLiteQuery(con, "SELECT id FROM item_evolution_requirements WHERE source_item_id = ? LIMIT 1 ;");
			query.Bind(sourceItemId);
			if (query.Step())
			{
				pk = (ulong)query.GetLongInteger("id");
				EntityCache.SetPrimaryKeyForKey<ItemEvolutionRequirements>(pk, cacheKey);
			}
			query.Release();
			if (isCon)
			{
				con.Close(false);
				con = null;
			}
		}
		// con is null here when it was opened and closed inside this method.
		return RetrieveByPK(pk, con);
	}


	/// <summary>
	/// アイテムIdから条件を取得する
	/// </summary>
	/// <returns>The by item identifier.</returns>
	/// <param name="itemId">ItemId.</param>
	/// <param name="con">Con.</param>
	public static List<ItemEvolutionRequirements> RetrieveByItemId(ulong itemId, SQLiteConnection con = null)
	{
		// Cached per item id; an item with no requirements caches an empty array.
		var cacheKey = "RetrieveByItemId_" + itemId;

		var pk = EntityCache.PrimaryKeyArrayForKey<ItemEvolutionRequirements>(cacheKey);
		if (pk == null)
		{
			var l = new List<ulong>();
			var isCon = false;
			if (con == null)
			{
				con  = DataBaseManager.Instance.GetConnection();
				isCon = true;
			}
			var query = new SQLiteQuery(con, "SELECT id FROM item_evolution_requirements WHERE item_id = ? ORDER BY id ASC");
			query.Bind(itemId);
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
			EntityCache.SetPrimaryKeyArrayForKey<ItemEvolutionRequirements>(pk, cacheKey);
		}
		// con is null here when it was opened and closed inside this method.
		return RetrieveByPKs(pk, con);
	}

}
