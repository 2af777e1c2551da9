// The Game scene's shop part: the boosts tab of the store popup beside its IAP tab (the boost
// items are the shop list's cells, in the order of the shop table), and the piggy bank and dog
// house popups.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		static void AddShop(ShopManager shop, Transform popups, PopupManager manager)
		{
			shop.gameObject.AddComponent<Animator>();
			var store = shop.iapController;
			var graphics = store.transform.Find("Graphics");
			var content = graphics.Find("Content");
			store.IAPStore = content.Find("IAP").gameObject;

			var boosts = Add<BoostStoreController>("Boosts", content);
			boosts.gameObject.SetActive(false);
			store.BoostStore = boosts.gameObject;
			var list = boosts.gameObject.AddComponent<ItemListController>();
			list.itemType = ItemListController.CellType.ShopObject;
			list.grid = boosts.transform;
			shop.listController = list;
			var types = new[] { BoostShopItem.ItemType.CoinCloner, BoostShopItem.ItemType.DaySkip, BoostShopItem.ItemType.MultiMutants, BoostShopItem.ItemType.BoosterBooster };
			var names = new[] { "Multiplier3x", "TimeWarp7", "InvestorClaim", "Wheel4x" };
			for (int i = 0; i < types.Length; i++)
			{
				var item = Add<BoostShopItem>(names[i], boosts.transform);
				item.Type = types[i];
				item.Name = names[i];
				item.CostLabels = new[] { Add<Text>("Cost", item.transform) };
				AddButton(item.transform, "Buy", item.Purchase);
				boosts.BoostItems.Add(item);
			}
			boosts.CoinClonerDescriptionText = Add<Text>("Description", boosts.BoostItems[0].transform);
			// The coin cloner's multiplier, which pulses as it changes.
			var icon = Add<Text>("MultiplierIcon", boosts.BoostItems[0].transform).gameObject;
			icon.AddComponent<MultiplierBoostIcon>();
			icon.AddComponent<Animation>().AddClip(Clip("pulse", 0.5f), "pulse");
			boosts.BoosterBoosterContainer = boosts.BoostItems[3].gameObject;

			// The tabs switch the two contents on and off.
			var tabs = graphics.Find("ScreenTabs").Find("TabsGroup");
			var group = tabs.gameObject.AddComponent<ToggleGroup>();
			store.IAPStoreToggle = AddTab("IAPTab", tabs, group, store.IAPStore, true);
			store.BoostsStoreToggle = AddTab("BoostsTab", tabs, group, store.BoostStore, false);
			boosts.IAPStoreToggle = store.IAPStoreToggle;

			var piggybank = Add<PiggybankPopup>("Piggybank", popups);
			piggybank.Popup = AddPopup("PiggybankPopup", piggybank.transform, manager);
			piggybank.Popup.gameObject.AddComponent<Animator>();
			piggybank.Price = Add<Text>("Price", piggybank.Popup.transform);
			piggybank.Reward = Add<Text>("Reward", piggybank.Popup.transform);
			piggybank.BuyGoldAmount = Add<Text>("BuyGoldAmount", piggybank.Popup.transform);
			piggybank.BuyButton = Add<DCButton>("Buy", piggybank.Popup.transform);
			piggybank.BuyButton.onClick.AddListener(piggybank.Buy);
			AddButton(piggybank.Popup.transform, "Close", piggybank.Close);

			var dog = Add<DogCompanionPopup>("DogHouse", popups);
			dog.Popup = AddPopup("DogCompanionPopup", dog.transform, manager);
			AddButton(dog.Popup.transform, "Buy", dog.Buy);
			AddButton(dog.Popup.transform, "Close", dog.Close);
		}

		static Toggle AddTab(string name, Transform tabs, ToggleGroup group, GameObject tabContent, bool on)
		{
			var tab = Add<Toggle>(name, tabs);
			tab.group = group;
			tab.isOn = on;
			tab.onValueChanged.AddListener(tabContent.SetActive);
			return tab;
		}
	}
}
