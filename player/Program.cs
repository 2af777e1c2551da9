// The start: plays Unity's part. It sets the data folder, loads the first scene (or the test screen
// that --scene NAME names), then runs frames until Application.Quit or for --frames N, printing the
// log, and ends with the application quit.
using System;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int frames = 300;
			string data = "data";
			string scene = Scenes.First;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--frames") frames = int.Parse(args[++i]);
				else if (args[i] == "--data") data = args[++i];
				else if (args[i] == "--server-port") Scenes.ServerPort = int.Parse(args[++i]);
				else if (args[i] == "--scene") scene = args[++i];
			}
			Scenes.Start(data, scene);
			// The cash is logged every 10 s of game time once the game is playing.
			for (int done = 0; done < frames && !Engine.QuitRequested; done += 100)
			{
				Engine.Run(Math.Min(100, frames - done));
				var game = ClickerGameController.Instance;
				if (game != null && game.GoodToGo) Debug.Log("Player: cash " + game.CurrentCashTotal.ToString("F2") + " at " + Time.time.ToString("F1") + " s");
			}
			if (ClickerGameController.Instance != null && ClickerGameController.Instance.GoodToGo)
			{
				Debug.Log("Player: upgrades list: " + Scenes.ShownCells(UpgradesManager.Instance.listController));
				Debug.Log("Player: investors list: " + Scenes.ShownCells(InvestorManager.Instance.listController));
			}
			// The end is an application quit, whether the frames ran out or the game called Application.Quit.
			Engine.Quit();
			Debug.Log("Player: ran " + Engine.FrameCount + " frames, " + Time.time.ToString("F1") + " s of game time");
			return 0;
		}
	}
}
