
/// <summary>
/// Player stamp that loads its StampCategories row by category id on each call, and implements
/// IUpdatableEntity.
/// </summary>
public class PlayerStamps : BasePlayerStamps, IUpdatableEntity
{

	public StampCategories StampCategorie()
	{
		return BaseStampCategoriesPeer.RetrieveByPK(StampCategoryId());
	}

	ulong IUpdatableEntity.Id()
	{
		return this.Id();
	}

	long IUpdatableEntity.UpdatedAt()
	{
		return this.UpdatedAt();
	}

}
