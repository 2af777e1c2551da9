/*
 * Keeps a client-side cache of limited-time events, keyed by event ID, and also submits event
 * scores and fetches ranked rewards. Start loads the cache from key-value storage, and every
 * server fetch writes the cache back. A refresh splits the requested IDs into cached and uncached
 * ones. Cached IDs are first checked by sending their stored hashes, and any changed or uncached
 * IDs are then fetched in a follow-up request. That follow-up joins the same multi-part operation,
 * so the caller waits on a single operation. Each public request returns an operation that is
 * completed before the optional callback runs.
 */
using System.Collections.Generic;
using MelriLor.Core;

namespace MelriLor.FenbeLio.Services {
    public class LimitedTimeEventService : OnlineService {

        /// <summary>
        /// Result of a ranked-reward request. RequestResult always carries the request status,
        /// while the score fields are filled only when the response holds them.
        /// </summary>
        public class RankedRewardResult {
            #region Constructor
            public RankedRewardResult() {
            }
            #endregion

            #region Properties
            public long Score { get; private set; }
            public long Rank { get; private set; }
            public short? Partition { get; private set; }
            public string ScoreMetaData { get; private set; }
            public Reward Reward { get; private set; }
            public RequestStatus RequestResult { get; private set; }
            #endregion

            /// <summary>
            /// Fills Score, Rank and Reward only when all three keys are found together; if any is
            /// missing, they keep their defaults (0, 0, null). Partition and meta are read only
            /// inside that branch, so an absent partition leaves Partition null rather than 0. A
            /// failed request still yields a non-null result, so callers must inspect
            /// RequestResult.
            /// </summary>
            public static RankedRewardResult CreateFromDataTree(IDictionary<string, object> dataTree, RequestStatus status) {
                var result = new RankedRewardResult() {
                    RequestResult = status
                };
                long score;
                long rank;
                Dictionary<string, object> rewardData;
                if(dataTree != null && Helpers.TryGetTypedValue(dataTree, "score", out score)
                        && Helpers.TryGetTypedValue(dataTree, "rank", out rank)
                        && Helpers.TryGetTypedValue(dataTree, "reward", out rewardData)) {

                    result.Score = score;
                    result.Rank = rank;
                    result.Reward = Reward.CreateFromDataTree(rewardData);
                    short partition;
                    if(Helpers.TryGetTypedValue(dataTree, "partition", out partition)) {
                        result.Partition = partition;
                    }
                    string scoreMetaData;
                    if(Helpers.TryGetTypedValue(dataTree, "meta", out scoreMetaData)) {
                        result.ScoreMetaData = scoreMetaData;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Storage key under which the whole event cache is saved as one dictionary of ID string to
        /// serialised event.
        /// </summary>
        private const string c_lteStorageKey = "pcub.lte.all";

        #region Properties
        protected override string ServiceURLName { get { return "event"; } }
        protected override string ServiceVersionString { get { return "v1"; } }
        /// <summary>
        /// Returns the live cache dictionary itself, so anything a caller changes through it
        /// changes the service's state directly.
        /// </summary>
        public IDictionary<int, Services.LimitedTimeEvent> CurrentEvents { get { return m_events; } }

        #endregion

        #region Private Member Data
        private UserService m_userService;
        private Dictionary<int, Services.LimitedTimeEvent> m_events = new Dictionary<int, LimitedTimeEvent>();
        #endregion

        /// <summary>
        /// The base Start must run first, because the request manager it is given is used by later
        /// calls. Loading from storage here lets cached events be hash-checked on the first refresh
        /// instead of re-downloaded.
        /// </summary>
        public override void Start(IRequestManager requestManager, IOnlineServiceManager serviceManager) {
            base.Start(requestManager, serviceManager);
            m_userService = serviceManager.GetService<UserService>();
            LoadEventsFromDisc();
        }

        /// <summary>
        /// IDs that are not in the cache are ignored by Dictionary.Remove. Storage is rewritten
        /// even when nothing was removed.
        /// </summary>
        public void PurgeEvents(List<int> eventIds) {
            foreach(var id in eventIds) {
                m_events.Remove(id);
            }
            StoreEventsOnDisc();
        }

        /// <summary>
        /// Returns false and purges nothing when server time is not reliable. For example, with
        /// withDaysGrace 7 and a current server time of day 10, the cutoff is day 3. An event
        /// ending on day 2 is purged and one ending on day 4 is kept. IDs in excluded are never
        /// purged.
        /// </summary>
        public bool PurgeAllExpiredEvents(int withDaysGrace, HashSet<int> excluded = null) {
            TimeService time = CoreObjectManager.ServiceManager.GetService<TimeService>();
            if(time.ServerTimeReliability != TimeService.Reliability.TimeReliable) {
                return false; //Purging depends on date calcs - we need a good server time! (this should basically only ever be offline. If you're online, you have a good server time)
            }

            // IDs are gathered first and removed afterwards, because removing entries from
            // m_events while enumerating its Values would throw InvalidOperationException.
            List<int> idsToPurge = new List<int>();
            System.DateTime purgeTime = time.ComputedCurrentServerTime - System.TimeSpan.FromDays(withDaysGrace);

            foreach(LimitedTimeEvent evt in m_events.Values) {
                if(excluded != null && excluded.Contains(evt.ID)) {
                    continue;
                }
                if(evt.EndTime < purgeTime) {
                    idsToPurge.Add(evt.ID);
                }
            }
            PurgeEvents(idsToPurge);
            return true;
        }

        /// <summary>
        /// Returns null when no messaging service is registered. Otherwise it refreshes every event
        /// referenced by the current inbox, using whatever messages MessagingService last loaded.
        /// </summary>
        public AsyncFenbeLioOperation<IEnumerable<LimitedTimeEvent>> RefreshInboxEvents(bool force = false, System.Action<IEnumerable<LimitedTimeEvent>> eventDataReceived = null) {
            MessagingService messageService = CoreObjectManager.ServiceManager.GetService<MessagingService>();
            if(messageService == null)
                return null;
            List<int> eventIds = new List<int>();
            foreach(Message msg in messageService.AllMessages) {
                // An ID of 0 or below means the message has no event. An ID is added once for each
                // message carrying it, so it can repeat.
                if(msg.EventID > 0) {
                    eventIds.Add(msg.EventID);
                }
            }

            return RefreshEvents(eventIds, force, eventDataReceived);
        }

        /// <summary>
        /// With force set, every ID counts as uncached and is fetched fresh. If even one ID is
        /// cached, the hash check runs first and decides what to fetch. An empty ID list still
        /// sends a fetch request with no IDs.
        /// </summary>
        public AsyncFenbeLioOperation<IEnumerable<LimitedTimeEvent>> RefreshEvents(IEnumerable<int> eventIds, bool force = false, System.Action<IEnumerable<LimitedTimeEvent>> eventDataReceived = null) {
            List<int> cachedIds = new List<int>();
            List<int> uncachedIds = new List<int>();
            foreach(int id in eventIds) {
                if(m_events.ContainsKey(id) && !force) {
                    cachedIds.Add(id);
                } else {
                    uncachedIds.Add(id);
                }
            }
            if(cachedIds.Count > 0) {
                return DoCacheValidationCheck(cachedIds, uncachedIds, eventDataReceived);
            } else {
                return DoActualEventRefresh(uncachedIds, null, null, eventDataReceived);
            }
        }

        /// <summary>
        /// Returns null without sending anything when there is no user service or no authenticated
        /// user. The metadata argument is sent only when it is non-empty.
        /// </summary>
        public AsyncFenbeLioOperation<LeaderboardSubmitResult> SubmitScoreForEvent(LimitedTimeEvent limitedTimeEvent, long score, string scoreMetaData = null, System.Action<LeaderboardSubmitResult> callback = null) {
            if(m_userService == null || !m_userService.IsCurrentUserAuthenticated)
                return null;
            Request req = new Request(GetServiceURL("submit_score"), m_userService.CurrentUser);

            AsyncFenbeLioOperation<LeaderboardSubmitResult> op = new AsyncFenbeLioOperation<LeaderboardSubmitResult>(req);
            req.SetCompleteCallback((Request r) => {
                OnPostScoreComplete(r, op, callback);
            });
            req.SetArgument("score", score);
            req.SetArgument("event_id", limitedTimeEvent.ID);
            if(!string.IsNullOrEmpty(scoreMetaData)) {
                req.SetArgument("score_metadata", scoreMetaData);
            }
            m_requestManager.SendRequest(req);
            return op;
        }

        /// <summary>
        /// Returns null when no user is authenticated. Otherwise it asks the server for this
        /// event's ranked reward and turns the reply into a RankedRewardResult.
        /// </summary>
        public AsyncFenbeLioOperation<RankedRewardResult> GetRankedRewardData(LimitedTimeEvent limitedTimeEvent, System.Action<RankedRewardResult> callback = null) {
            if(m_userService == null || !m_userService.IsCurrentUserAuthenticated)
                return null;
            Request req = new Request(GetServiceURL("get_ranked_reward"), m_userService.CurrentUser);

            AsyncFenbeLioOperation<RankedRewardResult> op = new AsyncFenbeLioOperation<RankedRewardResult>(req);
            req.SetCompleteCallback((Request r) => {
                OnGetRankedRewardDataComplete(r, op, callback);
            });
            req.SetArgument("event_id", limitedTimeEvent.ID);
            m_requestManager.SendRequest(req);
            return op;
        }

        /// <summary>
        /// Sends each cached ID with its stored hash. A multi-part operation is used so that a
        /// follow-up fetch for changed IDs can be attached to the same operation the caller already
        /// holds.
        /// </summary>
        private AsyncFenbeLioOperation<IEnumerable<LimitedTimeEvent>> DoCacheValidationCheck(List<int> cachedHashesToCheck, List<int> uncachedEventIds, System.Action<IEnumerable<LimitedTimeEvent>> eventDataReceived = null) {
            Request req = new Request(GetServiceURL("hashes/valid"), m_userService.CurrentUser);

            MultiPartAsyncFenbeLioOperation<IEnumerable<LimitedTimeEvent>> op = new MultiPartAsyncFenbeLioOperation<IEnumerable<LimitedTimeEvent>>(req);

            // Keys are ID strings. Assigning by index means a repeated ID overwrites its own entry
            // instead of throwing.
            Dictionary<string, string> hashData = new Dictionary<string, string>();
            foreach(int id in cachedHashesToCheck) {
                hashData[id.ToString()] = m_events[id].Hash;
            }
            req.SetArgument("hashes", hashData);

            req.SetCompleteCallback((Request r) => {
                OnCacheResultsReceived(r, cachedHashesToCheck, uncachedEventIds, op, eventDataReceived);
            });

            m_requestManager.SendRequest(req);
            return op;
        }

        /// <summary>
        /// When existingOp is given, the new request is added to it and that operation is
        /// completed. The additionalEventsToReturn IDs are cached events whose hashes stayed valid;
        /// they are merged into the result when the fetch returns.
        /// </summary>
        private AsyncFenbeLioOperation<IEnumerable<LimitedTimeEvent>> DoActualEventRefresh(List<int> eventIds, List<int> additionalEventsToReturn, MultiPartAsyncFenbeLioOperation<IEnumerable<LimitedTimeEvent>> existingOp = null, System.Action<IEnumerable<LimitedTimeEvent>> eventDataReceived = null) {
            Request req = new Request(GetServiceURL("ids/get"), m_userService.CurrentUser);
            AsyncFenbeLioOperation<IEnumerable<LimitedTimeEvent>> op = null;
            if(existingOp != null) {
                existingOp.AddRequest(req);
                op = existingOp;
            } else {
                op = new AsyncFenbeLioOperation<IEnumerable<LimitedTimeEvent>>(req);
            }

            req.SetArgument("ids", eventIds);
            req.SetCompleteCallback((Request r) => {
                OnEventsRetreived(r, additionalEventsToReturn, op, eventDataReceived);
            });

            m_requestManager.SendRequest(req);
            return op;
        }

        /// <summary>
        /// changed_hashes lists the cached IDs whose server hash differs. Each one is moved from
        /// allCachedIds to idsToRequest, and both lists are changed in place. Example: cached
        /// [1,2,3], uncached [4], changed [2] gives a fetch of [4,2] with [1,3] merged from the
        /// cache. A failed check completes the operation with null and fetches nothing.
        /// </summary>
        private void OnCacheResultsReceived(Request req, List<int> allCachedIds, List<int> idsToRequest, MultiPartAsyncFenbeLioOperation<IEnumerable<LimitedTimeEvent>> op, System.Action<IEnumerable<LimitedTimeEvent>> eventDataReceived) {
            IList<object> cachedEventsNeededSources;
            if(req.IsSuccessful && Helpers.TryGetTypedValue(req.ResponseData, "changed_hashes", out cachedEventsNeededSources)) {
                foreach(object id in cachedEventsNeededSources) {
                    // Numeric IDs can arrive boxed as either long or int. A long outside int range
                    // would make Convert.ChangeType throw OverflowException.
                    if(id is long || id is int) {
                        int idAsInt = (int)System.Convert.ChangeType(id, typeof(int)); //We're potentially boxing from long to int - use convert
                        if(!idsToRequest.Contains(idAsInt)) {
                            idsToRequest.Add(idAsInt);
                            allCachedIds.Remove(idAsInt);
                        }
                    }
                }
                // When nothing has changed and nothing is uncached, the result is built entirely
                // from the cache without a second request. IDs no longer present in m_events are
                // left out.
                if(idsToRequest.Count == 0) {
                    List<LimitedTimeEvent> allLTEs = new List<LimitedTimeEvent>();
                    foreach(int id in allCachedIds) {
                        LimitedTimeEvent lte;
                        if(m_events.TryGetValue(id, out lte)) {
                            allLTEs.Add(lte);
                        }
                    }
                    op.Complete(allLTEs);
                    if(eventDataReceived != null) {
                        eventDataReceived(allLTEs);
                    }
                } else {
                    DoActualEventRefresh(idsToRequest, allCachedIds, op, eventDataReceived);
                }
            } else {
                op.Complete(null);
                if(eventDataReceived != null) {
                    eventDataReceived(null);
                }
            }
        }

        /// <summary>
        /// Each parsed event replaces the cached entry with the same ID. Entries that are not
        /// dictionaries, or that CreateFromDataTree rejects, are skipped. If the request fails or
        /// has no events list, eventList stays null, so the operation and callback receive null and
        /// the still-valid cached events are not returned.
        /// </summary>
        private void OnEventsRetreived(Request req, List<int> additonalEventsToReturn, AsyncFenbeLioOperation<IEnumerable<LimitedTimeEvent>> op, System.Action<IEnumerable<LimitedTimeEvent>> eventDataReceived) {
            List<LimitedTimeEvent> eventList = null;
            IList<object> eventsNode;
            if(req.IsSuccessful && Helpers.TryGetTypedValue(req.ResponseData, "events", out eventsNode)) {
                eventList = new List<LimitedTimeEvent>();
                foreach(object eventArgs in eventsNode) {
                    if(eventArgs is IDictionary<string, object>) {
                        LimitedTimeEvent lte = LimitedTimeEvent.CreateFromDataTree(eventArgs as IDictionary<string, object>);
                        if(lte != null) {
                            eventList.Add(lte);
                            m_events[lte.ID] = lte;
                        }
                    }
                }
            }

            if(additonalEventsToReturn != null && eventList != null) {
                foreach(int eventId in additonalEventsToReturn) {
                    // Skips IDs already present in the fetched list, so no event appears twice in
                    // the result.
                    if(eventList.Exists((LimitedTimeEvent lte) => lte.ID == eventId))
                        continue;
                    LimitedTimeEvent cachedEvent;
                    if(m_events.TryGetValue(eventId, out cachedEvent)) {
                        eventList.Add(cachedEvent);
                    }
                }
            }
            op.Complete(eventList);
            if(eventDataReceived != null) {
                eventDataReceived(eventList);
            }
            // Storage is rewritten even after a failed fetch, saving whatever the cache now holds.
            StoreEventsOnDisc();
        }

        /// <summary>
        /// Submissions are added in order, and the first one AddSubmission rejects marks the result
        /// with an Unknown error and stops the loop. A successful request with no submissions list
        /// falls to the else branch and takes the request's status as its error.
        /// </summary>
        private void OnPostScoreComplete(Request request, AsyncFenbeLioOperation<LeaderboardSubmitResult> op, System.Action<LeaderboardSubmitResult> callback) {
            LeaderboardSubmitResult result = new LeaderboardSubmitResult();
            IList<object> submisions;
            if(request.IsSuccessful && Helpers.TryGetTypedValue(request.ResponseData, "submissions", out submisions)) {
                for(int i = 0; i < submisions.Count; i++) {
                    bool success = result.AddSubmission(submisions[i]);
                    if(!success) {
                        result.Error = new RequestStatus(Error.Unknown, "Bad Data on Leaderboard Response!");
                        break;
                    }
                }
            }  else {
                result.Error = request.Status;
                if(request.Status == null || request.Status.FenbeLioError == Error.None) { //When using a bad account, RequestManager doesn't set any error state
                    result.Error = new RequestStatus(Error.Unknown, "Bad Data on Leaderboard Response!");
                }
            }
            op.Complete(result);
            if(callback != null) {
                callback(result);
            }
        }

        /// <summary>
        /// The result is built from the response even when the request failed; its RequestResult
        /// holds the status and its score fields stay empty unless the response holds them.
        /// </summary>
        private void OnGetRankedRewardDataComplete(Request request, AsyncFenbeLioOperation<RankedRewardResult> op, System.Action<RankedRewardResult> callback) {
            RankedRewardResult result = RankedRewardResult.CreateFromDataTree(request.ResponseData, request.Status);
            op.Complete(result);
            if(callback != null) {
                callback(result);
            }
        }

        /// <summary>
        /// Each event is turned back into a data tree and serialised to a JSON string keyed by its
        /// ID string. The whole dictionary replaces what was stored under the key, and Flush writes
        /// it out at once.
        /// </summary>
        private void StoreEventsOnDisc() {
            Dictionary<string, string> jsonDictionary = new Dictionary<string, string>();
            foreach(KeyValuePair<int, Services.LimitedTimeEvent> kvp in m_events) {
                jsonDictionary.Add(kvp.Key.ToString(), JSON.Serialise(kvp.Value.GenerateDataTree()));
            }
            Core.Storage.KeyValueStorage.SetDictionary(c_lteStorageKey, jsonDictionary);
            Core.Storage.KeyValueStorage.Flush();
        }

        /// <summary>
        /// Loaded entries are added to m_events and overwrite any entry with the same ID. Keys that
        /// do not parse as int, and values whose string form is null, are skipped.
        /// </summary>
        private void LoadEventsFromDisc() {
            Core.Storage.DictionaryValue jsonDictionary;
            if(Core.Storage.KeyValueStorage.TryGetKeyValue(c_lteStorageKey, out jsonDictionary)) {
                foreach(KeyValuePair<string, Core.Storage.Value> kvp in jsonDictionary) {
                    int key;
                    if(int.TryParse(kvp.Key, out key)) {
                        if(kvp.Value.ToString() != null) {
                            var serialisedEvent = JSON.Deserialise(kvp.Value.ToString());
                            // Entries for which CreateFromDataTree returns null are skipped, so
                            // the cache holds no null values after a load.
                            var loadedEvent = Services.LimitedTimeEvent.CreateFromDataTree(serialisedEvent as IDictionary<string, object>);
                            if(loadedEvent != null) {
                                m_events[key] = loadedEvent;
                            }
                        }
                    }
                }
            }
        }
    }
}
