// Stand-in for the Facebook SDK for Unity: FB, the calls the game makes. The user and the friends
// who play come from facebook.json in the data folder ({"id", "name", "friends": [{"id", "name"}]});
// without it a local user with no friends. Login succeeds for that user (unless a test cancels it)
// and is kept in the data folder, so Init restores it on the next start as the SDK's cached token
// does; app requests are kept in a list, and they and feed shares are answered as sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public enum HttpMethod
	{
		GET,
		POST
	}

	/// <summary>
	/// The game passes it through FacebookAppRequestConfig and names no value of it.
	/// </summary>
	public enum OGActionType
	{
	}

	/// <summary>
	/// An app request as the game sent it; To is null when the user picks the friends.
	/// </summary>
	public class AppRequestSent
	{
		public string Message;
		public string[] To;
		public string Data;
	}

	/// <summary>
	/// Callbacks are typed System.Action&lt;T&gt; rather than FacebookDelegate&lt;T&gt;: that delegate is
	/// declared by the game itself (src/Facebook/Unity/Utilities.cs), which this assembly cannot see.
	/// Every caller passes a method or an anonymous method, which converts to either. Each callback
	/// runs before the call returns.
	/// </summary>
	public static class FB
	{
		private const string c_localUserId = "100000000000001";
		private const string c_localUserName = "Local Player";
		private const string c_userFile = "facebook.json";
		private const string c_loginFile = "facebook_login.json";

		/// <summary>
		/// Granted by the login: public_profile and each permission asked for.
		/// </summary>
		private static List<string> s_grantedPermissions = new List<string>();

		/// <summary>
		/// Set by tests only: while true the user cancels every login dialog.
		/// </summary>
		public static bool CancelLogins;

		public static readonly List<AppRequestSent> AppRequests = new List<AppRequestSent>();

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		/// <summary>
		/// Restores the login kept by an earlier start.
		/// </summary>
		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			string path = DataFile(c_loginFile);
			if (File.Exists(path))
			{
				s_grantedPermissions = JsonSerializer.Deserialize<List<string>>(File.ReadAllText(path));
				AccessToken.CurrentAccessToken = new AccessToken(UserId());
			}
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void ActivateApp()
		{
		}

		/// <summary>
		/// Logs the user in, granting public_profile and every permission asked for (empty entries
		/// aside); a second call while logged in adds the newly asked permissions. The token is the
		/// user's id. A cancelled dialog leaves the login as it was.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
		{
			if (CancelLogins)
			{
				if (callback != null)
					callback(new FacebookResult("{\"cancelled\":true}", null));
				return;
			}

			if (!s_grantedPermissions.Contains("public_profile"))
				s_grantedPermissions.Add("public_profile");
			foreach (string permission in permissions)
			{
				if (!string.IsNullOrEmpty(permission) && !s_grantedPermissions.Contains(permission))
					s_grantedPermissions.Add(permission);
			}
			AccessToken.CurrentAccessToken = new AccessToken(UserId());
			File.WriteAllText(DataFile(c_loginFile), JsonSerializer.Serialize(s_grantedPermissions));

			var answer = new Dictionary<string, object>
			{
				{ "user_id", UserId() },
				{ "access_token", AccessToken.CurrentAccessToken.TokenString },
				{ "granted_permissions", s_grantedPermissions }
			};
			if (callback != null)
				callback(new FacebookResult(JsonSerializer.Serialize(answer), null));
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			s_grantedPermissions.Clear();
			File.Delete(DataFile(c_loginFile));
		}

		public static void API(string query, HttpMethod method, Action<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			FacebookResult result = Answer(query);
			if (callback != null)
				callback(result);
		}

		public static void API(string query, HttpMethod method, Action<IGraphResult> callback, WWWForm formData)
		{
			FacebookResult result = Answer(query);
			if (callback != null)
				callback(result);
		}

		/// <summary>
		/// Answers, with or without a version prefix and query string: "/me" (id, name and
		/// permissions), "/me/permissions", "/me/friends" (the friends who play) and any
		/// "/{id}/picture" (a blank picture). Other paths, or no one logged in, answer an error.
		/// </summary>
		private static FacebookResult Answer(string query)
		{
			string path = Regex.Replace(query.Split('?')[0], @"^/v\d+\.\d+", string.Empty);
			if (!IsLoggedIn)
				return new FacebookResult(null, "No user is logged in");
			if (path.EndsWith("/picture"))
				return new FacebookResult("{}", null, Texture2D.whiteTexture);

			var permissions = new List<object>();
			foreach (string permission in s_grantedPermissions)
				permissions.Add(new Dictionary<string, object> { { "permission", permission }, { "status", "granted" } });
			var answer = new Dictionary<string, object> { { "data", permissions } };
			if (path == "/me")
			{
				Dictionary<string, object> user = User();
				answer = new Dictionary<string, object>
				{
					{ "id", user["id"] },
					{ "name", user["name"] },
					{ "permissions", answer }
				};
			}
			else if (path == "/me/friends")
			{
				object friends;
				answer = new Dictionary<string, object> { { "data", User().TryGetValue("friends", out friends) ? friends : new List<object>() } };
			}
			else if (path != "/me/permissions")
			{
				return new FacebookResult(null, "Unsupported request: " + path);
			}
			return new FacebookResult(JsonSerializer.Serialize(answer), null);
		}

		public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
			int? maxRecipients, string data, string title, Action<IAppRequestResult> callback)
		{
			SendAppRequest(new AppRequestSent { Message = message, To = ToArray(to), Data = data }, callback);
		}

		public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to,
			string data, string title, Action<IAppRequestResult> callback)
		{
			SendAppRequest(new AppRequestSent { Message = message, To = ToArray(to), Data = data }, callback);
		}

		public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<object> filters,
			IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, Action<IAppRequestResult> callback)
		{
			SendAppRequest(new AppRequestSent { Message = message, Data = data }, callback);
		}

		/// <summary>
		/// Answers with the request's id and its recipients.
		/// </summary>
		private static void SendAppRequest(AppRequestSent request, Action<IAppRequestResult> callback)
		{
			FacebookResult result = new FacebookResult(null, "No user is logged in");
			if (IsLoggedIn)
			{
				AppRequests.Add(request);
				var answer = new Dictionary<string, object> { { "request", AppRequests.Count.ToString() }, { "to", request.To ?? new string[0] } };
				result = new FacebookResult(JsonSerializer.Serialize(answer), null);
			}
			if (callback != null)
				callback(result);
		}

		/// <summary>
		/// Answers with the post's id.
		/// </summary>
		public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription,
			Uri picture, string mediaSource, Action<IShareResult> callback)
		{
			FacebookResult result = new FacebookResult(null, "No user is logged in");
			if (IsLoggedIn)
			{
				result = new FacebookResult(JsonSerializer.Serialize(new Dictionary<string, object> { { "id", UserId() + "_1" } }), null);
			}
			if (callback != null)
				callback(result);
		}

		private static string[] ToArray(IEnumerable<string> ids)
		{
			return ids == null ? null : new List<string>(ids).ToArray();
		}

		private static string DataFile(string name)
		{
			return Path.Combine(Engine.DataPath, name);
		}

		/// <summary>
		/// The user listed in facebook.json, or the local user when there is none.
		/// </summary>
		private static Dictionary<string, object> User()
		{
			string path = DataFile(c_userFile);
			var user = File.Exists(path) ? global::MiniJSON.Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object> : null;
			return user ?? new Dictionary<string, object> { { "id", c_localUserId }, { "name", c_localUserName } };
		}

		private static string UserId()
		{
			return (string)User()["id"];
		}
	}
}
