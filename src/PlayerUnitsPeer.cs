/// <summary>
/// Peer type for PlayerUnits; it adds no members to BasePlayerUnitsPeer.
/// </summary>
public class PlayerUnitsPeer : BasePlayerUnitsPeer
{
}
