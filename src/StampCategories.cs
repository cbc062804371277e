/// <summary>
/// Stamp category record that holds the asset names used inside a category's bundle. It builds the
/// bundle file name from the category id; for example, id 3 gives "chat_stamp_category_3".
/// </summary>
public class StampCategories : BaseStampCategories
{
	const string ASSET_BUNDLE_FILE_NAME_FORMAT = "chat_stamp_category_{0}";

	public const string NORMAL_THUMBNAIL_TEX2D_ASSET_NAME = "tab_unselect";
	public const string HIGHLIGHT_THUMBNAIL_TEX2D_ASSET_NAME = "tab_select";

	public const string KEYBORD_ITEM_ATLAS_ASSET_NAME = "atlas";

	public const string ICON_ASSET_NAME = "icon";

	public static string GetAssetBundleFileName(ulong id)
	{
		return string.Format(ASSET_BUNDLE_FILE_NAME_FORMAT, id);
	}

	public string AssetBundleFileName()
	{
		return GetAssetBundleFileName(Id());
	}
}
