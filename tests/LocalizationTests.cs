/*
 * Checks that the loading scene fills LocalizationManager from its table. Lookups return the
 * table's text or the caller's fallback, a UILocalise component swaps the key in its Text once the
 * table loads, and the loading tip comes from the table until the game is ready.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class LocalizationTests
	{
		[Fact]
		public void GameLoaderStartLoadsTheTable()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				Player.Scenes.Start(dir);
				Engine.Run(1);
				var loc = LocalizationManager.Instance;
				Assert.Equal("Quit Game", loc.GetLocalizedText("Dialog_Quit_Game_Title", "fallback"));
				Assert.Equal("fallback", loc.GetLocalizedText("No_Such_Key", "fallback"));
				Assert.Equal("1.50 Million", ClickerHelpers.PrettyPrintDoubleWithLabel(1500000));

				// The loading screen shows one of the table's tips until the game is ready.
				var tip = Object.FindObjectOfType<LoadingText>();
				Assert.True(tip.gameObject.activeInHierarchy);
				// The tip must be one of the fifteen fun texts, keyed with a two-digit suffix: i =
				// 3 gives "Loading_Text_Fun_03".
				Assert.Contains(tip.Text.text, Enumerable.Range(1, 15).Select(i => loc.GetLocalizedText("Loading_Text_Fun_" + i.ToString("D2"), null)));
				// Runs at most 600 frames and stops early once GameReady is reached.
				for (int i = 0; i < 600 && GameLoader.Instance.LoadPhase != GameLoader.GameLoadPhase.GameReady; i++) Engine.RunFrame();
				Assert.False(tip.gameObject.activeSelf);
			});
		}

		[Fact]
		public void UILocaliseTakesTheTextWhenTheTableLoads()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				Player.Scenes.Start(dir);
				var label = new GameObject("label");
				var text = label.AddComponent<Text>();
				text.text = "Dialog_Offline_Title";
				label.AddComponent<UILocalise>();
				// No frame has run yet, so the table isn't loaded and the key is still shown.
				Assert.Equal("Dialog_Offline_Title", text.text);
				Engine.Run(1);
				Assert.Equal("Offline", text.text);
			});
		}
	}
}
