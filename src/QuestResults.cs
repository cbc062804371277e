/// <summary>
/// Quest result record that exposes Id and UpdatedAt through IUpdatableEntity.
/// </summary>
public class QuestResults : BaseQuestResults, IUpdatableEntity
{
	#region IUpdatableEntity impl

	ulong IUpdatableEntity.Id()
	{
		return Id();
	}

	long IUpdatableEntity.UpdatedAt()
	{
		return UpdatedAt();
	}

	#endregion
}
