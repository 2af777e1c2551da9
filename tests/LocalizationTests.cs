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
				Assert.Equal("Dialog_Offline_Title", text.text);
				Engine.Run(1);
				Assert.Equal("Offline", text.text);
			});
		}
	}
}
