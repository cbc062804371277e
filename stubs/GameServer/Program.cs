// Stand-in for the game's server (not its real logic): the console entry point.
namespace GameServer
{
	public static class Program
	{
		/// <summary>Serves until Ctrl+C. Arguments: [--port N] (default 18080). A line typed while it serves sets its
		/// answers: "maintenance on|off", "fault STATUS" (0: none), "client-version V", "master-data-version N".</summary>
		public static int Main(string[] args)
		{
			var port = Server.DefaultPort;
			for (var i = 0; i < args.Length; i++)
				if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
			using var server = Server.Start(port);
			Console.WriteLine("GameServer stand-in listening on " + server.BaseUrl);
			new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					if (words.Length != 2) continue;
					if (words[0] == "maintenance") server.State.Maintenance = words[1] == "on";
					else if (words[0] == "fault") server.State.FaultStatus = int.Parse(words[1]);
					else if (words[0] == "client-version") server.State.ClientVersion = words[1];
					else if (words[0] == "master-data-version") server.State.MasterDataVersion = ulong.Parse(words[1]);
					else continue;
					Console.WriteLine("set " + line.Trim());
				}
			}) { IsBackground = true }.Start();
			var done = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
			done.Wait();
			return 0;
		}
	}
}
