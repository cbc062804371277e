/*
 * Carries what a finished battle's result needs: quest title, experience and gold gained, stamp
 * count, two incentive lists, drops, per-unit results, friend candidates and a first-time flag.
 * BattleResultInfo takes every value in its constructor and exposes each through a property with a
 * private setter. The values are fixed after construction, but the lists and arrays can still be
 * changed through their references.
 */
using System.Collections.Generic;

/// <summary>
/// Adds an IsFirstGet flag to a quest incentive condition; the constructor sets it together with
/// the base fields.
/// </summary>
public class BattleResultIncentiveInfo : QuestIncentiveInfo {
    public bool IsFirstGet { get; private set; }

    public BattleResultIncentiveInfo (
        ulong questIncentiveConditionId,
        string conditionText,
        bool isGot,
        bool isFirstGet) : base(questIncentiveConditionId, conditionText, isGot)
    {
        IsFirstGet = isFirstGet;
    }
}

[System.Serializable]
public class BattleResultInfo {

    public BattleResultInfo(
        string questTitle,
        ulong gotUnitExp,
        ulong gotGold,
        ulong stampCount,
        BattleResultIncentiveInfo[] incentiveInfos,
        BattleResultIncentiveInfo[] optionalIncentiveInfos,
        List<BattleResultItemInfo> dropItemInfos,
        List<EquipmentInventory> dropEquipmentInventories,
        List<BattleResultUnitInfo> unitInfos,
        List<ulong> friendCandidatePlayerIds,
        bool isFirstTime
    )
    {
        QuestTitle = questTitle;
        GotUnitExp = gotUnitExp;
        GotGold = gotGold;
        StampCount = stampCount;
        IncentiveInfos = incentiveInfos;
        OptionalIncentiveInfos = optionalIncentiveInfos;
        DropItemInfos = dropItemInfos;
        DropEquipmentInventories = dropEquipmentInventories;
        UnitInfos = unitInfos;
        FriendCandidatePlayerIds = friendCandidatePlayerIds;
        IsFirstTime = isFirstTime;
    }

    public string QuestTitle { get; private set; }
    public ulong GotUnitExp { get; private set; }
    public ulong GotGold { get; private set; }
    public ulong StampCount { get; private set; }
    public BattleResultIncentiveInfo[] IncentiveInfos { get; private set; }
    public BattleResultIncentiveInfo[] OptionalIncentiveInfos { get; private set; }
    public List<BattleResultItemInfo> DropItemInfos { get; private set; }
    public List<EquipmentInventory> DropEquipmentInventories { get; private set; }
    public List<BattleResultUnitInfo> UnitInfos { get; private set; }
    public List<ulong> FriendCandidatePlayerIds { get; private set; }
    public bool IsFirstTime { get; private set; }
}
