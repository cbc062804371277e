// Stand-in for the game's server (not its real logic): friends, rankings, clans and clan chat rooms.
namespace GameServer
{
	public sealed partial class Server
	{
		void RegisterSocialRoutes()
		{
		}
	}
}
