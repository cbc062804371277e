/// <summary>
/// Peer type for QuestResults; it adds no members to its base class.
/// </summary>
public class QuestResultsPeer : BaseQuestResultsPeer
{
}
