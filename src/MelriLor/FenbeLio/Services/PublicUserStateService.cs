/*
 * Caches short public status strings per user ID and exchanges them with the server.
 * SetCurrentUserState posts the current user's text and writes it into the cache on success.
 * FetchStates asks about any list of IDs without a session and refreshes the cache from the reply.
 * Both paths go through UpdateState, which reuses one PublicUserState object per ID, so objects
 * handed out earlier see later updates. GetState only reads the cache and sends nothing.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using MelriLor.Core;

namespace MelriLor.FenbeLio.Services
{
	public class PublicUserState
	{
		public long UserID;
		public string State;
		public float LastReadTime;

		/// <summary>
		/// Seconds since the entry was last updated, on Unity's realtime clock, which
		/// Time.timeScale does not affect.
		/// </summary>
		public float TimeSinceLastRead
		{
			get
			{
				return Time.realtimeSinceStartup - LastReadTime;
			}
		}

		public override string ToString()
		{
			return string.Format("[PublicUserState: UserID={0}, State={1}, TimeSinceLastRead={2}]", UserID, State, TimeSinceLastRead);
		}

	}

	public class PublicUserStateService : OnlineService
	{
		private Dictionary<long, PublicUserState> m_states = new Dictionary<long, PublicUserState>();
		
		private UserService m_userService;
		
		public override void Start (IRequestManager requestManager, IOnlineServiceManager serviceManager)
		{
			base.Start (requestManager, serviceManager);
			
			m_userService = serviceManager.GetService<UserService>();
		}

		public PublicUserState GetState(long userID)
		{
			PublicUserState state;
			return m_states.TryGetValue(userID, out state) ? state : null;
		}

		/// <summary>
		/// Returns null when there is no user service or no current user, or when that user has not
		/// been cached yet.
		/// </summary>
		public PublicUserState GetCurrentUserState()
		{
			if(m_userService != null && m_userService.CurrentUser != null)
			{
				return GetState(m_userService.CurrentUser.FenbeLioID);
			}
			return null;
		}

		/// <summary>
		/// The cache changes only after the server reports success; a failed send leaves any cached
		/// text as it was.
		/// </summary>
		public AsyncFenbeLioOperation<bool> SetCurrentUserState(string newUserState, System.Action<bool> onCompleteCallback = null)
		{
			var req        = new Request("/public/user/state/update", m_userService.CurrentUser);
			var asyncOp    = new AsyncFenbeLioOperation<bool>(req);

			req.SetArgument("state", newUserState);

			// The user ID is read when sending, so the reply updates the user who set the text.
			long fenbeLioID = m_userService.CurrentUser.FenbeLioID;
			req.SetCompleteCallback((r) =>
				OnStateSent(r, fenbeLioID, newUserState, asyncOp, onCompleteCallback));
			
			m_requestManager.SendRequest(req);
			
			return asyncOp;			
		}

		/// <summary>
		/// Returns null instead of an operation when there is no current user, and the callback is
		/// not called in that case.
		/// </summary>
		public AsyncFenbeLioOperation<List<PublicUserState>> FetchCurrentUserState(Action<bool, List<PublicUserState>> onStateRetrieved = null)
		{
			if(m_userService != null && m_userService.CurrentUser != null)
			{
				List<long> users = new List<long>();
				users.Add(m_userService.CurrentUser.FenbeLioID);
				return FetchStates(users, onStateRetrieved);
			}
			return null;
		}


		public AsyncFenbeLioOperation<List<PublicUserState>> FetchStates(List<long> userIDs, Action<bool, List<PublicUserState>> onStatesRetrieved = null)
		{
			var req = new Request("/public/user/state/get") { RequiresSession = false };

			AsyncFenbeLioOperation<List<PublicUserState>> asyncOp = new AsyncFenbeLioOperation<List<PublicUserState>>(req);
			req.SetArgument("users", userIDs);
			req.SetCompleteCallback((r) => OnStatesFetched(r, asyncOp, onStatesRetrieved));

			m_requestManager.SendRequest(req);

			return asyncOp;
		}

		private void OnStateSent(Request request, long fenbeLioID, string newUserState, AsyncFenbeLioOperation<bool> op, Action<bool> onCompleteCallback)
		{
			if(request.IsSuccessful)
			{
				UpdateState(fenbeLioID, newUserState);
			}
			op.Complete(request.IsSuccessful);

			if(onCompleteCallback != null)
				onCompleteCallback(request.IsSuccessful);
		}

		private void OnStatesFetched(Request request, AsyncFenbeLioOperation<List<PublicUserState>> op, Action<bool, List<PublicUserState>> onStatesRetrieved)
		{
			// On a failed request the list stays null, so both the callback and the operation
			// receive null rather than an empty list.
			List<PublicUserState> states = null;

			if(request.IsSuccessful)
			{
				states = new List<PublicUserState>();

				IList<object> serverStates;
				if(Helpers.TryGetTypedValue(request.ResponseData, "states", out serverStates))
				{
					for(int i = 0; i < serverStates.Count; ++i)
					{
						// Entries that are not dictionaries, or that lack an id or a state, are
						// skipped without affecting the success flag.
						var stateData = serverStates[i] as IDictionary<string, object>;
						if(stateData != null)
						{
							long id;
							string state;
							if(Helpers.TryGetTypedValue(stateData, "id", out id) && Helpers.TryGetTypedValue(stateData, "state", out state))
							{
								states.Add(UpdateState(id, state));
							}
						}
					}
				}
			}

			// The callback runs before the operation completes, the reverse of the order in
			// OnStateSent.
			if(onStatesRetrieved != null)
				onStatesRetrieved(request.IsSuccessful, states);

			op.Complete(states);
		}

		private PublicUserState UpdateState(long userID, string state)
		{
			PublicUserState pUserState = null;
			if(!m_states.TryGetValue(userID, out pUserState))
			{
				// The first sighting of an ID creates the entry; after that the same object is
				// overwritten in place with the new state and time.
				pUserState = m_states[userID] = new PublicUserState() { UserID = userID };
			}
			pUserState.LastReadTime = Time.realtimeSinceStartup;
			pUserState.State = state;
			return pUserState;
		}
	}
}
