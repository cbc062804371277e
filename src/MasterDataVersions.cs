
/// <summary>
/// Version entity whose second constructor sets both id and version directly.
/// </summary>
public class MasterDataVersions : BaseMasterDataVersions
{
	public MasterDataVersions() : base()
	{
	}

	public MasterDataVersions(ulong id, ulong version) : base()
	{
		this.id = id;
		this.version = version;
	}
}
