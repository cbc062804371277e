/*
 * Carries one quest's display data as public serializable fields: identity, title, rank, status
 * flags, normal and optional incentive lists, quest type and join condition text. The only logic
 * counts achieved incentives.
 */
using System;
using System.Linq;

[Serializable]
public class QuestInfo
{
    public ulong id;
    public string title;
    public string rank;
    public bool isNew;
    public bool isClear;
    public bool isComplete;
    public bool hasStamp;
    public QuestIncentiveInfo[] incentiveInfos;
    public QuestIncentiveInfo[] optionalIncentiveInfos;
    public Quests.QuestType questType;
    public string joinConditionText;

    public QuestInfo(ulong id, string title, string rank, bool isNew, bool isClear, bool isComplete, bool hasStamp, QuestIncentiveInfo[] incentiveInfos, QuestIncentiveInfo[] optionalIncentiveInfos, Quests.QuestType questType, string joinConditionText)
    {
        this.id = id;
        this.title = title;
        this.rank = rank;
        this.isNew = isNew;
        this.isClear = isClear;
        this.isComplete = isComplete;
        this.hasStamp = hasStamp;
        this.incentiveInfos = incentiveInfos;
        this.optionalIncentiveInfos = optionalIncentiveInfos;
        this.questType = questType;
        this.joinConditionText = joinConditionText;
    }

    public int ClearedIncentiveConditionCount
    {
        get
        {
            // Joins the normal and optional lists and counts the entries with IsGot set. For
            // example, two of three normal plus one of two optional gives three. A null list in
            // either field throws.
            return incentiveInfos.Concat(optionalIncentiveInfos).Count(incentiveInfo => incentiveInfo.IsGot);
        }
    }
}
