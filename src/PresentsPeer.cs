/// <summary>
/// Peer type for Presents; it adds no members to BasePresentsPeer.
/// </summary>
public class PresentsPeer : BasePresentsPeer
{
}
