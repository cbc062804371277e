/// <summary>
/// Incentive condition record that exposes ConditionType through GetConditionType.
/// </summary>
public class QuestIncentiveConditions : BaseQuestIncentiveConditions
{
	public ulong GetConditionType()
	{
		return ConditionType();
	}
}
