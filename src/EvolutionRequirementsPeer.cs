using System.Collections.Generic;
using System.Linq;

public class EvolutionRequirementsPeer : BaseEvolutionRequirementsPeer
{
	/// <summary>
	/// evolutionTypeIdに紐づく進化条件を取得する
	/// </summary>
	/// <returns>The by evolution type identifier.</returns>
	/// <param name="evolutionTypeId">Evolution type identifier.</param>
	public static List<EvolutionRequirements> RetrieveByEvolutionTypeId(ulong? evolutionTypeId, SQLiteConnection con = null)
	{
		// A null type id returns null rather than an empty list, so callers must check for null.
		if (!evolutionTypeId.HasValue) return null;

		// Each type id has its own cache entry; an empty match is cached as an empty array and is
		// not queried again.
		var cacheKey = "RetrieveByEvolutionTypeId_" + evolutionTypeId;

		var pk = EntityCache.PrimaryKeyArrayForKey<EvolutionRequirements>(cacheKey);
		if (pk == null)
		{
			var l = new List<ulong>();
			var isCon = false;
			if (con == null)
			{
				con  = DataBaseManager.Instance.GetConnection();
				isCon = true;
			}
			var query = new SQLiteQuery(con, "SELECT id FROM evolution_requirements WHERE evolution_type_id = ? ORDER BY id ASC");
			query.Bind(evolutionTypeId);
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
			EntityCache.SetPrimaryKeyArrayForKey<EvolutionRequirements>(pk, cacheKey);
		}
		// con is null here when it was opened and closed inside this method.
		return RetrieveByPKs(pk, con);
	}

}
