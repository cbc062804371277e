/// <summary>
/// Derives from BaseClientAssetBundleVersionsPeer and adds no members of its own.
/// </summary>
public class ClientAssetBundleVersionsPeer : BaseClientAssetBundleVersionsPeer {
}
