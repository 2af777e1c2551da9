// Stand-in for the game's online server, started from the command line:
//   dotnet run --project stubs/GameServer -- --port P [--game-data FILE]
// It listens on 127.0.0.1:P until Ctrl+C; FILE is the game_data served as the remote config
// (default: the bundled src/Resources/game_data.json copied beside the build). Every user's inbox
// holds a SpecialEnemy message for a day: the special enemy comes every minute.
using System;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8765;
			string gameData = null;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port") port = int.Parse(args[++i]);
				else if (args[i] == "--game-data") gameData = args[++i];
			}
			var stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
			using (var server = Server.Start(port, gameData))
			{
				server.SendAppMessage("SpecialEnemy", new JsonObject { ["frequency_timer"] = 1 }, 24 * 60);
				Console.WriteLine("GameServer: listening on http://127.0.0.1:" + port + " (Ctrl+C ends it)");
				stop.Wait();
			}
			return 0;
		}
	}
}
