/*
 * UserService keeps the signed-in user and that user's friends, and wraps the account endpoints.
 * Each public call builds a request, attaches a completion handler and returns an operation that
 * the handler completes before it invokes the optional callback. The login, upgrade and attach
 * handlers parse a user and session id and pass the user to SetCurrentUser, which clears the
 * friends list and requests a fresh one; creation only returns the user. LoginChanged fires on
 * login and logout, UserModified on upgrade, attach and alias change, and FriendsUpdated on a
 * successful friends refresh.
 */
using System;
using System.Collections.Generic;

namespace MelriLor.FenbeLio.Services
{
	public class UserService : OnlineService
	{
		User m_currentUser;
		/// <summary>
		/// A successful friends refresh replaces this list wholesale, so a list obtained earlier
		/// through CurrentUserFriends stops reflecting updates; Logout and SetCurrentUser clear it
		/// in place.
		/// </summary>
		List<User> m_currentUserFriends = new List<User>();

		public event Action<User> LoginChanged;
		public event Action<User> UserModified;
		public event Action<List<User>> FriendsUpdated;

		public User CurrentUser { get { return m_currentUser; } }
		public IList<User> CurrentUserFriends { get { return m_currentUserFriends; } }

		public override void Start(IRequestManager requestManager, IOnlineServiceManager serviceManager)
		{
			base.Start(requestManager, serviceManager);
		}

		/// <summary>
		/// False when no user is set; otherwise it defers to the user's IsAuthenticated.
		/// </summary>
		public bool IsCurrentUserAuthenticated { get { return m_currentUser != null && m_currentUser.IsAuthenticated; } }

		#region User Server calls

		#region User Actions

		/// <summary>
		/// Changes the username in the live game.
		/// </summary>
		public AsyncFenbeLioOperation<UserOpCompleted> ChangeCurrentUserAlias(string alias, UserServiceCallback callback = null)
		{
			// Sent as the current user; the new alias is copied into CurrentUser only after the
			// server returns it.
			Request request = new Request("/user/alias", CurrentUser);
			AsyncFenbeLioOperation<UserOpCompleted> op = new AsyncFenbeLioOperation<UserOpCompleted>(request);

			request.SetCompleteCallback(r => OnModifyUserComplete(r, op, callback));
			request.SetArgument("alias", alias);
			m_requestManager.SendRequest(request);

			return op;
		}

		public AsyncFenbeLioOperation<UserListOpCompleted> UpdateCurrentFriends(UserServiceListCallback callback = null)
		{
			Request request = new Request("/user/login/friendslist", CurrentUser);
			AsyncFenbeLioOperation<UserListOpCompleted> op = new AsyncFenbeLioOperation<UserListOpCompleted>(request);

			request.SetCompleteCallback(r => OnUpdateFriends(r, op, callback));
			m_requestManager.SendRequest(request);

			return op;
		}

		public AsyncFenbeLioOperation<UserOpCompleted> CreateAnonymousUser(UserServiceCallback callback)
		{
			// No user is attached, and the login carries only a type and no token, unlike
			// CreateAuthenticatedUser.
			Request request = new Request("/user/login/create");
			AsyncFenbeLioOperation<UserOpCompleted> op = new AsyncFenbeLioOperation<UserOpCompleted>(request);

			request.RequiresSession = false;
			request.SetCompleteCallback(r => OnCreateComplete(r, op, callback));
			request.SetArgument("login", new Dictionary<string, object> { { "type", "guid" } });
			m_requestManager.SendRequest(request);

			return op;
		}

		public AsyncFenbeLioOperation<UserOpCompleted> CreateAuthenticatedUser(UserServiceCallback callback, string authType, string authToken)
		{
			Request request = new Request("/user/login/create");
			AsyncFenbeLioOperation<UserOpCompleted> op = new AsyncFenbeLioOperation<UserOpCompleted>(request);

			request.RequiresSession = false;
			request.SetCompleteCallback(r => OnCreateComplete(r, op, callback));
			request.SetArgument("login", new Dictionary<string, object> { { "type", authType }, { "token", authToken } });
			m_requestManager.SendRequest(request);

			return op;
		}

		public AsyncFenbeLioOperation<UserOpCompleted> UpgradeUser(UserServiceCallback callback, string authType, string authToken)
		{
			// Sent as the current user; on success the returned user replaces it, and UserModified
			// fires instead of LoginChanged.
			Request request = new Request("/user/login/upgrade", m_currentUser);
			AsyncFenbeLioOperation<UserOpCompleted> op = new AsyncFenbeLioOperation<UserOpCompleted>(request);

			request.SetCompleteCallback(r => OnUpgradeComplete(r, op, callback));
			request.SetArgument("login", new Dictionary<string, object> { { "type", authType }, { "token", authToken } });
			m_requestManager.SendRequest(request);

			return op;
		}

		public AsyncFenbeLioOperation<UserOpCompleted> AttachService(UserServiceCallback callback, string authType, string authToken)
		{
			Request request = new Request("/user/login/attach", m_currentUser);
			AsyncFenbeLioOperation<UserOpCompleted> op = new AsyncFenbeLioOperation<UserOpCompleted>(request);

			// The completion handler here reads the "bind" key from the response, not the "login"
			// key that OnUpgradeComplete reads.
			request.SetCompleteCallback(r => OnAttachComplete(r, op, callback));
			request.SetArgument("login", new Dictionary<string, object> { { "type", authType }, { "token", authToken } });
			m_requestManager.SendRequest(request);

			return op;
		}

		public AsyncFenbeLioOperation<UserOpCompleted> Login(UserServiceCallback callback, string authType, string authToken)
		{
			// A current user, when there is one, is attached to the request, while RequiresSession
			// is switched off below.
			Request request = m_currentUser != null ? new Request("/user/login/login", m_currentUser) : new Request("/user/login/login");
			AsyncFenbeLioOperation<UserOpCompleted> op = new AsyncFenbeLioOperation<UserOpCompleted>(request);

			request.SetCompleteCallback(r => OnLoginComplete(r, op, callback));
			request.RequiresSession = false;
			// The platform value is fixed to android for every login request.
			request.SetArgument("login", new Dictionary<string, object> 
			{ 
				{ "platform", "android" }, 
				{ "type", authType }, 
				{ "token", authToken } 
			});

			m_requestManager.SendRequest(request);

			return op;
		}

		public void Logout()
		{
			// Raises LoginChanged with null so listeners see the signed-out state; no server
			// request is made.
			m_currentUser = null;
			m_currentUserFriends.Clear();

			if(LoginChanged != null)
			{
				LoginChanged(m_currentUser);
			}
		}

		#endregion

		/// <summary>
		/// The friends list is cleared before the refresh request goes out, so until
		/// OnUpdateFriends succeeds CurrentUserFriends is empty rather than holding the previous
		/// user's friends.
		/// </summary>
		void SetCurrentUser(User user)
		{
			m_currentUser = user;

			// reset friends list
			m_currentUserFriends.Clear();
			UpdateCurrentFriends();
		}

		#region Completion Handlers

		void OnCreateComplete(Request request, AsyncFenbeLioOperation<UserOpCompleted> op, UserServiceCallback callback)
		{
			// On any failure, the operation and callback still receive this fresh, unloaded User
			// rather than null, and the result of Load is ignored.
			User user = new User();
			IDictionary<string, object> userData;
			if(request.IsSuccessful && Helpers.TryGetTypedValue<IDictionary<string, object>>(request.ResponseData, "user", out userData))
			{
				user.Load(userData);
			}

			op.Complete(new UserOpCompleted { Success = request.IsSuccessful, User = user, RequestStatus = request.Status } );

			if(callback != null)
			{
				callback(request.IsSuccessful, user, request.Status);
			}
		}

		void OnLoginComplete(Request request, AsyncFenbeLioOperation<UserOpCompleted> op, UserServiceCallback callback)
		{
			IDictionary<string, object> loginResponse;
			IDictionary<string, object> userData;
			string sessionID;
			// Success needs a successful request, a login object, and both user and session_id
			// inside it; any miss falls through to the failure path below.
			if(request != null && request.IsSuccessful && Helpers.TryGetTypedValue<IDictionary<string, object>>(request.ResponseData, "login", out loginResponse)
			   && Helpers.TryGetTypedValue<IDictionary<string, object>>(loginResponse, "user", out userData)
			   && Helpers.TryGetTypedValue<string>(loginResponse, "session_id", out sessionID))
			{
				User user = new User();
				if(user.Load(userData))
				{
					user.SessionID = sessionID;
					// The current user is set before the operation and callback run, so they
					// observe the new user, and the friends refresh has already been sent.
					SetCurrentUser(user);

					op.Complete(new UserOpCompleted { Success = true, User = user, RequestStatus = request.Status });

					if(callback != null)
					{
						callback(true, user, request.Status);
					}

					// send global event
					if(LoginChanged != null)
					{
						// The global event fires last, after the caller's own callback.
						LoginChanged(user);
					}

					// return early on success
					return;
				}
			}

			// failed to load user
			op.Complete(new UserOpCompleted { Success = false, User = null, RequestStatus = request.Status });

			if(callback != null)
			{
				callback(false, null, request.Status);
			}
		}

		void OnUpgradeComplete(Request request, AsyncFenbeLioOperation<UserOpCompleted> op, UserServiceCallback callback)
		{
			IDictionary<string, object> upgradeResponse;
			IDictionary<string, object> userData;
			string sessionID;
			if(request != null && request.IsSuccessful && Helpers.TryGetTypedValue<IDictionary<string, object>>(request.ResponseData, "login", out upgradeResponse)
			   && Helpers.TryGetTypedValue<IDictionary<string, object>>(upgradeResponse, "user", out userData)
			   && Helpers.TryGetTypedValue<string>(upgradeResponse, "session_id", out sessionID))
			{
				User user = new User();
				// A user that fails to Load also takes the failure path, leaving the current user
				// untouched.
				if(user.Load(userData))
				{
					user.SessionID = sessionID;
					SetCurrentUser(user);

					op.Complete(new UserOpCompleted { Success = true, User = user, RequestStatus = request.Status } );

					if(callback != null)
					{
						callback(true, user, request.Status);
					}

					// send global event
					if(UserModified != null)
					{
						UserModified(user);
					}

					// return early on success
					return;
				}
			}

			// failed to load user
			op.Complete(new UserOpCompleted { Success = false, User = null, RequestStatus = request.Status } );

			if(callback != null)
			{
				callback(false, null, request.Status);
			}
		}

		void OnAttachComplete(Request request, AsyncFenbeLioOperation<UserOpCompleted> op, UserServiceCallback callback)
		{
			IDictionary<string, object> bindResponse;
			IDictionary<string, object> userData;
			string sessionID;
			if(request != null && request.IsSuccessful && Helpers.TryGetTypedValue<IDictionary<string, object>>(request.ResponseData, "bind", out bindResponse)
			   && Helpers.TryGetTypedValue<IDictionary<string, object>>(bindResponse, "user", out userData)
			   && Helpers.TryGetTypedValue<string>(bindResponse, "session_id", out sessionID))
			{
				User user = new User();
				if(user.Load(userData))
				{
					user.SessionID = sessionID;
					SetCurrentUser(user);

					op.Complete(new UserOpCompleted { Success = true, User = user, RequestStatus = request.Status } );

					if(callback != null)
					{
						callback(true, user, request.Status);
					}

					// send global event
					if(UserModified != null)
					{
						UserModified(user);
					}

					// return early on success
					return;
				}
			}

			// failed to load user
			op.Complete(new UserOpCompleted { Success = false, User = null, RequestStatus = request.Status } );

			if(callback != null)
			{
				callback(false, null, request.Status);
			}
		}

		void OnUpdateFriends(Request request, AsyncFenbeLioOperation<UserListOpCompleted> op, UserServiceListCallback callback)
		{
			bool success = false;

			IList<object> response;
			List<User> friends = new List<User>();
			// Success starts true once a friends list is present, so an empty list counts as
			// success and replaces the stored friends with an empty list.
			if(request.IsSuccessful && Helpers.TryGetTypedValue<IList<object>>(request.ResponseData, "friends", out response))
			{
				success = true;

				// The loop stops at the first friend that fails to Load, and non-dictionary
				// entries are skipped without affecting success. For example, entries A, B (which
				// fails) and C leave friends holding only A, with success false.
				for(int i = 0; i < response.Count && success != false; i++)
				{
					IDictionary<string, object> user = response[i] as IDictionary<string, object>;
					if(user != null)
					{
						User friend = new User();
						success = friend.Load(user);

						if(success)
						{
							friends.Add(friend);
						}
					}
				}
			}

			// Only a complete load replaces the stored list; a partial one is still handed to the
			// operation and callback but is not kept.
			if(success)
			{
				m_currentUserFriends = friends;
			}

			op.Complete(new UserListOpCompleted { Success = success, Users = friends, RequestStatus = request.Status });

			if(callback != null)
			{
				callback(success, friends, request.Status);
			}

			if(success && FriendsUpdated != null)
			{
				FriendsUpdated(m_currentUserFriends);
			}
		}

		void OnModifyUserComplete(Request request, AsyncFenbeLioOperation<UserOpCompleted> op, UserServiceCallback callback)
		{
			// A null request returns before the operation or callback is touched.
			if(request == null)
			{
				return;
			}

			bool success = false;
			string alias = null;
			if(request.IsSuccessful && Helpers.TryGetTypedValue<string>(request.ResponseData, "alias", out alias))
			{
				success = true;
				// CurrentUser is read at completion time, so if the user changed while the request
				// was in flight, the alias is written onto the newer user.
				CurrentUser.Alias = alias;
			}

			op.Complete(new UserOpCompleted { Success = success, User = CurrentUser, RequestStatus = request.Status });

			if(callback != null)
			{
				callback(success, CurrentUser, request.Status);
			}

			if(success && UserModified != null)
			{
				UserModified(CurrentUser);
			}
		}

		#endregion

		#endregion

		#region Response Data

		/// <summary>
		/// Result handed to the operation of each single-user call; User is null on a failed login,
		/// upgrade or attach.
		/// </summary>
		public class UserOpCompleted
		{
			public bool Success;
			public User User;
			public RequestStatus RequestStatus;
		}

		/// <summary>
		/// Users holds whatever friends loaded, even when Success is false.
		/// </summary>
		public class UserListOpCompleted
		{
			public bool Success;
			public IList<User> Users;
			public RequestStatus RequestStatus;
		}

		/// <summary>
		/// The third parameter carries the request status, including on success.
		/// </summary>
		public delegate void UserServiceCallback(bool success, User user, RequestStatus error);
		public delegate void UserServiceListCallback(bool success, IList<User> user, RequestStatus error);

		#endregion
	}
}
