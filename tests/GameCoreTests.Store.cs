using UnityEngine;
using Xunit;

namespace Tests
{
	public partial class GameCoreTests
	{
		[Fact]
		public void GoldPackFromTheStoreFailsUnpaidAndArrivesOncePaid()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = Play(dir);
				Open(ClickerUIController.ClickerButtonType.IAP);
				Engine.Run(5);
				// The first pack of the store screen: 100 gold.
				// The first commit's IAPStoreController.Update hides the packs every frame, so a tap is refused: Buy's onClick is invoked.
				var buy = ButtonOf(ShopManager.Instance.iapController.StoreItems[0], "Buy");
				buy.onClick.Invoke();
				Engine.Run(10);
				Assert.Equal(0, game.CurrentGoldTotal);
				Assert.False(game.HasBoughtGold);

				com.melrilor.AndroidStore.Pay = true;
				buy.onClick.Invoke();
				Engine.Run(10);
				Assert.Equal(100, game.CurrentGoldTotal);
				Assert.True(game.HasBoughtGold);
			});
		}
	}
}
