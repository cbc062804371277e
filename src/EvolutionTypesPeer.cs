
public class EvolutionTypesPeer : BaseEvolutionTypesPeer
{

	/// <summary>
	/// 進化タイプを取得する
	/// </summary>
	/// <returns>The by PK.</returns>
	/// <param name="id">Unit id.</param>
	/// <param name="con">Con.</param>
	public static EvolutionTypes RetrieveByPK(ulong? id, SQLiteConnection con = null)
	{
		if (!id.HasValue) return null;

		var evolutionTypesId = id.Value;

		return BaseEvolutionTypesPeer.RetrieveByPK(evolutionTypesId, con);
	}

}
