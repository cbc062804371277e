
/// <summary>
/// The versions of the app, its user policy and its master data.
/// </summary>
public static class StylishVersion
{
	public const string APPLICATION_VERSION = "1.0.0";
	public const int USER_POLICY_VERSION = 1;

	/// <summary>
	/// True while this app version is the one under review (the server's in-review version).
	/// </summary>
	public static bool IsReview { get; private set; }

	static string masterDataVersion;

	/// <summary>
	/// The master data version saved on the device; set to null to read it again after a sync.
	/// </summary>
	public static string MasterDataVersion {
		get {
			if (masterDataVersion == null) {
				masterDataVersion = MasterDataVersionsPeer.GetOrCreate (0).Version ().ToString ();
			}
			return masterDataVersion;
		}
		set { masterDataVersion = value; }
	}

	public static void UpdateReviewVersion (string inReviewVersion)
	{
		IsReview = inReviewVersion == APPLICATION_VERSION;
	}
}
