
/// <summary>
/// Gacha count entity exposing Id and UpdatedAt through explicit IUpdatableEntity implementations.
/// </summary>
public class PlayerGachaCounts : BasePlayerGachaCounts, IUpdatableEntity
{
	ulong IUpdatableEntity.Id()
	{
		return this.Id();
	}

	long IUpdatableEntity.UpdatedAt()
	{
		return this.UpdatedAt();
	}
}
