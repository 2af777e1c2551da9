// Stand-in for the Facebook SDK for Unity: FB, the calls the game makes. Init and login succeed at
// once for one local user; friends, invites and sharing belong to step 16.
using System;
using System.Collections.Generic;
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
	/// Callbacks are typed System.Action&lt;T&gt; rather than FacebookDelegate&lt;T&gt;: that delegate is
	/// declared by the game itself (src/Facebook/Unity/Utilities.cs), which this assembly cannot see.
	/// Every caller passes a method or an anonymous method, which converts to either. Each callback
	/// runs before the call returns.
	/// </summary>
	public static class FB
	{
		private const string c_localUserId = "100000000000001";
		private const string c_localUserName = "Local Player";
		private const string c_localToken = "local-access-token";
		private const string c_step16 = "Step 16 of 19: Facebook friends and sharing";

		/// <summary>
		/// Granted by the login: public_profile and each permission asked for.
		/// </summary>
		private static List<string> s_grantedPermissions = new List<string>();

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void ActivateApp()
		{
		}

		/// <summary>
		/// Logs the local user in, granting public_profile and every permission asked for (empty
		/// entries aside). A second call while logged in adds the newly asked permissions.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
		{
			if (!s_grantedPermissions.Contains("public_profile"))
				s_grantedPermissions.Add("public_profile");
			foreach (string permission in permissions)
			{
				if (!string.IsNullOrEmpty(permission) && !s_grantedPermissions.Contains(permission))
					s_grantedPermissions.Add(permission);
			}
			AccessToken.CurrentAccessToken = new AccessToken(c_localToken);

			var answer = new Dictionary<string, object>
			{
				{ "user_id", c_localUserId },
				{ "access_token", c_localToken },
				{ "granted_permissions", s_grantedPermissions }
			};
			if (callback != null)
				callback(new FacebookResult(JsonSerializer.Serialize(answer), null));
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			s_grantedPermissions.Clear();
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
		/// The local user ("/me": id, name and permissions) and its permissions ("/me/permissions")
		/// are answered, with or without a version prefix and query string; with no one logged in
		/// the answer is an error.
		/// </summary>
		private static FacebookResult Answer(string query)
		{
			string path = Regex.Replace(query.Split('?')[0], @"^/v\d+\.\d+", string.Empty);
			if (path != "/me" && path != "/me/permissions")
				throw new NotImplementedException(c_step16);
			if (!IsLoggedIn)
				return new FacebookResult(null, "No user is logged in");

			var permissions = new List<object>();
			foreach (string permission in s_grantedPermissions)
				permissions.Add(new Dictionary<string, object> { { "permission", permission }, { "status", "granted" } });
			var answer = new Dictionary<string, object> { { "data", permissions } };
			if (path == "/me")
			{
				answer = new Dictionary<string, object>
				{
					{ "id", c_localUserId },
					{ "name", c_localUserName },
					{ "permissions", answer }
				};
			}
			return new FacebookResult(JsonSerializer.Serialize(answer), null);
		}

		public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
			int? maxRecipients, string data, string title, Action<IAppRequestResult> callback)
		{
			throw new NotImplementedException(c_step16);
		}

		public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to,
			string data, string title, Action<IAppRequestResult> callback)
		{
			throw new NotImplementedException(c_step16);
		}

		public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<object> filters,
			IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, Action<IAppRequestResult> callback)
		{
			throw new NotImplementedException(c_step16);
		}

		public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription,
			Uri picture, string mediaSource, Action<IShareResult> callback)
		{
			throw new NotImplementedException(c_step16);
		}
	}
}
