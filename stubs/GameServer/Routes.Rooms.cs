// Stand-in for the game's server (not its real logic): battle rooms (HTTP side) and battles.
namespace GameServer
{
	public sealed partial class Server
	{
		void RegisterRoomRoutes()
		{
		}
	}
}
