/// <summary>
/// Flattens one partner search result into display fields for picking a quest partner. Player id,
/// rank, name and total power come from the partner entry. Character id, level, element and rarity
/// come from its leader unit, with the element cast from the raw value. The caller supplies the
/// leader unit name and both follow flags.
/// </summary>
public class QuestPartnerInfo
{
    public ulong playerId;
    public ulong characterId;
    public ulong rank;
    public string playerName;
    public string leaderUnitName;
    public ulong leaderUnitLevel;
    public ulong totalPower;
    public ElementType elementType;
    public ulong rarity;

    public bool isFollowingTarget;
    public bool isFollower;

    public QuestPartnerInfo(PartnersSearchBody.Partner partner, string leaderUnitName, bool isFollowingTarget, bool isFollower)
    {
        this.playerId = partner.player_id;
        this.characterId = partner.leader_unit.character_id;
        this.rank = partner.rank;
        this.playerName = partner.player_name;
        this.leaderUnitName = leaderUnitName;
        this.leaderUnitLevel = partner.leader_unit.level;
        this.totalPower = partner.total_power;
        this.elementType = (ElementType)partner.leader_unit.element;
        this.rarity = partner.leader_unit.rarity;
        this.isFollowingTarget = isFollowingTarget;
        this.isFollower = isFollower;
    }
}
