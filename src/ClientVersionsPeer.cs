/// <summary>
/// Derives from BaseClientVersionsPeer and adds no members of its own.
/// </summary>
public class ClientVersionsPeer : BaseClientVersionsPeer {
}
