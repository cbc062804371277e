// Lobi stand-in (not the maker's community SDK; no community service is reached): opening the community does nothing.
public static class Lobi
{
	public static void OpenOfficialCommunity(string communityId, string returnUrl) { UnityEngine.Debug.Log("Lobi: community " + communityId + " is not available"); }
}
