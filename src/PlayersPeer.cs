/// <summary>
/// Peer type for Players; it adds no members to BasePlayersPeer.
/// </summary>
public class PlayersPeer : BasePlayersPeer
{
}
