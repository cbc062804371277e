/// <summary>
/// Records one unit's level change from a battle by comparing its state before and after, plus a
/// main weapon equipment ID.
/// </summary>
public class BattleResultUnitInfo
{
    private const float EXP_GAUGE_UP_DURATION_FOR_ONE_LEVEL_UP = 1f;

    public BattleResultUnitInfo(PlayerUnits beforeUnit, PlayerUnits afterUnit, ulong mainWeaponEquipmentId)
    {
        PlayerUnitId = beforeUnit.Id();
        BeforeLevel = beforeUnit.Level();
        AfterLevel = afterUnit.Level();

        // Passes the before and after levels, the experience within each level and the constant to
        // U.GetExpBarArgs, then stores the result as an array.
        ExpBarArgs = U.GetExpBarArgs(
            beforeUnit,
            beforeUnit.Level(), beforeUnit.ExpWithoutBeforeLevel,
            afterUnit.Level(), afterUnit.ExpWithoutBeforeLevel,
            EXP_GAUGE_UP_DURATION_FOR_ONE_LEVEL_UP).ToArray();

        // The unit ID and character ID come from the before state; only the level is read from
        // both states.
        CharacterId = beforeUnit.CharacterId();
        MainWeaponEquipmentId = mainWeaponEquipmentId;
    }

    public ulong PlayerUnitId { get; private set; }
    public ulong BeforeLevel { get; private set; }
    public ulong AfterLevel { get; private set; }
    public ProgressBarArg[] ExpBarArgs { get; private set; }
    public ulong CharacterId { get; private set; }
    public ulong MainWeaponEquipmentId { get; private set; }
}
