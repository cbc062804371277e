// Stand-in for the OuterUrlReceiver plug-in (the OS hands an opened app URL to the game); the host delivers URLs with Open.
using System;

public static class OuterUrlReceiver
{
	static Action<string> callbacks;
	static string pendingUrl;

	public static void SetCallback(Action<string> callback)
	{
		callbacks += callback;
		// A URL that opened the app before anyone listened is handed over now, once.
		if (pendingUrl != null)
		{
			string url = pendingUrl;
			pendingUrl = null;
			callback(url);
		}
	}

	public static void RemoveCallback(Action<string> callback)
	{
		callbacks -= callback;
	}

	/// <summary>Host side: the OS opened the app with this URL.</summary>
	public static void Open(string url)
	{
		if (callbacks == null)
		{
			pendingUrl = url;
			return;
		}
		callbacks(url);
	}
}
