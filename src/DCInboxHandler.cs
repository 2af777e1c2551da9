using System;
using System.Collections;
using System.Collections.Generic;
using Core = MelriLor.Core;
using FenbeLio = MelriLor.FenbeLio;
using MelriLor.Core.Storage;
using MelriLor.Store;
using UnityEngine;

[RequireComponent(typeof(StoreMessaging))]
public class DCInboxHandler : MonoBehaviour
{
	public enum MessageSubtype
	{
		CurrencyReward,
		OddballReward,
		MaxType
	}
	
	public enum MessageIAPReward
	{
		None,
		DogCompanion,
		MaxType
	}
	
	private const string c_appMessagesStorageKey = "DCI_AppMsgs";
	private const string c_xperiaMessageKey = "XperiaReceived";

	private static DCInboxHandler m_instance;
	private FenbeLio.Services.UserService m_userService;
	private FenbeLio.Services.MessagingService m_messagingService;
	private StoreMessaging m_saleMessageHandler;
	
	[SerializeField] private int m_daysToRetainAppMessageHistory = 1;

	public static DCInboxHandler Instance {
		get {
			if (m_instance == null) {
				m_instance = FindObjectOfType<DCInboxHandler>();
			}
			
			return m_instance;
		}
	}
	
	public DCInboxPopup InboxPopup { get; private set; }
	
	private bool m_isQuerying = false;
	private bool m_hasReceivedXperiaGift = false;
	private bool m_isXperia = false;
	
	private IEnumerator Start() {
		// The user service is read straight after this wait, so both the service manager and the
		// user service must exist before any subscription happens.
		yield return new WaitUntil(() => FenbeLio.CoreObjectManager.ServiceManager != null && FenbeLio.CoreObjectManager.ServiceManager.GetService<FenbeLio.Services.UserService>() != null);

		// Get the cached services.
		m_userService = FenbeLio.CoreObjectManager.ServiceManager.GetService<FenbeLio.Services.UserService>();
		m_messagingService = FenbeLio.CoreObjectManager.ServiceManager.GetService<FenbeLio.Services.MessagingService>();
		
		// Get the cached SaleMessaging handler.
		m_saleMessageHandler = GetComponent<StoreMessaging>();
		
		// Override these properties.
		m_saleMessageHandler.RefreshMessagesOnLogin = false;
		// The inbox is polled here on login and resume instead, so the store handler's own
		// refreshes are turned off to avoid a second fetch.
		m_saleMessageHandler.RefreshMessagesOnResume = false;
		
		// Subscribe to the login change event so we know when to auto get messages.
		m_userService.LoginChanged += OnLoginChanged;
		Core.Application.ApplicationPaused += OnApplicationPaused;
		
		// Determine whether this is a Xperia device.
		string manufacterString = Core.Parameters.Manufacter;
		
		if (!string.IsNullOrEmpty(manufacterString)) {
			manufacterString = manufacterString.ToLower();
			// Matching is case-insensitive because the string is lowered first; a null or empty
			// manufacturer never counts as a gift device.
			m_isXperia = manufacterString.Contains("xperia") || manufacterString.Contains("sony");
		} else {
			m_isXperia = false;
		}

		Core.Log.Debug("IsXperia: {0} | {1}", m_isXperia, Core.Parameters.Manufacter);
		StartCoroutine(PurgeOutOfDateReadAppMessages());
	}
	
	public Dictionary<string, object> ToDictionary()
	{
		Dictionary<string, object> dataDict = new Dictionary<string, object>();
		dataDict.Add(c_xperiaMessageKey, m_hasReceivedXperiaGift);
		
		return dataDict;
	}
	
	public void FromDictionary(Dictionary<string, object> data)
	{
		object boolObj = null;
		
		// A save without the key, such as one made before this flag existed, loads as not yet
		// gifted.
		if (data.TryGetValue(c_xperiaMessageKey, out boolObj)) {
			m_hasReceivedXperiaGift = Convert.ToBoolean(boolObj);
		} else {
			m_hasReceivedXperiaGift = false;
		}
	}
	
	private void OnLoginChanged(FenbeLio.User user) {
		// Return early if the user doesn't exist.
		if (user == null) {
			return;
		}

		StartCoroutine(PollInbox());
	}
	
	private void OnApplicationPaused(bool paused) {
		// Return early if we're paused.
		if (paused) {
			return;
		}

		if (m_userService.IsCurrentUserAuthenticated) {
			StartCoroutine(PollInbox());
		}
	}

	private IEnumerator PollInbox() {
		// Login and resume both start a poll: one already running handles the messages, so a
		// second one would pay them again.
		if (m_isQuerying) {
			yield break;
		}

		m_isQuerying = true;

		// Wait till this is valid.
		yield return new WaitUntil(() => FenbeLio.CoreObjectManager.ServerConnection != null && FenbeLio.CoreObjectManager.ServerConnection.IsReady);

		FenbeLio.AsyncFenbeLioOperation<bool>  fetchOp = m_messagingService.RefreshMessages();

		while (!fetchOp.IsComplete) {
			yield return null;
		}

		yield return new WaitUntil(() => ClickerGameController.Instance != null && InvestorManager.Instance != null);

		List<FenbeLio.Services.Message> messages = m_messagingService.AllMessages;
		int numMessages = messages.Count;
		FenbeLio.Services.Message message;
		MessageSubtype messageSubtype;
		
		for (int i = 0; i < numMessages; i++) {
			message = messages[i];
			
			// App-wide messages are tracked locally, so skip any that were already handled.
			if (!message.IsUserMessage && HasAppMessageHasBeenRead(message)) {
				continue;
			}
			
			// A message with no subtype or an unparsable one is marked read so it is not fetched
			// again; a parsed subtype outside the handled cases is left unread and untouched.
			if (!string.IsNullOrEmpty(message.Subtype) && Enum.TryParse(message.Subtype, out messageSubtype)) {
				switch (messageSubtype) {
					case MessageSubtype.CurrencyReward:
						// Messages are handled one at a time, each waiting for its popup to close,
						// so popups never stack.
						yield return StartCoroutine(HandleCurrencyRewardMessage(message));
						break;
					
					case MessageSubtype.OddballReward:
						yield return StartCoroutine(HandleOddballRewardMessage(message));
						break;
				}
			} else {
				message.MarkMessageRead();
			}
		}

		m_isQuerying = false;
	}

	private IEnumerator HandleOddballRewardMessage(FenbeLio.Services.Message message) {
		int oddballID;
		
		// Get the oddball ID.
		if (FenbeLio.Helpers.TryGetTypedValue(message.Data, "OddballID", 0, out oddballID)) {
			yield return new WaitUntil(() => OddballManager.Instance != null);

			OddballManager oddballManager = OddballManager.Instance;

			// Granting while the gatcha runs could clash with its own oddball award, so this waits
			// until it has finished.
			yield return new WaitWhile(() => oddballManager.GatchaActive);

			Popup popup = SingletonInstance<PopupManager>.Instance.Get("OddballIndividualPopup");
			OddballUIIndividualPopup oddballPopup = popup.GetComponent<OddballUIIndividualPopup>();

			// An out-of-range or invalid ID leaves the message unread, so it is retried on the
			// next poll.
			if (oddballID >= 0 && oddballID < oddballManager.Oddballs.Count) {
				Oddball oddball = OddballManager.Instance.Oddballs[oddballID];

				if (oddballPopup != null && oddball != null && oddball.IsValid) {
					oddballManager.AddOddball(oddball);
					ClickerGameController.Instance.SaveableActions ++;
					// The save is forced before marking read so that a crash cannot lose the
					// reward after the server has recorded it as claimed.
					ClickerGameController.Instance.SaveData(false);
					Core.Storage.KeyValueStorage.TempForceSave();
					message.MarkMessageRead();

					if (!message.IsUserMessage) {
						MarkAppMessageRead(message);
					}
					
				string title = string.Empty;
				string messageText = string.Empty;
				FenbeLio.Helpers.TryGetTypedValue(message.Data, "title", string.Empty, out title);
				FenbeLio.Helpers.TryGetTypedValue(message.Data, "text", string.Empty, out messageText);

					if (InboxPopup == null) {
						InboxPopup = FindObjectOfType<DCInboxPopup>();
					}

					if (InboxPopup != null) {
						yield return InboxPopup.ShowModalPopup(title, messageText, 0d, 0, 0d, MessageIAPReward.None);
					}
					oddballPopup.OpenPopup(oddball);
				}
			}
		}
	}
	
	private IEnumerator HandleCurrencyRewardMessage(FenbeLio.Services.Message message) {
		string title = string.Empty;
		string messageText = string.Empty;
		double mutants = 0d;
		int premiumCurrency = 0;
		double softCurrency = 0d;
		int iapReward = 0;
		
		FenbeLio.Helpers.TryGetTypedValue(message.Data, "title", string.Empty, out title);
		FenbeLio.Helpers.TryGetTypedValue(message.Data, "text", string.Empty, out messageText);
		FenbeLio.Helpers.TryGetTypedValue(message.Data, "Mutants", "0.0", out string mutantString);
		FenbeLio.Helpers.TryGetTypedValue(message.Data, "PC", 0, out premiumCurrency);
		FenbeLio.Helpers.TryGetTypedValue(message.Data, "SC", "0.0", out string scString);
		// This repeats the read just above and leaves scString unchanged.
		FenbeLio.Helpers.TryGetTypedValue(message.Data, "SC", "0.0", out scString);
		FenbeLio.Helpers.TryGetTypedValue(message.Data, "IAP", 0, out iapReward);
		
		// Amounts arrive as strings so large doubles survive the transport; anything unparsable
		// counts as zero.
		if (!double.TryParse(mutantString, out mutants)) {
			mutants = 0d;
		}
		
		if (!double.TryParse(scString, out softCurrency)) {
			softCurrency = 0d;
		}

		// Make sure we give at least one of these to the user before marking the notification read.
		if (mutants > 0d || premiumCurrency > 0 || softCurrency > 0d || iapReward > 0) {
			if (InboxPopup == null) {
				InboxPopup = FindObjectOfType<DCInboxPopup>();
			}

			if (InboxPopup != null) {
				yield return StartCoroutine(InboxPopup.ShowModalPopup(title, messageText, softCurrency, premiumCurrency, mutants, (MessageIAPReward)iapReward));
			}


			// Currency is granted only after the popup closes; if no popup is found the grant
			// still happens at once.
			ClickerGameController.Instance.AddCash(softCurrency, false);
			ClickerGameController.Instance.AddGold(premiumCurrency);
			ClickerAnalytics.Instance.ReportCurrencyGained(premiumCurrency, "INBOX", "Gold");
			InvestorManager.Instance.AddSharesBonus(mutants);

			ClaimIAPReward((MessageIAPReward)iapReward);

			ClickerGameController.Instance.SaveableActions ++;
			ClickerGameController.Instance.SaveData(false);
			Core.Storage.KeyValueStorage.TempForceSave();
			message.MarkMessageRead();

			if (!message.IsUserMessage) {
				MarkAppMessageRead(message);
			}
		}
	}

	private void ClaimIAPReward(MessageIAPReward iapType) {
		string productID = null;
		
		switch (iapType) {
			case MessageIAPReward.DogCompanion:
				productID = DogCompanionManager.DogCompanionProductID;
				break;
		}
		
		// If we don't have a valid product ID, then abandon.
		if (productID == null) {
			return;
		}
		
		// Get the product associated with the ID.
		StoreProduct product = null;
		
		// A missing product is logged and skipped, but the caller still marks the message read.
		if (!StoreManager.Instance.Catalogue.TryGetProduct(productID, out product)) {
			Core.Log.Error("Could not find ProductID: " + productID);
			return;
		}
		
		// Manually emulate a transaction so that the user gets the item in their inventory.
		Transaction.Builder transactionBuilder = new Transaction.Builder();
		Transaction transaction = transactionBuilder.SetProduct(product).Build();
		
		ShopManager.Instance.iapController.OnPurchaseSucceeded(transaction);
	}

	public bool CanReceiveXperiaGift()
	{
		// The gift waits until the intro tutorial is done so the player is in the main game when
		// it appears.
		bool tutorialComplete = TutorialManager.Instance.IsComplete(Tutorial.TutorialType.DoomsdayIntro);
		return !m_hasReceivedXperiaGift && m_isXperia && tutorialComplete;
	}
	
	public void ActivateXperiaGift()
	{
		StartCoroutine(HandleXperiaGift());
	}
	
	private IEnumerator HandleXperiaGift()
	{
		if (InboxPopup == null) {
			InboxPopup = FindObjectOfType<DCInboxPopup>();
		}
		
		if (InboxPopup != null) {
			yield return StartCoroutine(InboxPopup.ShowModalPopup("Xperia_Title", "Xperia_Message", 0d, 1150, 0d, MessageIAPReward.None));
		}
		
		// The shown amount and the granted amount must stay equal; both are 1150.
		ClickerGameController.Instance.AddGold(1150d);
		ClickerAnalytics.Instance.ReportCurrencyGained(1150d, "INBOX", "Gold");
		
		// The flag is set before saving so the saved state records the gift and it cannot be
		// granted twice.
		m_hasReceivedXperiaGift = true;
		
		ClickerGameController.Instance.SaveableActions ++;
		ClickerGameController.Instance.SaveData(false);
		Core.Storage.KeyValueStorage.TempForceSave();
	}
	
	private IEnumerator PurgeOutOfDateReadAppMessages() {
		// Wait till this is valid.
		yield return new WaitUntil(() => FenbeLio.CoreObjectManager.ServerConnection != null && FenbeLio.CoreObjectManager.ServerConnection.IsReady);

		FenbeLio.Services.TimeService timeService = FenbeLio.CoreObjectManager.ServiceManager.GetService<FenbeLio.Services.TimeService>();
		timeService.Synchronise(false);

		// Expiry is compared with server time, not device time, so changing the device clock
		// cannot keep or drop entries early.
		yield return new WaitUntil(() => timeService.ServerTimeReliability == FenbeLio.Services.TimeService.Reliability.TimeReliable);

		ListValue valueList;
		
		if (KeyValueStorage.TryGetKeyValue(c_appMessagesStorageKey, out valueList)) {
			int numMessageInfos = valueList.Count;
			int i;
			bool shouldRemove;
			string msgInfo;
			string[] msgInfoParts;
			long epoch;
			DateTime timestamp;
			
			// Walking backwards lets entries be removed by index without skipping the next one.
			for (i = numMessageInfos - 1; i >= 0; i--) {
				shouldRemove = true;
				msgInfo = valueList[i].ToString();
				
				if (msgInfo != null) {
					msgInfoParts = msgInfo.Split(',');
					epoch = 0L;
					
					// Entries that cannot be parsed are removed. The stored expiry is in
					// milliseconds, hence the division by 1000; for example 1700000000000 becomes
					// 1700000000 seconds.
					if (msgInfoParts.Length > 1 && long.TryParse(msgInfoParts[1], out epoch)) {
						timestamp = FenbeLio.Helpers.EpochTimeToUTCTime(epoch / 1000L);
						
						// An entry is kept until its expiry plus the retention days has passed, so
						// a message still served just before expiry is not granted twice.
						if (timestamp + new TimeSpan(m_daysToRetainAppMessageHistory, 0, 0, 0) > timeService.ComputedCurrentServerTime) {
							shouldRemove = false;
						}
					}
				}
				
				if (shouldRemove) {
					valueList.RemoveAt(i);
				}
			}
			
			KeyValueStorage.SetList(c_appMessagesStorageKey, valueList);
			KeyValueStorage.Flush();
		}
	}
	
	private bool HasAppMessageHasBeenRead(FenbeLio.Services.Message message) {
		ListValue valueList;
		
		if (KeyValueStorage.TryGetKeyValue(c_appMessagesStorageKey, out valueList)) {
			foreach (Value value in valueList) {
				string msgInfo = value.ToString();
				
				if (msgInfo != null) {
					string[] msgInfoParts = msgInfo.Split(',');
					
					// Only the GUID, the part before the comma, identifies the message; the expiry
					// part is used only for purging.
					if (msgInfoParts.Length > 0 && msgInfoParts[0] == message.GUID) {
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	private void MarkAppMessageRead(FenbeLio.Services.Message message) {
		ListValue valueList;
		bool valueListExists = false;
		
		valueListExists = KeyValueStorage.TryGetKeyValue(c_appMessagesStorageKey, out valueList);
		
		if (valueListExists) {
			// Each entry is stored as "GUID,expiry" so the purge can later drop it without knowing
			// the message.
			valueList.Add(String.Format("{0},{1}", message.GUID, message.ExpiryTime));
			KeyValueStorage.SetList(c_appMessagesStorageKey, valueList);
		} else {
			KeyValueStorage.SetList(c_appMessagesStorageKey, new Value[] { String.Format("{0},{1}", message.GUID, message.ExpiryTime) });
		}
		
		// Flushed at once so the read record survives a crash before the next save.
		KeyValueStorage.Flush();
	}
}
