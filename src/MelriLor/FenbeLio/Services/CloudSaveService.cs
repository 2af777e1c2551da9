/*
 * Packs a user state key, the current Version, the state data and every auth entry of the current
 * user into JSON, and hands it to the virtual WriteToCloud(string). That method does nothing in
 * this class and only passes the payload to overriding classes. Conflicts come in through
 * OnCloudDataConflicted(key, data). Only the profile key is parsed; it sets ConflictedProfile and
 * notifies the virtual hook and then OnConflict. ResolveWithCloud writes that profile back and
 * clears it. Start must run first so that both services are available.
 */
using System;
using System.Collections.Generic;
using Core = MelriLor.Core;
using UnityEngine;

namespace MelriLor.FenbeLio.Services
{
	public class CloudSaveService : OnlineService
	{
		public enum ResolveChoice
		{
			Client,
			Server,
			Cloud,
		}

		public class Profile
		{
			public string	Key		{ get; set; }
			public int		Version { get; set; }

			public Dictionary<string, object> Data { get; set; }
		}

		/// <summary>
		/// The only key that OnCloudDataConflicted acts on; conflicts for any other key are
		/// ignored.
		/// </summary>
		protected const string ProfileKey	= "__PROFILE";
		private const string UserStateKey	= "key";
		private const string UserData		= "data";
		private const string UserVersion	= "version";
		private const string UserAuth		= "auth";
		private const string UserAuthType	= "type";
		private const string UserAuthID		= "id";
		private const string UserAuthToken	= "token";

		private PrivateUserStateService m_privateUserStateService;
		private UserService m_userService;

		/// <summary>
		/// Sent as "version" with every write. Nothing in this class changes it.
		/// </summary>
		public int Version { get; set; }

		/// <summary>
		/// Stays true from a parsed conflict until ResolveWithCloud clears ConflictedProfile.
		/// </summary>
		public bool HasConflict { get { return ConflictedProfile != null; } }

		public Profile ConflictedProfile { get; private set; }

		public Action<Profile> OnConflict;


		public override void Start (IRequestManager requestManager, IOnlineServiceManager serviceManager)
		{
			base.Start (requestManager, serviceManager);

			m_privateUserStateService = serviceManager.GetService<PrivateUserStateService>();
			m_userService = serviceManager.GetService<UserService>();
		}

		public void WriteToCloud()
		{
			WriteToCloud(m_privateUserStateService.LocalDataKey, m_privateUserStateService.LocalData);
		}

		public void WriteToCloud(string userStateKey, Dictionary<string, object> data)
		{
			var requestData = new Dictionary<string, object>();

			requestData.Add(UserStateKey,  userStateKey);
			requestData.Add(UserVersion, Version);
			requestData.Add(UserData, data);

			List<Dictionary<string, object>> authList = new List<Dictionary<string, object>>();
			// When there is no current user, the "auth" entry is still sent, as an empty list.
			if (m_userService.CurrentUser != null)
			{
				var userAuthList = m_userService.CurrentUser.AllAuthServices;
				foreach (var userAuth in userAuthList)
				{
					var auth = new Dictionary<string, object>();
					auth.Add(UserAuthType, userAuth.Type);
					auth.Add(UserAuthID, userAuth.ID);
					auth.Add(UserAuthToken, userAuth.Token);
					authList.Add(auth);
				}
			}
			requestData.Add(UserAuth, authList);

            var jsonData = Core.Json.Serialize(requestData, false, false);

			WriteToCloud(jsonData);
		}

		protected virtual void WriteToCloud(string jsonData)
		{
		}

		protected void OnCloudDataConflicted(string key, string data)
		{
			if (key == ProfileKey)
			{
				var profileData = Core.Json.Deserialize(data) as Dictionary<string, object>;
				if (profileData != null)
				{
					string   userKey		= null;
					// The version is read as a long and narrowed to int with a cast when the
					// profile is built.
					long     userVersion	= 0;
					Dictionary<string, object> userData		= null;

					// All three fields must be present and non-null. Otherwise the conflict is
					// dropped silently, and any earlier ConflictedProfile is left in place.
					if (profileData.TryGetTypedValue(UserStateKey, out userKey) &&
						profileData.TryGetTypedValue(UserVersion, out userVersion) &&
						profileData.TryGetTypedValue(UserData, out userData) &&
						userKey != null && userData != null )
					{
						ConflictedProfile = new Profile();
						ConflictedProfile.Key	 = userKey;
						ConflictedProfile.Version = (int)userVersion;
						ConflictedProfile.Data = userData;

						// The overridable hook runs before any OnConflict subscriber sees the
						// profile.
						OnCloudDataConflicted(ConflictedProfile);

						if (OnConflict != null)
						{
							OnConflict(ConflictedProfile);
						}
					}
				}
			}
		}

		protected virtual void OnCloudDataConflicted(Profile profile)
		{
		}

		public void ResolveWithCloud()
		{
			if (ConflictedProfile != null)
			{
				// Writes the cloud copy's key and data back, but with this service's current
				// Version, not the conflicted profile's Version.
				WriteToCloud(ConflictedProfile.Key, ConflictedProfile.Data);
				ConflictedProfile = null;
			}
			else
			{
				Debug.LogWarning("No conflicted profile");
			}
		}

		public static CloudSaveService CreateService()
		{
			return new CloudSaveService();
		}
	}
}
