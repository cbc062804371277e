/// <summary>
/// Defines the numeric codes the game uses for announcements, the BP-prefixed room and battle
/// messages with their states, results and errors, server error codes, filters, equipment, items,
/// layers and animation names. Every member has an explicit value, so a cast or stored number
/// matches by that value, not by declaration order. A value that falls in a gap between members has
/// no name. ApplicationStatus and ErrorCode have ulong as their underlying type, and every other
/// enum here uses int.
/// </summary>
public enum AnnouncementsBadgeType : int
{
    None = 0,
    New = 1,
    Update = 2,
}

public enum AnnouncementsType : int
{
    Home = 0,
    Multi = 1,
    Detail = 2,
    List = 3,
}

public enum ApplicationStatus : ulong
{
    Default = 0ul,
    InService = 1ul,
    EndService = 2ul,
    InRefund = 3ul,
    EndRefund = 4ul,
}

public enum BPBattleStateChangedType : int
{
    ChantStartOfSkill = 1,
    ImpositionOfSkill = 2,
    RecoveryStatusAilment = 3,
    ImpositionOfSpecialSkill = 4,
    ImpositionOfUltimateSpecialSkill = 5,
    DagameStatusAilment = 6,
    // BattleCtrl reads these two as the recovery (parameters taken) and the skill imposition it handles
    RecoverSSP = RecoveryStatusAilment,
    WithinAttackRange = ImpositionOfSkill,
}

public enum BPCompletedStatus : int
{
    AllCount = 0,
    CurrentCount = 1,
    Progress = 2,
    Completed = 3,
    RoomLobbyNotReady = 4,
    RoomLobbyAllReady = 5,
    RoomLobbyModifiedParty = 6,
}

public enum BPContinueBonusType : int
{
    None = 0,
    HPUP = 1,
    AttackUP = 2,
    DefenseUP = 3,
    MagicAttackUP = 4,
    MagicDefenseUP = 5,
}

public enum BPDumpedBattleStatusType : int
{
    None = 0,
    WaveBeforeStartOrBetween = 1,
    RunningWave = 2,
    ContinueWaiting = 3,
    Paused = 4,
    EndAlready = 5,
    /// <summary>
    /// BeforeStart sits apart at 99, so a numeric comparison such as greater than RunningWave also
    /// matches it.
    /// </summary>
    BeforeStart = 99,
}

public enum BPErrorCodeType : int
{
    Unknown = 0,
    /// <summary>
    /// The codes are grouped by thousands: 1001 is for starting a battle, and the 2000s are for the
    /// continue flow.
    /// </summary>
    StartBattleFailed = 1001,
    CannotContinue = 2001,
    ContinueFailed = 2002,
    AlreadyContinued = 2003,
    ContinueExpired = 2004,
    InvalidContinuePlayer = 2005,
    ContinueBattleFailed = 2010,
}

public enum BPMsgType : int
{
    /// <summary>
    /// Room messages use 1 to 8, chat and emoticons use 11 and 12, and battle messages use 21 to
    /// 43. Maintenance and Error take 254 and 255, so every value fits in one byte.
    /// </summary>
    JoinedRoom = 1,
    LeftRoom = 2,
    Disconnect = 3,
    ReopenRoom = 4,
    ReopenedRoom = 5,
    ChangedRoomInfo = 6,
    GetRoomStatus = 7,
    RoomStatus = 8,
    Chat = 11,
    Emoticon = 12,
    StartBattle = 21,
    StartedBattle = 22,
    StartWave = 23,
    StartedWave = 24,
    UseSkill = 25,
    BattleStateChanged = 26,
    EndWave = 27,
    BattleResult = 28,
    SetTarget = 29,
    Ready = 30,
    Completed = 31,
    SPSkillInvoked = 32,
    UseSPSkill = 33,
    SkillChainExpired = 34,
    ReplyContinue = 35,
    RepliedContinue = 36,
    SelectContinueBonus = 37,
    Continued = 38,
    DumpBattle = 39,
    DumpedBattle = 40,
    Retire = 41,
    Retired = 42,
    UseSkillResult = 43,
    Maintenance = 254,
    Error = 255,
}

/// <summary>
/// BPSPSkillInvoked.type; the values are those of BPBattleStateChangedType that IsSpecialSkillInvoke
/// and IsUltemaBreakInvoke test.
/// </summary>
public enum BPSPSkillType : int
{
    Skill = 4,
    UltimateBreak = 5,
}

public enum BPUnitEffectStatus : int
{
    None = 0,
    High = 1,
    Highest = 2,
    Low = 3,
    Lowest = 4,
}

public enum BPUnitEffectType : int
{
    Attack = 1,
    Defense = 2,
    MagicAttack = 3,
    MagicDefense = 4,
    Dexterity = 5,
    Evasion = 6,
    Critical = 7,
    MaxHP = 8,
    FireAspect = 9,
    WaterAspect = 10,
    WoodAspect = 11,
    LightAspect = 12,
    DarkAspect = 13,
    DamageLimit = 14,
    Poison = 15,
    DeadlyPoison = 16,
    Paralysis = 17,
    PoisonResistant = 18,
    DeadlyPoisonResistant = 19,
    ParalysisResistant = 20,
    /// <summary>
    /// No member has the value 21, so there is a gap between ParalysisResistant and Regen.
    /// </summary>
    Regen = 22,
}

public enum BPValueFlagType : int
{
    /// <summary>
    /// Except for Miss, each value is a separate bit (1, 2, 4, 16, 32), so one result can carry
    /// several of them. For example, Damage | Critical | WeakAttr is 49. Miss is the value with no
    /// bit set, and 8 has no member.
    /// </summary>
    Miss = 0,
    Damage = 1,
    Recovery = 2,
    StatusChange = 4,
    Critical = 16,
    WeakAttr = 32,
}

public enum BadgeType : int
{
    None = 0,
    New = 1,
    Clear = 2,
}

public enum BgmType : int
{
    BgmTheme = 1,
    /// <summary>
    /// The values 2, 4 and 9 have no member.
    /// </summary>
    BgmMyPage = 3,
    BgmQuest = 5,
    BgmBattle = 6,
    BgmBoss = 7,
    BgmWin = 8,
    BgmLose = 10,
}

public enum BustSizeType : int
{
    None = 0,
    Small = 1,
    Large = 2,
}

public enum DropItemType : int
{
    None = 0,
    Gold = 1,
    TreasureBox = 2,
    Item = 3,
}

public enum ElementType : int
{
    Unknown = 0,
    Fire = 1,
    Water = 2,
    Wood = 3,
    Light = 4,
    Dark = 5,
    /// <summary>
    /// Empty is far outside the 1 to 5 element range, so it cannot be confused with a real element
    /// or with Unknown.
    /// </summary>
    Empty = 9999,
}

public enum EnemyType : int
{
    Unknown = 0,
    Normal = 1,
    Boss = 2,
    Rare = 3,
}

public enum EquipmentCategoryType : int
{
    None = 0,
    Dagger = 1,
    Sword = 2,
    Sword_shield = 3,
    Sword_both = 4,
    Ax = 5,
    Spear = 6,
    Bow = 7,
    Magic_black = 8,
    Magic_white = 9,
    Magic_tool_black = 10,
    Magic_tool_white = 11,
    Knuckle = 12,
    /// <summary>
    /// Weapons use 1 to 12 and armor uses the 100s. Accessory is 200 and is declared before the
    /// armor members, which does not change any value.
    /// </summary>
    Accessory = 200,
    ManArmor = 101,
    WomanArmor = 102,
}

public enum ErrorCode : ulong
{
    /// <summary>
    /// The codes rise in steps of 1000 per group, and related codes within a group differ by 100 or
    /// 10. For example, 12000 and 12010 are both clan membership codes, and 12100 and 12110 are
    /// both join-request codes.
    /// </summary>
    Unknown = 1000ul,
    Maintenance = 2000ul,
    NoRelatedAccount = 3000ul,
    NoRelatedPlayer = 3100ul,
    SocialLinkExists = 3200ul,
    BannedPlayer = 3300ul,
    TransferCodeNotFound = 3400ul,
    PlayerBirthdayAlreadyRegistered = 4100ul,
    EquipmentInventoryExtensionMax = 5000ul,
    EquipmentInventoryFull = 5100ul,
    StockItemCountMax = 5200ul,
    EnhancementMaterialProtectedEquipment = 5300ul,
    SellProtectedEquipment = 5400ul,
    IncludeNGWord = 6000ul,
    RoomIsFull = 7000ul,
    RoomIsInBattle = 7100ul,
    RoomIsClosed = 7200ul,
    NotEnoughTotalPowerForJoinQuest = 7300ul,
    NotPlayableEventQuest = 7400ul,
    RoomIsExpired = 7500ul,
    RoomBattleFinishedAndCleared = 7600ul,
    RoomBattleFinishedAndUncleared = 7700ul,
    GachaExpired = 8000ul,
    DisabledKeyEventChapter = 9000ul,
    UnplayableKeyEventChapter = 9100ul,
    OutOfSalePeriod = 10000ul,
    LimitedProductSoldOut = 10100ul,
    PromotionDoseNotApply = 11000ul,
    CampaignDoseNotApply = 11100ul,
    AlreadyClanJoined = 12000ul,
    NotClanMember = 12010ul,
    AlreadySendJoinRequest = 12100ul,
    NotSendClanJoinRequest = 12110ul,
    ClanMemberIsFull = 12200ul,
    RequirementTotalPowerIsNotSatisfy = 12300ul,
    EventRestrictionException = 12400ul,
    NotExistedClanException = 12500ul,
}

public enum ErrorType : int
{
    Error = 0,
    Warning = 1,
}

public enum FilterGroupType : int
{
    Character = 0,
    Equipment = 1,
}

public enum FilterType : int
{
    None = 0,
    /// <summary>
    /// Each member is a separate power of two, from 2 up to 16777216 (2 to the 24th). Filters can
    /// therefore be joined with OR into one int, for example Fire | Man gives 66. No member uses
    /// the value 1.
    /// </summary>
    Fire = 2,
    Water = 4,
    Wood = 8,
    Light = 16,
    Dark = 32,
    Man = 64,
    Woman = 128,
    Weapon = 256,
    Armor = 512,
    Accessory = 1024,
    Dagger = 2048,
    Sword = 4096,
    Sword_shield = 8192,
    Sword_both = 16384,
    Ax = 32768,
    Spear = 65536,
    Bow = 131072,
    Magic_black = 262144,
    Magic_white = 524288,
    Magic_tool_black = 1048576,
    Magic_tool_white = 2097152,
    Knuckle = 4194304,
    ManArmor = 8388608,
    WomanArmor = 16777216,
}

public enum HttpProtocolType : int
{
    http = 0,
    https = 1,
}

public enum IncentiveType : int
{
    Free_coin = 1,
    Purchase_coin = 2,
    Item = 3,
    Equipment = 4,
    Character = 5,
    Optional_weapon = 6,
    Optional_accessory = 7,
}

public enum ItemType : int
{
    CharacterEnhance = 1,
    Evolution = 2,
    SpecialSkillLevelUpBasedOnChara = 3,
    SpecialSkillLevelUpBasedOnRarity = 4,
    Material = 5,
    AddHp = 10,
    AddAttack = 11,
    AddDefense = 12,
    AddMagicAttack = 13,
    AddMagicDefense = 14,
    EventChapterKey = 101,
}

public enum LayerType : int
{
    Default = 0,
    BG = 1,
    Capture = 2,
    GachaAnimation = 3,
    EvolutionAnimation = 4,
    NGUI = 5,
    USMScreen = 6,
    BattleUsm = 7,
    NGUIDialog = 8,
    FieldGround = 9,
    Chara = 10,
    Scenario = 11,
}

public enum MissionStatusType : int
{
    NotClear = 0,
    Clear = 1,
    Received = 2,
}

public enum MissionType : int
{
    NomarMission = 1,
    DailyMission = 2,
}

public enum MotionBasicAnimationNames : int
{
    /// <summary>
    /// The members are in alphabetical order and numbered 0 to 11. They are lower case, so ToString
    /// returns the lower-case name.
    /// </summary>
    anger = 0,
    breath = 1,
    damage = 2,
    init = 3,
    laugh = 4,
    sad = 5,
    shy = 6,
    stretch = 7,
    surprise = 8,
    sweet = 9,
    talk = 10,
    walk = 11,
}
