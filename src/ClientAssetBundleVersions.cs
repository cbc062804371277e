/// <summary>
/// Derives from BaseClientAssetBundleVersions and adds no members of its own.
/// </summary>
public class ClientAssetBundleVersions : BaseClientAssetBundleVersions {

}
