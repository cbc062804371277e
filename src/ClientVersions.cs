/// <summary>
/// Derives from BaseClientVersions and adds no members of its own.
/// </summary>
public class ClientVersions : BaseClientVersions {

}
