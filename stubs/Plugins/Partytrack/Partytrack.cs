// Partytrack stand-in (not the maker's ad-tracking SDK; nothing is sent): start and payment reports go nowhere.
public static class Partytrack
{
	public static void start(int appId, string appKey) { }
	public static void sendPayment(string itemName, int itemNum, string currency, double price) { }
}
