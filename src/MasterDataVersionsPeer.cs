
/// <summary>
/// Keeps the master data version in a single row with the fixed id 1. GetOrCreate reads that row
/// without the cache and saves a new one only when it is missing. DoUpsert writes the given version
/// into the same row.
/// </summary>
public class MasterDataVersionsPeer : BaseMasterDataVersionsPeer
{
	private const ulong ID = 1;

	public MasterDataVersionsPeer() : base()
	{
	}

	private static MasterDataVersions Get()
	{
		return MasterDataVersionsPeer.RetrieveByPKWithoutCache(ID);
	}

	private static MasterDataVersions Create(ulong version)
	{
		var entity = new MasterDataVersions(ID, version);

		entity.Save();
		return entity;
	}

	public static MasterDataVersions GetOrCreate(ulong version)
	{
		return (Get() ?? Create(version));
	}

	public static void DoUpsert(ulong version, SQLiteConnection con = null)
	{
		BaseMasterDataVersionsPeer.DoUpsert(new MasterDataVersions(ID, version), con);
	}
}
