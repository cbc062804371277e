/// <summary>
/// Peer type for Skills; it adds no members to BaseSkillsPeer.
/// </summary>
public class SkillsPeer : BaseSkillsPeer
{
}
