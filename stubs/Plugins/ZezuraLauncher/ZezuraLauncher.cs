// ZezuraLauncher stand-in (not the maker's push plug-in; no push service): the permission request is taken and nothing is asked.
public static class ZezuraLauncher
{
	public static bool RequestPushPermission() { return true; }
}
