/// <summary>
/// An enemy soldier is a SoldierInfo with zero player id and SSP, no unit info, and an added
/// character id.
/// </summary>
public class EnemySoldierInfo : SoldierInfo
{
    public ulong CharacterId { get; private set; }

    public EnemySoldierInfo(ulong unitId, string name, ulong maxHp, ulong resourceId, ulong characterId)
        : base(unitId, 0, name, maxHp, 0, 0, resourceId, null)
    {
        CharacterId = characterId;
    }
}
