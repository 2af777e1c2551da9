/*
 * Checks the first scene's online client on its own. With no server listening on the port, loading
 * falls back to the bundled data and the client is never ready. Old-version errors from requests
 * show a single upgrade alert.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MelriLor.FenbeLio;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The online client in the first scene (TIRPCubedManager, FenbeLioManager).</summary>
	public class OnlineTests
	{
		[Fact]
		public void WithNoServerLoadingFallsBackToTheBundledData()
		{
			var dir = Fresh.NewDataFolder();
			int port = Fresh.FreePort();
			Fresh.Run(() =>
			{
				var log = new List<string>();
				Debug.Logged += (type, text) => log.Add(text);
				Player.Scenes.ServerPort = port;
				Player.Scenes.Start(dir);
				Engine.Run(3);
				// After three frames the handshake is still failing and no config has been loaded
				// yet.
				Assert.Null(GameLoader.Instance.GameConfigData);

				Engine.Run(200);
				Assert.NotNull(GameLoader.Instance.GameConfigData);
				// After 200 frames the bundled file has been loaded, and the log shows "Loading
				// data from file" twice.
				Assert.Equal(2, log.Count(l => l == "Loading data from file"));
				Assert.Contains(log, l => l.Contains("URL=/handshake") && l.Contains("IsSuccessful=False"));
				Assert.Contains(log, l => l.StartsWith("RemoteConfigService failed to download"));
				Assert.False(Object.FindObjectOfType<FenbeLioManager>().IsReady);
			});
		}

		[Fact]
		public void OldAppVersionErrorsShowOneUpgradeAlert()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				Player.Scenes.Start(dir);
				Engine.Run(1);
				var alerts = new List<string>();
				Debug.Logged += (type, text) => { if (text.StartsWith("AlertView:")) alerts.Add(text); };
				IRequestErrorHandler errors = Object.FindObjectOfType<FenbeLioManager>();
				// Two identical errors are handled in a row but must give only one alert.
				for (int i = 0; i < 2; i++)
				{
					var request = new Request("/user/login");
					request.Complete(new RequestStatus(new Dictionary<string, object> { { "code", (long)Error.OldAppVersion } }), null);
					errors.HandleErrors(request);
				}
				// The game's own dialog, in the loaded texts.
				Engine.Run(1);
				// The alert's title, text and button come from the loaded texts.
				Assert.Equal("AlertView: Upgrade Required | You must upgrade this app to a new version. [Proceed]", Assert.Single(alerts));
			});
		}
	}
}
