/*
 * Sends push notifications to the player's friends once the manager has reported both a Facebook
 * login and a friend data update. The first time both have happened, up to MaxNotifications friend
 * ids are copied into a pending list and the game is saved. Every later check retries whatever is
 * still pending. The pending list and the generated flag are saved and restored through
 * ToDictionary and FromDictionary, so the list is generated at most once across sessions.
 */
using MelriLor.Core;
using MelriLor.FenbeLio;
using MelriLor.FenbeLio.Services;
using MelriLor.FenbeLio.Services.Configuration;
using UnityEngine;
using System.Collections.Generic;

public class OddballSocialNotifications
{
	const int MaxNotifications = 20;

	bool m_facebookLogin;
	bool m_friendDataUpdated;
	bool m_generatedList;

	/// <summary>
	/// Holds FenbeLio ids as strings so the list round-trips through ToDictionary and FromDictionary.
	/// </summary>
	List<string> m_notificationsYetToSend;

	/// <summary>
	/// Number of sends still waiting for a callback; while it is above zero, SendPushNotifications
	/// returns at once, so only one batch is in flight at a time.
	/// </summary>
	int m_waitingForCount = 0;

	public OddballSocialNotifications(OddballSocialManager manager)
	{
		Manager = manager;
		// Both handlers set a flag and call CheckForNotifications, so sending waits until both
		// events have fired, in either order.
		Manager.OnFBLoggedIn += OnFacebookLoggedIn;
		Manager.OnFriendsUpdated += OnFriendDataUpdated;

		m_notificationsYetToSend = new List<string>();
	}

	OddballSocialManager Manager { get; set; }

	void OnFacebookLoggedIn(bool firstLogin)
	{
		m_facebookLogin = true;
		CheckForNotifications();
	}

	void OnFriendDataUpdated()
	{
		m_friendDataUpdated = true;
		CheckForNotifications();
	}

	void CheckForNotifications()
	{
		Log.Debug("NotificationsYetToSend Checking");

		if (m_facebookLogin && m_friendDataUpdated)
		{
			if (!m_generatedList)
			{
				GenerateNotificationsUserList();
				m_generatedList = true;

				ClickerGameController.Instance.SaveData();
			}

			Log.Debug("NotificationsYetToSend Trying to send: " + m_notificationsYetToSend.Count);
			SendPushNotifications();
		}
	}

	void GenerateNotificationsUserList()
	{
		Log.Debug("NotificationsYetToSend generating list");

		int count = Manager.ValidFriendFenbeLioID.Count;

		for (int i = 0; i < count; i++)
		{
			long userId = Manager.ValidFriendFenbeLioID[i];
			m_notificationsYetToSend.Add(userId.ToString());

			// Stops after MaxNotifications entries: with 35 friends, indexes 0 to 19 are added and
			// the loop breaks when i + 1 reaches 20.
			if (i + 1 >= MaxNotifications)
				break;
		}
	}


	void SendPushNotifications()
	{
		if (m_notificationsYetToSend == null || m_notificationsYetToSend.Count < 1)
			return;

		if (m_waitingForCount > 0)
			return;

		var fenbelioManager = Singleton<TIRPCubedManager>.Instance;
		if (fenbelioManager == null)
			return;

		var fenbelio = fenbelioManager.FenbeLioManager;
		if (fenbelio == null)
			return;

		var userService = fenbelio.GetService<UserService>();
		if (userService == null)
			return;

		var messageService = fenbelio.GetService<MessagingService>();
		if (messageService == null)
			return;

		var locService = LocalizationManager.Instance;
		if (locService == null)
			return;

		if (Manager == null)
			return;

		if (Manager.UserData == null)
		{
			//this shouldn't happen
			return;
		}

		if (Manager.UserData.username == null)
		{
			//this shouldn't happen
			return;
		}

		Dictionary<string, object> data = new Dictionary<string, object>();
		int count = m_notificationsYetToSend.Count;
		// Set to the full count up front; each unparseable entry subtracts one below, and each
		// send callback subtracts one in PushSendComplete.
		m_waitingForCount = count;
		List<string> invalidNots = new List<string>();

		// Titles and messages are paired by index, so only indexes present in both arrays are
		// drawn; with three of each, Random.Range returns 0, 1 or 2.
		int randomNotCount = Mathf.Min(Manager.FriendPushMessages.Length, Manager.FriendPushTitles.Length);

		for (int i = 0; i < count; i++)
		{
			long userId = 0;
			if (!long.TryParse(m_notificationsYetToSend[i], out userId))
			{
				m_waitingForCount -= 1;
				invalidNots.Add(m_notificationsYetToSend[i]);
				continue;
			}

			int index = Random.Range(0, randomNotCount);

			// The second argument is the fallback text; the message's {0} is filled with the
			// sender's name.
			string title = locService.GetLocalizedText(Manager.FriendPushTitles[index], "Doomsday Clicker");
			string message = locService.GetLocalizedText(Manager.FriendPushMessages[index], "{0} connected their SPACE BASE! They’re generating you GOLD!");
			string msg = string.Format(message, GetCurrentUserName(userService));

			messageService.SendUserMessageWithPush(userId, data, MessageType.Text, MessagePushLevel.DataPacket, title, msg, null, (isSuccess, id) =>
			{
				PushSendComplete(isSuccess, id);
			});
		}

		m_notificationsYetToSend.RemoveRange(invalidNots);
	}

	string GetCurrentUserName(UserService userService)
	{
		//grab the current user name, else the user name from FB (maybe this is no longer up to date)
		if (userService.CurrentUser != null && userService.CurrentUser.IsAuthenticated)
		{
			return userService.CurrentUser.Name;
		}

		return Manager.UserData.username;
	}

	void PushSendComplete(bool success, long userId)
	{
		m_waitingForCount -= 1;

		// Only successful sends leave the pending list; failed ids stay and are retried on the
		// next check, and the game is saved once the last callback arrives.
		if (success)
		{
			m_notificationsYetToSend.Remove(userId.ToString());
		}

		if (m_waitingForCount <= 0)
		{
			//save
			ClickerGameController.Instance.SaveData();
		}
	}

	public Dictionary<string, object> ToDictionary()
	{
		Dictionary<string, object> data = new Dictionary<string, object>();

		Log.Debug("NotificationsYetToSend Saving");
		data.Add("NotificationsYetToSend", m_notificationsYetToSend);

		data.Add("GeneratedList", m_generatedList);

		return data;
	}

	public void FromDictionary(Dictionary<string, object> data)
	{
		object obj = null;
		Log.Debug("NotificationsYetToSend Loading");
		if (data.TryGetValue("NotificationsYetToSend", out obj))
		{
			// Entries are expected as a list of objects; items that are not strings are dropped,
			// and a value that is not a list leaves the current pending list in place.
			List<object> list = obj as List<object>;
			List<string> strList = new List<string>();
			if (list != null)
			{
				for (int i = 0; i < list.Count; ++i)
				{
					string item = list[i] as string;
					if (item != null)
					{
						strList.Add(item);
					}
				}
				m_notificationsYetToSend = strList;
			}
			else
			{
				Log.Debug("NotificationsYetToSend null list");
			}
		}
		else
		{
			Log.Debug("NotificationsYetToSend no list");
			m_notificationsYetToSend = new List<string>();
		}

		// A missing flag reads as false, so the list is generated again after the next login and
		// friend update.
		if (data.TryGetValue("GeneratedList", out obj))
		{
			m_generatedList = System.Convert.ToBoolean(obj);
		}
		else
		{
			m_generatedList = false;
		}
	}
}
