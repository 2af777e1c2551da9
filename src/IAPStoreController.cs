using System.Collections;
using System.Collections.Generic;
using MelriLor.Core;
using MelriLor.Core.Storage;
using UnityEngine;
using UnityEngine.UI;
using System;
using MelriLor.Advertising;
using MelriLor.Store;
using MelriLor;

/// <summary>
/// Drives the premium-currency store screen: fills the product slots and top item, picks which sale
/// banner shows, awards store purchases and offerwall gold, and persists the offerwall credit
/// total.
/// </summary>
public class IAPStoreController : MonoBehaviour
{
	#region Inner Classes

	/// <summary>
	/// Pairs a timed event ID with the prefab shown in the top slot while that event is current.
	/// </summary>
	[Serializable]
	public class TimedStoreAsset
	{
		public TimedEvent.TimedEventID TimedEventId;
		public IAPPurchaseObjectController HeroItemPrefab;
	}

	#endregion
	
	#region Members

	public Transform Container;

	public List<IAPImage> Images;

	public IAPPurchaseObjectController TopStoreItem;
	public List<IAPPurchaseObjectController> StoreItems;
	public PiggyBankPurchaseObjectController GridVaultItem;

	public Toggle IAPStoreToggle;
	public Toggle BoostsStoreToggle;
	
	[Header("Sales Widgets")]
	public GameObject RegularBanner;
	public GameObject SalesBanner;
	public Text SalesTitle;

	public GameObject IAPStore;
	public GameObject BoostStore;
	
	public TimedStoreAsset[] TimedStoreAssets;

	public IAPPurchaseObjectController SpecialEventPrefab;
	
	private bool m_hasUpdatedProductVisibility = false;
	
	private IAPPurchaseObjectController m_timedPurchaseItem = null;
	private IAPPurchaseObjectController m_specialPurchaseItem = null;

	#endregion
	
	#region Properties

	private int StoreItemCount => StoreItems.Count;
	private SaleInformation FirstTimeBuyer { get; set; }

	#endregion

	#region Unity Callbacks

	/// <summary>
	/// Deactivating here means Start and OnEnable run only when the store is first opened. The
	/// offerwall handlers are added here, not in OnEnable, so they still fire while the store is
	/// hidden.
	/// </summary>
	private void Awake()
	{
		FirstTimeBuyer = new SaleInformation();
		// The "Multiplier" and "Title" entries are read as sale data; Refresh uses "Title" as a
		// localization key. Priority 100 and an Expires of DateTime.MaxValue keep this sale from
		// lapsing on its own.
		FirstTimeBuyer.Name = "FirstTimeBuyer";
		FirstTimeBuyer.Priority = 100;
		FirstTimeBuyer.Expires = DateTime.MaxValue;
		FirstTimeBuyer.ProductsIdentifiers = new List<string>();
		FirstTimeBuyer.Data = new Dictionary<string, object>();
		FirstTimeBuyer.Data.Add("Multiplier", 2f);
		FirstTimeBuyer.Data.Add("Title", "Iap_hot_label");

		gameObject.SetActive(false);
		
		Advertising.OfferwallClosed += OfferwallClosed;
		Advertising.OfferwallOpened += OfferwallOpened;
	}

	private void OnEnable()
	{
		// This runs on every open, so the FirstTimeBuyer sale is switched off each time the store
		// is shown.
		Singleton<StoreManager>.Instance.DisableSale(FirstTimeBuyer);
		
		StoreManager.StoreUpdated += OnStoreUpdated;
		StoreManager.SaleEnabled += OnSaleChanged;
		StoreManager.SaleDisabled += OnSaleChanged;
		SingletonInstance<CloudSaveManager>.Instance.OnCloudSaveChanged += CloudSaveChanged;
		Singleton<IAPStoreCustomisationDownloader>.Instance.StoreUIDownloaded += UpdateStoreApperance;
		Singleton<StoreManager>.Instance.RestorePurchases();
		
		var currentTimedEvent = TimeLockManager.Instance.GetCurrentTimedEvent();

		// Only the first asset that matches the current event is used. The null check on
		// m_timedPurchaseItem stops a second copy being made on later opens, because the item is
		// never cleared on disable.
		if (currentTimedEvent != null && TimedStoreAssets != null && TimedStoreAssets.Length > 0)
		{
			for (int i = 0; i < TimedStoreAssets.Length; i++)
			{
				var timedStoreAsset = TimedStoreAssets[i];
				
				if (timedStoreAsset == null || timedStoreAsset.HeroItemPrefab == null)
					continue;
				
				if (timedStoreAsset.TimedEventId == currentTimedEvent.ID && m_timedPurchaseItem == null)
				{
					var timedItem = Instantiate(timedStoreAsset.HeroItemPrefab);
					if (timedItem != null)
					{
						timedItem.transform.SetParent(TopStoreItem.transform.parent, false);
						m_timedPurchaseItem = timedItem;
						TopStoreItem.gameObject.SetActive(false);
					}
					break;
				}
			}
		}

		StoreProduct dogCompanionProduct = null;
		// A timed item takes precedence: the dog companion item is created only when no timed item
		// exists, and only while that product is enabled and not yet bought.
		if (Singleton<StoreManager>.Instance.Catalogue.TryGetProduct(DogCompanionManager.DogCompanionProductID, out dogCompanionProduct) && 
		    m_specialPurchaseItem == null && m_timedPurchaseItem == null && SpecialEventPrefab != null && SingletonInstance<DogCompanionManager>.Instance.IsEnabled &&
		    !SingletonInstance<DogCompanionManager>.Instance.IsPuchased)
		{
			var specialItem = Instantiate(SpecialEventPrefab);

			if (specialItem != null)
			{
				specialItem.transform.SetParent(TopStoreItem.transform.parent, false);
				m_specialPurchaseItem = specialItem;
				m_specialPurchaseItem.SetData(dogCompanionProduct, null);
				TopStoreItem.gameObject.SetActive(false);
			}
		}
		
		// Refresh must run after the extra items are created, so that they receive their product
		// data.
		Refresh();
		
		MusicManager.Instance.PlayMainTheme(true);

		// Pays out any FreeGoldAds reward that arrived while the store was closed.
		AwardOfferwallCredit();
	}

	/// <summary>
	/// Removes exactly the handlers added in OnEnable; the offerwall and RegisterToStoreEvents
	/// handlers stay attached.
	/// </summary>
	private void OnDisable()
	{
		StoreManager.StoreUpdated -= OnStoreUpdated;
		StoreManager.SaleEnabled -= OnSaleChanged;
		StoreManager.SaleDisabled -= OnSaleChanged;
		Singleton<IAPStoreCustomisationDownloader>.Instance.StoreUIDownloaded -= UpdateStoreApperance;
		SingletonInstance<CloudSaveManager>.Instance.OnCloudSaveChanged -= CloudSaveChanged;
	}
	
	public Dictionary<string, object> ToDictionary()
	{
		var dict = new Dictionary<string, object>();
		dict.Add("TotalOfferwallCredit", m_totalOfferwallCreditEarned);
		return dict;
	}
	
	/// <summary>
	/// A missing key resets the total to 0. Convert.ToInt32 accepts any boxed numeric type, and
	/// doubles round to the nearest integer.
	/// </summary>
	public void FromDictionary(Dictionary<string, object> data)
	{
		object value = null;
		if (data.TryGetValue("TotalOfferwallCredit", out value))
		{
			m_totalOfferwallCreditEarned = Convert.ToInt32(value);
		}
		else
		{
			m_totalOfferwallCreditEarned = 0;
		}
		
		Log.Debug("LoadOfferwallCredit | TotalOfferwallCredit: {0}", m_totalOfferwallCreditEarned);
		
		LoadOfferwallCredits();
	}

	#endregion
	
	#region Event Registration and Callbacks

	/// <summary>
	/// These handlers are never removed, so purchases are handled even while the store is hidden.
	/// Each call adds another handler, so call this once.
	/// </summary>
	public void RegisterToStoreEvents()
	{
		StoreManager.PurchaseSucceeded += OnPurchaseSucceeded;
		StoreManager.StoreUpdated += MakeProductsVisibleInStore;
		
		Advertising.OfferwallAdCredited += OfferwallAdCredited;
	}


	private void CloudSaveChanged()
	{
		Refresh();
	}

	private void OnStoreUpdated()
	{
		Refresh();
		RefreshProducts();
	}

	/// <summary>
	/// Rebuilds the FirstTimeBuyer product list from the whole catalogue, so every catalogue
	/// product is covered by that sale.
	/// </summary>
	private void RefreshProducts()
	{
		FirstTimeBuyer.ProductsIdentifiers.Clear();

		var catalogue = Singleton<StoreManager>.Instance.Catalogue;
		for (int i = 0; i < catalogue.Products.Count; ++i)
			FirstTimeBuyer.ProductsIdentifiers.Add(catalogue[i].Identifier);
	}

	private void OnSaleChanged(SaleInformation sale)
	{
		Refresh();
	}

	#endregion

	public void Refresh()
	{
		// With no premium currency products nothing is updated, including the banners.
		var allProducts = PremiumCurrencyStoreProduct.GetPremiumCurrencyStoreProducts(Singleton<StoreManager>.Instance.Catalogue);

		if (allProducts.Count < 1)
			return;
		
		// Once the special item can no longer be bought, it is destroyed and the top slot is
		// restored.
		if (m_specialPurchaseItem != null && !m_specialPurchaseItem.CanBePurchased)
		{
			Destroy(m_specialPurchaseItem.gameObject);
			m_specialPurchaseItem = null;
			TopStoreItem.gameObject.SetActive(true);
		}
		
		StoreProduct piggyBankProduct = null;
		if (Singleton<StoreManager>.Instance.Catalogue.TryGetProduct(PiggybankManager.PiggybankProductID, out piggyBankProduct))
		{
			TopStoreItem.SetData(piggyBankProduct, Images);
			GridVaultItem.SetData(piggyBankProduct, Images);
		}
		
		bool timedEventActive = m_timedPurchaseItem != null;
		if (timedEventActive)
		{
			// The timed hero item always shows the first premium currency product.
			m_timedPurchaseItem.SetData(allProducts[0], Images);
		}
		
		bool specialEventActive = m_specialPurchaseItem != null;
		if (specialEventActive)
		{
			StoreProduct dogCompanionProduct = null;
			if (Singleton<StoreManager>.Instance.Catalogue.TryGetProduct(DogCompanionManager.DogCompanionProductID, out dogCompanionProduct))
			{
				m_specialPurchaseItem.SetData(dogCompanionProduct, Images);
			}
		}
		
		// Slots beyond the number of products keep whatever data they had before. Slot 0 shows
		// only for players who have bought gold, and the last slot only for those who have not.
		// With a single slot, the last-slot rule wins.
		for (var i = 0; i < StoreItemCount; ++i)
		{
			var inventoryItem = StoreItems[i];

			if (i < allProducts.Count)
				inventoryItem.SetData(allProducts[i], Images);

			if (i == 0)
				inventoryItem.gameObject.SetActive(!timedEventActive && ClickerGameController.Instance.HasBoughtGold);

			if (i == (StoreItemCount - 1))
				inventoryItem.gameObject.SetActive(!ClickerGameController.Instance.HasBoughtGold);

			if (GridVaultItem != null)
				GridVaultItem.gameObject.SetActive(timedEventActive | specialEventActive);
		}
		
		var activeSales = Singleton<StoreManager>.Instance.ActiveSales;

		if(activeSales.Count > 0)
		{


			if(RegularBanner != null)
			{
				RegularBanner.SetActive(false);
			}

			SalesBanner.SetActive(true);

			var highestPriorityActiveSale = GetHighestPrioritySale(activeSales);

			// The sale's Data must contain "Title", or the indexer throws. UpdateStoreApperance
			// runs after this, so a downloaded banner string replaces the sale title.
			if(highestPriorityActiveSale != null)
			{
				var title = highestPriorityActiveSale.Data["Title"].ToString();

				SalesTitle.text = LocalizationManager.Instance.GetLocalizedText(title, "Sale");
				UpdateStoreApperance();
			}
		}
		else
		{



			if(RegularBanner != null)
			{
				RegularBanner.SetActive(true);
			}

			SalesBanner.SetActive(false);
		}

	}

	/// <summary>
	/// Applies downloaded customisation over the current UI. Each sprite is created from the whole
	/// texture with a bottom-left pivot, and a new Sprite is made on every call.
	/// </summary>
	private void UpdateStoreApperance()
	{
		//banner text
		if(!String.IsNullOrEmpty(Singleton<IAPStoreCustomisationDownloader>.Instance.BannerString))
		{
			var title = Singleton<IAPStoreCustomisationDownloader>.Instance.BannerString;
			
			SalesTitle.text = LocalizationManager.Instance.GetLocalizedText(title, title);
		}


		//set store items
		if(Singleton<IAPStoreCustomisationDownloader>.Instance.HeroItem != null)
		{

			var sourceSprite = Singleton<IAPStoreCustomisationDownloader>.Instance.HeroItem;
			if(TopStoreItem.Image != null)
			{
				TopStoreItem.Image.overrideSprite =  Sprite.Create(sourceSprite, new Rect(0.0f,0.0f,sourceSprite.width,sourceSprite.height), Vector2.zero);
				TopStoreItem.Image.SetAllDirty();
			}

		}


		//banner
		if(Singleton<IAPStoreCustomisationDownloader>.Instance.Banner != null)
		{
			var salesBannerImage = SalesBanner.GetComponentInChildren<Image>();

			var sourceSprite = Singleton<IAPStoreCustomisationDownloader>.Instance.Banner;
			salesBannerImage.overrideSprite = Sprite.Create(sourceSprite, new Rect(0.0f,0.0f,sourceSprite.width,sourceSprite.height), Vector2.zero);
			salesBannerImage.SetAllDirty();
		}


	}

	/// <summary>
	/// Strict "&gt;" keeps the first sale found among equal priorities. An empty sequence returns
	/// null.
	/// </summary>
	private SaleInformation GetHighestPrioritySale(IEnumerable<SaleInformation> sales)
	{
		SaleInformation highest = null;

		foreach(var sale in sales)
		{
			if(highest == null || sale.Priority > highest.Priority)
			{
				highest = sale;
			}
		}

		return highest;
	}

	public void OnCloseClicked()
	{
		// The popup is looked up by this GameObject's name.
		var popup = SingletonInstance<PopupManager>.Instance.Get(gameObject.name);
		if (popup != null)
		{
			popup.ClosePopup();
		}
	}

	public void OnGoldTabClicked(bool toggle)
	{
	}

	public void OnPurchaseSucceeded(Transaction transaction)
	{
		// Other categories are left unfinished here for other handlers.
		if (transaction.Product.Category != "PremiumCurrency" && transaction.Product.Category != "Piggybank" &&
		    transaction.Product.Category != "DogCompanion")
		{
		    return;
		}

		SingletonInstance<MessagePopup>.Instance.Popup.ClosePopup();

		// Returns before FinishTransaction, so the transaction stays pending. The message popup
		// has already been closed by this point.
		if (!ClickerGameController.Instance.GoodToGo)
		{
			return;
		}

		string productIdentifier = transaction.Product.Identifier;
		
		if (productIdentifier == PiggybankManager.PiggybankProductID)
		{
			AwardPiggyBankPurchase(transaction);
		}
		else if(productIdentifier == DogCompanionManager.DogCompanionProductID)
		{
			AwardDogCompanionPurchase(transaction);
		}
		else
		{
			AwardItemPurchase(transaction);
		}
	}

	private void AwardPiggyBankPurchase(Transaction transaction)
	{
		SingletonInstance<PiggybankPopup>.Instance.Close();
		SingletonInstance<PurchasePopup>.Instance.OpenPurchasePopup("gold_stash", SingletonInstance<PiggybankManager>.Instance.Gold);
		
		// Gold is captured before Claim(); the popup and analytics both use this pre-claim value.
		var grantedGold = SingletonInstance<PiggybankManager>.Instance.Gold;
		SingletonInstance<PiggybankManager>.Instance.Claim();
		
		Refresh();

		// The transaction is finished only after the reward has been granted.
		Singleton<StoreManager>.Instance.FinishTransaction(transaction);

		ClickerAnalytics.Instance.ReportBreakPiggyBank(grantedGold);
		
		SendPurchaseAnalytics(transaction, grantedGold);
		
	}
	
	private void AwardDogCompanionPurchase(Transaction transaction)
	{
		// If the companion is already owned, nothing runs, and that includes FinishTransaction.
		if (!SingletonInstance<DogCompanionManager>.Instance.IsPuchased)
		{
			SingletonInstance<DogCompanionPopup>.Instance.Close();
			SingletonInstance<PurchasePopup>.Instance.OpenPurchasePopup("dog", 0);
		
			SingletonInstance<DogCompanionManager>.Instance.Claim();
		
			SingletonInstance<Sector>.Instance.DogIAPController.RefreshVisibility();
		
			Refresh();

			Singleton<StoreManager>.Instance.FinishTransaction(transaction);
		
			SendPurchaseAnalytics(transaction, 0);
		}
	}

	private void AwardItemPurchase(Transaction transaction)
	{
		string receipt;
		IPurchaseInformation pricing;
		Purchasing purchasing;
		ExtractPricingAndPurchasing(transaction, out receipt, out pricing, out purchasing);

		double goldReward = 0;

		// Uses the purchasing name when there is one, otherwise the transaction's product
		// identifier.
		string productIdentifier = purchasing == null ? transaction.ProductIdentifier : purchasing.Name;
		goldReward = PremiumCurrencyStoreProduct.GetSalesAmountForProductIdentifier(transaction.Product, productIdentifier);
			
		string itemName = transaction.Product.Name;
			
		OpenGoldPurchasePopup(goldReward, itemName);
		ClickerGameController.Instance.LifeTimeGoldPurchaseCount++;
		var cachedGameController = ClickerGameController.Instance;
		cachedGameController.AddGold(goldReward);

		// The first gold purchase sets HasBoughtGold and ends the FirstTimeBuyer sale. This also
		// changes which slot Refresh shows.
		if (!cachedGameController.HasBoughtGold)
		{
			cachedGameController.HasBoughtGold = true;
				
			if(FirstTimeBuyer != null)
			{
				Singleton<StoreManager>.Instance.DisableSale(FirstTimeBuyer);
			}
		}
		
		cachedGameController.SaveableActions++;
		// Gold is saved before the store is told the transaction is finished.
		cachedGameController.SaveData();
			
		SoundManager.Instance.PlaySoundType(ClickerSound.storePurchase, 0.175f);
		Singleton<StoreManager>.Instance.FinishTransaction(transaction);
		
		// The cast truncates toward zero, e.g. 1500.7 gold is reported as 1500.
		SendPurchaseAnalytics(transaction, (int)goldReward);
	}

	/// <summary>
	/// Maps pack names to popup art keys; any unrecognised name falls back to "pack1".
	/// </summary>
	private void OpenGoldPurchasePopup(double amount, string name)
	{
		if (name == "XSmall")
		{
			SingletonInstance<PurchasePopup>.Instance.OpenPurchasePopup("pack1", amount);
		}
		else if (name == "Small")
		{
			SingletonInstance<PurchasePopup>.Instance.OpenPurchasePopup("pack2", amount);
		}
		else if (name == "Medium")
		{
			SingletonInstance<PurchasePopup>.Instance.OpenPurchasePopup("pack3", amount);
		}
		else if (name == "Large")
		{
			SingletonInstance<PurchasePopup>.Instance.OpenPurchasePopup("pack4", amount);
		}
		else if (name == "XLarge")
		{
			SingletonInstance<PurchasePopup>.Instance.OpenPurchasePopup("pack5", amount);
		}
		else
		{
			SingletonInstance<PurchasePopup>.Instance.OpenPurchasePopup("pack1", amount);
		}
	}
	
	private void SendPurchaseAnalytics(Transaction transaction, int goldAmount)
	{
		string receipt;
		IPurchaseInformation pricing;
		Purchasing purchasing;
		ExtractPricingAndPurchasing(transaction, out receipt, out pricing, out purchasing);

		StoreProduct loadedProduct = transaction.Product;

		// Nothing is reported unless both pricing and purchasing info exist.
		if (pricing == null || purchasing == null)
		{
			Log.Debug("No pricing or purchasing info was available for product: " + loadedProduct.name);
			return;
		}
			
		string productIdentifier = string.Empty;

		// The Google Play identifier is reported on every platform.
		productIdentifier = purchasing.GooglePlay;

		// Zero-gold awards, such as the dog companion, skip the currency event.
		if (goldAmount > 0)
		{
			ClickerAnalytics.Instance.ReportCurrencyGained(goldAmount, productIdentifier, "Gold");
		}

		ClickerAnalytics.Instance.ProductPurchasedEvent(
			productIdentifier, 
			loadedProduct.Category,
			(float)pricing.GetPrice(),
			pricing.GetLocalisedPrice(),
			pricing.GetCurrencyCode(),
			false,
			receipt,
			transaction.ToDictionary());
	}

	/// <summary>
	/// Pricing prefers the product's own purchase information and falls back to the defaults; it is
	/// null if both are missing. Purchasing never falls back.
	/// </summary>
	private static void ExtractPricingAndPurchasing(Transaction transaction, out string receipt, out IPurchaseInformation pricing,
		out Purchasing purchasing)
	{
		var loadedProduct = transaction.Product;
		receipt = transaction.Receipt;

		pricing = null;
		if (loadedProduct.PurchaseInformation.Pricing != null)
		{
			pricing = loadedProduct.PurchaseInformation.Pricing;
		}
		else if (loadedProduct.DefaultPurchaseInformation.Pricing != null)
		{
			pricing = loadedProduct.DefaultPurchaseInformation.Pricing;
		}

		purchasing = transaction.Product.PurchaseInformation;
	}

	public void SwitchToIAPStore()
	{
		if (IAPStoreToggle != null)
		{
			// The toggle must belong to a ToggleGroup, or this throws. Clearing first, then
			// notifying, keeps the group's state consistent.
			IAPStoreToggle.group.SetAllTogglesOff();
			IAPStoreToggle.isOn = true;
			IAPStoreToggle.group.NotifyToggleOn(IAPStoreToggle);
		}
	}
	
	public void SwitchToBoostsStore()
	{
		if (BoostsStoreToggle != null)
		{
			BoostsStoreToggle.group.SetAllTogglesOff();
			BoostsStoreToggle.isOn = true;
			BoostsStoreToggle.group.NotifyToggleOn(BoostsStoreToggle);
		}
	}

	/// <summary>
	/// Static, so every instance shares it and it outlives the screen. It holds the gold a finished
	/// rewarded ad should pay.
	/// </summary>
	public static int FreeGoldAds = 0;

	private bool m_isOfferwallOpen = false;
	private int m_offerwallCreditOwed = 0;
	private int m_totalOfferwallCreditEarned = 0;

	// Updates the offerwall credit values managed by iron source
	public void LoadOfferwallCredits()
	{
		Log.Debug("LoadOfferwallCredits");
		Advertising.LoadOfferCredits();
	}
	
	public void OpenOfferwall() {
		UnityEngine.Debug.Log ("OpenOfferwall");
		AdUtils.loadRewardVideoAdFreeGold ();
	}

	public void OfferwallAdCredited(int credit, int totalCredits)
	{
		Log.Debug("OfferwallAdCredited | credit: {0}, total owed: {1} (from IronSource)", credit, totalCredits);

		// check for adds we didn't get the callback for
		int difference = totalCredits - (m_totalOfferwallCreditEarned + m_offerwallCreditOwed + credit);
		if (difference > 0) {
			Log.Debug ("OfferwallAdCredited | Found unpaid credit {0}.", difference);
		}
		
		if (difference != 0)
		{
			m_offerwallCreditOwed += difference;
			Log.Debug ("AddOfferwallCredit {0} ({1} was added)", m_offerwallCreditOwed, difference);
		}
	}
	
	public void OfferwallOpened()
	{
		UnityEngine.Debug.Log ("OfferwallOpened");
		Log.Debug("OfferwallOpened");
		m_isOfferwallOpen = true;
	}
	
	public void OfferwallClosed()
	{
		Log.Debug("OfferwallClosed credit: {0}", m_offerwallCreditOwed);
		
		m_isOfferwallOpen = false;

		AwardOfferwallCredit();
	}
	
	// attempt to add gold if any was credited
	private void AwardOfferwallCredit()
	{
		// The amount paid is whatever FreeGoldAds holds, replacing any owed value. Zeroing
		// FreeGoldAds afterwards makes each reward pay once.
		m_offerwallCreditOwed=FreeGoldAds;

		if (m_offerwallCreditOwed > 0)
		{
			SingletonInstance<PurchasePopup>.Instance.OpenPurchasePopup("pack1", m_offerwallCreditOwed);
			
			ClickerGameController.Instance.AddGold(m_offerwallCreditOwed);
		
			// log the analytics
			ClickerAnalytics.Instance.ReportCurrencyGained(m_offerwallCreditOwed, "OFFERWALL", "Gold");

			m_totalOfferwallCreditEarned += m_offerwallCreditOwed;
			Log.Debug ("AwardOfferwallCredit new total is: {0}", m_totalOfferwallCreditEarned);
			
			ClickerGameController.Instance.SaveableActions++;
			ClickerGameController.Instance.SaveData();
		
			// Forces the storage save as well, so the awarded gold is written at once.
			KeyValueStorage.TempForceSave();

			ResetOfferwallCredit();
			
		}
		FreeGoldAds=0;
	}

	// Reset the gold purchase from the offerwall. This only happens when
	// the gold has been awarded.
	private void ResetOfferwallCredit()
	{	
		if (m_offerwallCreditOwed != 0)
		{
			m_offerwallCreditOwed = 0;
		}

		Log.Debug ("ResetOfferwallCredit");
	}

	#region APS

	/// <summary>
	/// Runs only after the DoomsdayIntro tutorial is complete.
	/// </summary>
	public void ProcessPromotedIAPIfNeeded()
	{
		var storeManager = Singleton<StoreManager>.Instance;
		// The game has probably already made the necessary calls to Unity services here but this
		// function sweeps over the possibility it hasn't.
		if (TutorialManager.Instance.IsComplete(Tutorial.TutorialType.DoomsdayIntro)
		    && storeManager.SupportsAppStorePromotion()
		    && storeManager.CanContinueAppStorePurchase())
		{
			storeManager.ContinueAppStorePurchase();
		}
	}

	private void MakeProductsVisibleInStore()
	{
		// Runs once per instance. The flag is set even if the individual visibility updates fail.
		if (m_hasUpdatedProductVisibility)
		{
			return;
		}

		Log.Debug("IAPStoreController::MakeProductsVisibleInStore");
		
		ProductCatalogue catalogue = Singleton<StoreManager>.Instance.Catalogue;
		List<StoreProduct> products = catalogue.Products;

		for (int productIndex = 0; productIndex < products.Count; ++productIndex)
		{
			// Only the first purchasing entry's iTunesConnect ID is used; products without
			// purchasing entries are skipped.
			List<Purchasing> purchaseInformation = products[productIndex].ProductPurchasing;
			if (purchaseInformation == null || purchaseInformation.Count == 0)
			{
				continue;
			}
			Purchasing purchasing = purchaseInformation[0];
			PromotedProductVisibility promotedProduct = new PromotedProductVisibility(purchasing.iTunesConnect, PromotedProductVisibility.PRODUCT_VISIBLE_VISIBILITY);
			Singleton<StoreManager>.Instance.UpdatePromotedProductVisibility(promotedProduct);
			Log.Debug("IAPStoreController::MakeProductsVisibleInStore | Updating visibility of {0} (attempting)", promotedProduct.ProductId);
		}

		m_hasUpdatedProductVisibility = true;
	}
	
	#endregion

	/// <summary>
	/// Name and sprite pairs passed to each item's SetData.
	/// </summary>
	[Serializable]
	public class IAPImage
	{
		public string Name;
		public Sprite Image;
	}

	private void Update (){
		// Runs every frame, so TopItem and IAPgrid stay hidden whatever other code does. A missing
		// step in the path makes Find return null, and the next call throws.
		this.gameObject.transform.Find("Graphics").Find("Content").Find("IAP").Find("IAPScrollContainer").Find("IAPList").Find("TopItem").gameObject.SetActive(false);
		this.gameObject.transform.Find("Graphics").Find("Content").Find("IAP").Find("IAPScrollContainer").Find("IAPList").Find("IAPgrid").gameObject.SetActive(false);
	}

	public void FreeGoldAdsSuccess(string succ){
		// A successful rewarded ad grants 2 gold through the offerwall award path.
		FreeGoldAds = 2;
		AwardOfferwallCredit();
	}

	public void FreeGoldAdsError(string _content){
		MessagePopup.ShowOfflineMessage();
	}

	private void Start (){

		// The offerwall entry and the Gold tab appear only when ads have not been removed. Start
		// runs once, so later changes to that setting are not reflected here.
		if(!AdUtils.getIsRemoveAd()){
			this.gameObject.transform.Find("Graphics").Find("Content").Find("IAP").Find("IAPScrollContainer").Find("IAPList").Find("Offerwall").gameObject.SetActive(true);
			this.gameObject.transform.Find("Graphics").Find("ScreenTabs").Find("TabsGroup").Find("Gold").gameObject.SetActive(true);
		}else{
			this.gameObject.transform.Find("Graphics").Find("Content").Find("IAP").Find("IAPScrollContainer").Find("IAPList").Find("Offerwall").gameObject.SetActive(false);
			this.gameObject.transform.Find("Graphics").Find("ScreenTabs").Find("TabsGroup").Find("Gold").gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// Same award as AwardPiggyBankPurchase, but with no transaction to finish and no purchase
	/// analytics.
	/// </summary>
	public void PiggySuccess(string succ){

		SingletonInstance<PiggybankPopup>.Instance.Close();
		SingletonInstance<PurchasePopup>.Instance.OpenPurchasePopup("gold_stash", SingletonInstance<PiggybankManager>.Instance.Gold);
		
		var grantedGold = SingletonInstance<PiggybankManager>.Instance.Gold;
		SingletonInstance<PiggybankManager>.Instance.Claim();
		
		Refresh();

		ClickerAnalytics.Instance.ReportBreakPiggyBank(grantedGold);

	}

	public void PiggyError(string error){
		MessagePopup.ShowOfflineMessage();
	}

}
