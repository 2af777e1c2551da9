/*
 * Keeps a per-user key/value state dictionary in memory, saves it to KeyValueStorage and
 * reconciles it with the server through load, update and resolve requests. Three revision counters
 * track how far each copy lags. Edits raise the in-memory revision, StoreLocalDataLocally brings
 * the disc revision up to it, and a successful write reply sets the server-confirmed revision to
 * the disc revision captured when that request was sent. Synchronise loads from the server when
 * all three match and pushes local data otherwise; a differing server version is held in the
 * server fields as a conflict until Resolve picks a side. Start must run first, because it fetches
 * the user service and reloads the saved state.
 */
using System.Collections.Generic;
using MelriLor.Core.Storage;
using MelriLor.Core;
namespace MelriLor.FenbeLio.Services
{
	public class PrivateUserStateService : OnlineService
	{

		/// <summary>
		/// Server copies the held server state over the local one and sends no request; Client
		/// sends the local data to the resolve endpoint under the server's version key.
		/// </summary>
		public enum ResolveChoice
		{
			Client,
			Server
		}

		/// <summary>
		/// LocalOnly is set when a sync starts and after a failed write; ConflictedLocal comes from
		/// a load whose version differs from the local key, and ConflictedServer from a write the
		/// server answered with conflict data.
		/// </summary>
		public enum SyncState
		{
			LocalOnly,
			UpToDate,
			ConflictedLocal,
			ConflictedServer
		}

		/// <summary>
		/// The dictionaries passed are the service's own live objects, so changes made to them
		/// later show up here; serverData is null unless a conflict has been held.
		/// </summary>
		public delegate void SynchroniseFinished(bool success, SyncState currentSyncState, Dictionary<string, object> localData, Dictionary<string, object> serverData);

		public class SynchroniseResult
		{
			public bool Success;
			public SyncState SyncState;
			public Dictionary<string, object> LocalData;
			public Dictionary<string, object> ServerData;
		}

		private const string LoadURL = "/user/state/load";
		private const string UpdateURL = "/user/state/update";
		private const string ResolveURL = "/user/state/resolve";
		private const string StorageCurrentDataKey = "pcub:us:curr";
		private const string StorageCurrentDataVersionKey = "pcub:us:ver";
		private const string StorageCurrentSyncKey = "pcub:us:synced";

		private Dictionary<string, object> m_localUserState = new Dictionary<string, object>();
		private string m_localUserStateKey = string.Empty;

		private UserService m_userService;

		public SyncState CurrentSyncState { get; private set; }

		public Dictionary<string, object> LocalData { get { return m_localUserState;} }
		public string LocalDataKey { get { return m_localUserStateKey; } }

		/// <summary>
		/// Filled only when a load or write reports a differing server version; Resolve with Server
		/// clears it again.
		/// </summary>
		private Dictionary<string, object> m_serverUserState = null;
		private string m_serverUserStateKey = string.Empty;
		public Dictionary<string, object> ServerData { get { return m_serverUserState;} }

		/// <summary>
		/// The in-memory revision runs at most one ahead of disc, because edits only raise it while
		/// the two are equal. For example, from all zeros a first edit sets memory to 1, and a
		/// second edit sees 1 != 0 and leaves it at 1.
		/// </summary>
		private int m_dataRevisionInMemory = 0;
		private int m_dataRevisionOnDisc = 0;
		private int m_dataRevisionConfirmedServer = 0;

		private bool m_autoAcceptRemoteWhenDataSynced = true;

		/// <summary>
		/// Synchronise uses this to choose a plain load over pushing local data.
		/// </summary>
		private bool AllDataRevisionsSynced
		{
			get
			{
				return m_dataRevisionOnDisc == m_dataRevisionInMemory &&
					   m_dataRevisionOnDisc == m_dataRevisionConfirmedServer;
			}
		}

		private bool IsLocalUserStateEmpty
		{
			get { return m_localUserState == null || m_localUserState.Count == 0; }
		}

		public override void Start(IRequestManager requestManager, IOnlineServiceManager serviceManager)
		{
			base.Start(requestManager, serviceManager);

			CurrentSyncState = SyncState.LocalOnly;
			m_userService = serviceManager.GetService<UserService>();

			m_localUserState.Clear();
			m_localUserStateKey = string.Empty;

			m_serverUserState = null;
			m_serverUserStateKey = string.Empty;

			ResetDataRevisions();
			LoadLocalData();
		}

		/// <summary>
		/// force empties the local data so that the load reply takes the empty-state path and
		/// adopts the server copy outright.
		/// </summary>
		public AsyncFenbeLioOperation<SynchroniseResult> Synchronise(SynchroniseFinished syncFinishedAction = null, bool force = false)
		{
			CurrentSyncState = SyncState.LocalOnly;

			if (force)
			{
				m_localUserState.Clear();
				m_localUserStateKey = string.Empty;
			}

			if(force || AllDataRevisionsSynced)
			{
				var req        = new Request(LoadURL, m_userService.CurrentUser);
				var asyncOp    = new AsyncFenbeLioOperation<SynchroniseResult>(req);

				// The disc revision is captured at send time so that OnReadComplete can tell
				// whether local edits happened while the load was in flight.
				int discRevision = m_dataRevisionOnDisc;
				req.SetCompleteCallback(r=>OnReadComplete(r, discRevision, asyncOp, syncFinishedAction));
				req.SetArgument("state", string.Empty);

				m_requestManager.SendRequest(req);

				return asyncOp;
			}
			else
			{
				return PerformUpdate(UpdateURL, m_localUserStateKey, syncFinishedAction);
			}
		}

		public AsyncFenbeLioOperation<SynchroniseResult> Resolve(ResolveChoice resolveAction, SynchroniseFinished syncFinishedAction = null)
		{
			if(resolveAction == ResolveChoice.Server)
			{
				// The held server copy replaces local data; a null server copy becomes an empty
				// dictionary, and ForceLocalWriteWithConfirmedSync saves it as already confirmed.
				m_localUserState     = m_serverUserState ?? new Dictionary<string, object>();
				m_localUserStateKey  = m_serverUserStateKey;

				ForceLocalWriteWithConfirmedSync();

				m_serverUserState    = null;
				m_serverUserStateKey = string.Empty;
				CurrentSyncState     = SyncState.UpToDate;

				// The operation has no request and is completed before it is returned, so callers
				// receive it already finished.
				var asyncOp = new AsyncFenbeLioOperation<SynchroniseResult>(null);
				InvokeSyncFinished(syncFinishedAction, asyncOp, true);
				return asyncOp;
			}
			else
			{
				// When everything is synced, raising memory past disc makes PerformUpdate's save
				// advance disc beyond the confirmed revision; otherwise OnWriteComplete would find
				// the captured revision <= confirmed and drop the reply. For example, all at 3
				// gives memory 4, the save sets disc to 4, and a reply for 4 > 3 is processed.
				if(AllDataRevisionsSynced)
					m_dataRevisionInMemory = m_dataRevisionOnDisc + 1;
				return PerformUpdate(ResolveURL, m_serverUserStateKey, syncFinishedAction);
			}
		}

		/// <summary>
		/// The version key is always written, but the data is serialised only when memory has moved
		/// past disc. The synced flag stores 1 when disc equals the confirmed revision, which
		/// LoadLocalData reads back on the next Start.
		/// </summary>
		public void StoreLocalDataLocally()
		{
			KeyValueStorage.SetValue(StorageCurrentDataVersionKey, m_localUserStateKey);

			if(m_dataRevisionOnDisc != m_dataRevisionInMemory)
			{
				string valueToSave = MelriLor.Core.JSON.Serialise(m_localUserState, false, false);
				
				KeyValueStorage.SetValue(StorageCurrentDataKey, valueToSave);

				m_dataRevisionOnDisc = m_dataRevisionInMemory;
			}

			KeyValueStorage.SetValue(StorageCurrentSyncKey, m_dataRevisionOnDisc == m_dataRevisionConfirmedServer ? 1 : 0);

			KeyValueStorage.Flush();
		}

		/// <summary>
		/// Overwrites any existing value for the key; the change only reaches disc on the next
		/// save.
		/// </summary>
		public void SetUserStateData(string key, object value)
		{
			m_localUserState[key] = value;
			if(m_dataRevisionInMemory == m_dataRevisionOnDisc)
				m_dataRevisionInMemory += 1;
		}

		public object GetUserStateData(string key)
		{
			object value;
			return m_localUserState.TryGetValue(key, out value) ? value : null;
		}

		public void DeleteUserStateData(string key)
		{
			m_localUserState.Remove(key);
			if(m_dataRevisionInMemory == m_dataRevisionOnDisc)
				m_dataRevisionInMemory += 1;
		}

		/// <summary>
		/// A reply without all of state, version and data falls to the else branch, which decides
		/// by whether a state object exists and whether local data is empty.
		/// </summary>
		private void OnReadComplete(Request request, int discRevisionPriorToRead, AsyncFenbeLioOperation<SynchroniseResult> op, SynchroniseFinished syncFinishedAction)
		{
			if(!request.IsSuccessful)
			{
				InvokeSyncFinished(syncFinishedAction, op, false);
				return;
			}

			Dictionary<string, object> stateData;
			string serverDataVersion;
			Dictionary<string,object> serverData;

			if(Helpers.TryGetTypedValue(request.ResponseData, "state", out stateData) &&
				Helpers.TryGetTypedValue(stateData, "version", out serverDataVersion) &&
				Helpers.TryGetTypedValue(stateData, "data", out serverData))
			{
				// Server data is adopted outright when nothing local exists or when the
				// auto-accept conditions hold; otherwise the version keys decide.
				if(IsLocalUserStateEmpty || GetRemoteDataChangedButShouldAutoAccept(discRevisionPriorToRead))
				{
					m_localUserStateKey = serverDataVersion;
					m_localUserState    = serverData;

					// Reset then forced write: memory becomes 1 and confirmed 1, and the save
					// writes the data because disc 0 != 1, leaving disc at 1 with the synced flag
					// set.
					ResetDataRevisions();
					ForceLocalWriteWithConfirmedSync();

					CurrentSyncState = SyncState.UpToDate;

					InvokeSyncFinished(syncFinishedAction, op, true);
				}
				else
				{
					if(serverDataVersion == m_localUserStateKey)
					{
						CurrentSyncState = SyncState.UpToDate;
						InvokeSyncFinished(syncFinishedAction, op, true);
					}
					else
					{
						// The local data is kept untouched and the server copy is held for
						// Resolve; the call reports failure.
						m_serverUserStateKey = serverDataVersion;
						m_serverUserState    = serverData;
						
						CurrentSyncState = SyncState.ConflictedLocal;

						InvokeSyncFinished(syncFinishedAction, op, false);
					}
				}
			}
			else
			{
				if(stateData == null)
				{
					InvokeSyncFinished(syncFinishedAction, op, false);
				}
				else if(IsLocalUserStateEmpty)
				{
					CurrentSyncState = SyncState.UpToDate;
					InvokeSyncFinished(syncFinishedAction, op, true);
				}
				else
				{
					// No server data is held in this case, so ServerData stays as it was.
					CurrentSyncState = SyncState.ConflictedLocal;
					InvokeSyncFinished(syncFinishedAction, op, false);
				}
			}
		}

		private void OnWriteComplete(Request request, int discRevisionPriorToWrite, AsyncFenbeLioOperation<SynchroniseResult> op, SynchroniseFinished syncFinishedAction)
		{
			// For example, writes sent at disc 2 and 3 whose replies arrive 3 then 2: the reply
			// for 2 finds confirmed at 3 and is dropped. The operation then completes with a null
			// result and the delegate is not called.
			if(discRevisionPriorToWrite <= m_dataRevisionConfirmedServer)
			{
				// Don't register a later request if we have already processed
				// the data of a yet later one
				op.Complete(null);
				return;
			}

			if(!request.IsSuccessful)
			{
				CurrentSyncState = SyncState.LocalOnly;
				InvokeSyncFinished(syncFinishedAction, op, false);
				return;
			}

			Dictionary<string, object> stateData;
			string serverDataVersion;
			// Success
			if(Helpers.TryGetTypedValue(request.ResponseData, "state", out stateData) &&
				Helpers.TryGetTypedValue(stateData, "version", out serverDataVersion))
			{
				// The server's new version becomes the local key, and only the revision this
				// request carried is confirmed, so edits made after sending still count as
				// unsynced.
				m_localUserStateKey          = serverDataVersion;
				m_dataRevisionConfirmedServer = discRevisionPriorToWrite;
				StoreLocalDataLocally();

				CurrentSyncState = SyncState.UpToDate;
				InvokeSyncFinished(syncFinishedAction, op, true);
			}
			else
			{
				// Failure but with a conflict
				Dictionary<string, object> conflictData;
				// The conflict object's version and data are stored as the held server copy
				// without checking whether each lookup succeeded.
				Helpers.TryGetTypedValue(request.ResponseData, "conflict", out conflictData);

				string conflictKey;
				Helpers.TryGetTypedValue(conflictData, "version", out conflictKey);

				Dictionary<string,object> conflictState;
				Helpers.TryGetTypedValue(conflictData, "data", out conflictState);
				
				m_serverUserStateKey         = conflictKey;
				m_serverUserState            = conflictState;

				CurrentSyncState = SyncState.ConflictedServer;

				InvokeSyncFinished(syncFinishedAction, op, false);
			}
		}

		private void ResetDataRevisions()
		{
			m_dataRevisionConfirmedServer = 0;
			m_dataRevisionInMemory = 0;
			m_dataRevisionOnDisc = 0;
		}

		/// <summary>
		/// Forces a local write as if we are the newest state everywhere.
		/// </summary>
		private void ForceLocalWriteWithConfirmedSync()
		{
			// Setting memory one past disc ensures the save below rewrites the data, and matching
			// confirmed to it makes the saved synced flag 1.
			m_dataRevisionInMemory = m_dataRevisionOnDisc + 1;
			m_dataRevisionConfirmedServer = m_dataRevisionInMemory;
			StoreLocalDataLocally();
		}

		/// <summary>
		/// The save runs first so that the captured disc revision matches the data being sent.
		/// </summary>
		private AsyncFenbeLioOperation<SynchroniseResult> PerformUpdate(string url, string dataKey, SynchroniseFinished syncFinishedAction)
		{
			// Store local on any write..
			StoreLocalDataLocally();

			var req        = new Request(url, m_userService.CurrentUser);
			var asyncOp    = new AsyncFenbeLioOperation<SynchroniseResult>(null);
			int discRevision = m_dataRevisionOnDisc;
			req.SetCompleteCallback(r=>OnWriteComplete(r, discRevision, asyncOp, syncFinishedAction));
			req.SetArgument("state", new Dictionary<string, object>
				{
					{"version", dataKey},
					{"data", m_localUserState}
				});

			m_requestManager.SendRequest(req);

			return asyncOp;
		}

		private void LoadLocalData()
		{
			string key  = (string)KeyValueStorage.GetValue(StorageCurrentDataVersionKey, string.Empty);
			int synced  = (int)KeyValueStorage.GetValue(StorageCurrentSyncKey, 0);
			string data = (string)KeyValueStorage.GetValue(StorageCurrentDataKey, string.Empty);

			if(!string.IsNullOrEmpty(data))
			{
				m_localUserStateKey  = key;
				// A saved flag of 1 gives all revisions 0, so the state counts as synced and
				// Synchronise loads. A flag of 0 gives memory and disc 1 against confirmed 0, so
				// Synchronise pushes the saved data instead.
				m_dataRevisionOnDisc = m_dataRevisionInMemory = synced == 1 ? 0 : 1;

				m_localUserState = MelriLor.Core.JSON.Deserialise(data) as Dictionary<string, object>;
			}
		}

		/// <summary>
		/// The operation is completed before the delegate runs; both receive the same success flag
		/// and current sync state.
		/// </summary>
		private void InvokeSyncFinished(SynchroniseFinished syncFinishedAction, AsyncFenbeLioOperation<SynchroniseResult> op, bool success)
		{
			op.Complete(new SynchroniseResult()
					{
						Success    = success,
						SyncState  = this.CurrentSyncState,
						LocalData  = m_localUserState,
						ServerData = m_serverUserState
					});

			if(syncFinishedAction != null)
			{
				syncFinishedAction(success, this.CurrentSyncState, m_localUserState, m_serverUserState);
			}
		}

		/// <summary>
		/// All four conditions must hold. The key compared is the stored server key field, not the
		/// version in the current reply, and the disc revision captured at send must equal the
		/// current in-memory revision.
		/// </summary>
		private bool GetRemoteDataChangedButShouldAutoAccept(int discRevisionPriorToRead)
		{
			return m_autoAcceptRemoteWhenDataSynced &&
					m_serverUserStateKey != m_localUserStateKey &&
					discRevisionPriorToRead == m_dataRevisionInMemory &&
					AllDataRevisionsSynced;
		}

}
}
