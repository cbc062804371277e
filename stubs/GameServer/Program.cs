// Stand-in for the game's server (not its real logic): the console entry point.
namespace GameServer
{
	public static class Program
	{
		/// <summary>Serves until Ctrl+C. Arguments: [--port N] (default 18080).</summary>
		public static int Main(string[] args)
		{
			var port = Server.DefaultPort;
			for (var i = 0; i < args.Length; i++)
				if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
			using var server = Server.Start(port);
			Console.WriteLine("GameServer stand-in listening on " + server.BaseUrl);
			var done = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
			done.Wait();
			return 0;
		}
	}
}
