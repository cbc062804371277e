/*
 * Holds one quest incentive condition: its id, its display text and whether the player has
 * achieved it, all fixed at construction.
 */
using UnityEngine;

public class QuestIncentiveInfo
{
    public ulong QuestIncentiveConditionId { get; private set; }
    public string ConditionText { get; private set; }
    public bool IsGot { get; private set; }

    public QuestIncentiveInfo(ulong questIncentiveConditionId, string conditionText, bool isGot)
    {
        QuestIncentiveConditionId = questIncentiveConditionId;
        ConditionText = conditionText;
        IsGot = isGot;
    }
}
