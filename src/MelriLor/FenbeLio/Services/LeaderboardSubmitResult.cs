/*
 * Posts scores to server leaderboards and reads leaderboard entries on behalf of the authenticated
 * current user. The request methods return null unless Start has found a UserService whose current
 * user is authenticated. Otherwise they build a Request whose arguments sit under one
 * "leaderboards" key, attach a completion lambda that captures the operation and callback, send
 * the request through the request manager and return the pending operation. When a request
 * completes, the private handlers build a result, complete the operation and then invoke the
 * optional callback. Post responses are parsed entry by entry through
 * LeaderboardSubmitResult.AddSubmission, while read responses go to LeaderboardReadResult.
 */
using System.Collections.Generic;
using System;
using System.Collections;

namespace MelriLor.FenbeLio.Services
{
    /// <summary>
    /// Error is set only by OnPostScoreComplete, either when an entry fails to parse or when the
    /// request itself failed.
    /// </summary>
    public class LeaderboardSubmitResult
    {
        /// <summary>
        /// One parsed entry of a post response; Partition stays null when the entry has no
        /// "partition" key.
        /// </summary>
        public struct Submission
        {
            public string Name;
            public bool IsHighScore;
            public long Rank;
            public long HighestScore;
            public short? Partition;
        }

        /// <summary>
        /// Filled only by AddSubmission, in the order the response lists its entries.
        /// </summary>
        List<Submission> m_submissions = new List<Submission>();

        public RequestStatus Error { get; set; }
        /// <summary>
        /// Returns the backing list itself, so changes made through this property change the
        /// result.
        /// </summary>
        public IList<Submission> Submissions
        {
            get
            {
                return m_submissions;
            }
        }

        /// <summary>
        /// Returns false and adds nothing if the source is not an IDictionary&lt;string, object&gt;
        /// or if any of the four required keys is missing or has the wrong type.
        /// </summary>
        public bool AddSubmission(object submissionSource)
        {
            var sourceDict = submissionSource as IDictionary<string, object>;
            if (sourceDict != null)
            {
                var newSubmission = new Submission();
                // The && chain stops at the first failed read, and the partly filled local struct
                // is discarded.
                if (Helpers.TryGetTypedValue(sourceDict, "name", out newSubmission.Name) &&
                    Helpers.TryGetTypedValue(sourceDict, "rank", out newSubmission.Rank) &&
                    Helpers.TryGetTypedValue(sourceDict, "highscore", out newSubmission.IsHighScore) &&
                    Helpers.TryGetTypedValue(sourceDict, "score", out newSubmission.HighestScore))
                {
                    // The partition is read as a long and cast to short; in the default unchecked
                    // context an out-of-range value wraps, so 40000 becomes -25536.
                    long partition;
                    if (Helpers.TryGetTypedValue(sourceDict, "partition", out partition))
                    {
                        newSubmission.Partition = (short)partition;
                    }

                    // Submission is a struct, so the list stores a copy of the filled value.
                    m_submissions.Add(newSubmission);
                    return true;
                }
            }
            return false;
        }
    }

    public class LeaderboardService : OnlineService
    {
        //-------------------------------------------------------------------------
        public enum ScoreRequestType
        {
            All,
            UserAndFriends,
            TopScores,
        }

        //-------------------------------------------------------------------------
        UserService m_userService;

        /// <summary>
        /// Indexing this map throws KeyNotFoundException for any ScoreRequestType value outside the
        /// three listed members, such as a cast integer.
        /// </summary>
        static readonly Dictionary<ScoreRequestType, string> s_scoreRequestMapping = new Dictionary<ScoreRequestType, string>()
        {
            { ScoreRequestType.All, "all" },
            { ScoreRequestType.UserAndFriends, "user_and_friends" },
            { ScoreRequestType.TopScores, "all_top" },
        };

        //-------------------------------------------------------------------------
        public override void Start(IRequestManager requestManager, IOnlineServiceManager serviceManager)
        {
            base.Start(requestManager, serviceManager);

            // If this lookup yields null, or Start is never called, every request method returns
            // null.
            m_userService = serviceManager.GetService<UserService>();
        }

        //-------------------------------------------------------------------------
        public AsyncFenbeLioOperation<LeaderboardSubmitResult> PostScore(long score, string leaderboardName, Action<LeaderboardSubmitResult> callback = null)
        {
            // Passing null metadata means no "score_metadata" key is sent.
            return PostScore(score, leaderboardName, null, callback);
        }

        public AsyncFenbeLioOperation<LeaderboardSubmitResult> PostScore(long score, string leaderboardName, string scoreMetaData, Action<LeaderboardSubmitResult> callback = null)
        {
            // No operation is created in this case, so the callback is never invoked.
            if (m_userService == null || !m_userService.IsCurrentUserAuthenticated)
            {
                return null;
            }

            var request = new Request("/leaderboards/post", m_userService.CurrentUser);
            var op = new AsyncFenbeLioOperation<LeaderboardSubmitResult>(request);
            request.SetCompleteCallback((r) => OnPostScoreComplete(r, op, callback));

            var args = new Dictionary<string, object>()
            {
                { "name", leaderboardName },
                { "score", score },
            };

            // Null or empty metadata leaves the key out rather than sending an empty string.
            if(!string.IsNullOrEmpty(scoreMetaData))
            {
                args["score_metadata"] = scoreMetaData;
            }

            request.SetArgument("leaderboards", args);

            m_requestManager.SendRequest(request);
            return op;
        }

        //-------------------------------------------------------------------------
        public AsyncFenbeLioOperation<LeaderboardReadResult> RequestLeaderboard(ScoreRequestType type, string leaderboardName, int maxResults, Action<LeaderboardReadResult> callback = null)
        {
            // All three optional flags are sent as false.
            return RequestLeaderboard(type, leaderboardName, maxResults, false, false, false, callback);
        }

        //-------------------------------------------------------------------------
        public AsyncFenbeLioOperation<LeaderboardReadResult> RequestLeaderboard(ScoreRequestType type, string leaderboardName, int maxResults, bool withPublicUserState = false, bool withScoreMetadata = false, bool forceRetreiveUserPartition = false, Action<LeaderboardReadResult> callback = null)
        {
            if (m_userService == null || !m_userService.IsCurrentUserAuthenticated)
            {
                return null;
            }

            var request = new Request("/leaderboards/get", m_userService.CurrentUser);
            var op = new AsyncFenbeLioOperation<LeaderboardReadResult>(request);
            request.SetCompleteCallback((r) => OnLeaderboardReadComplete(r, op, callback));
            // max_results is sent exactly as given, with no range check here.
            request.SetArgument("leaderboards", new Dictionary<string, object>()
                {
                    { "name", leaderboardName },
                    { "type", s_scoreRequestMapping[type] },
                    { "max_results", maxResults },
                    { "with_states", withPublicUserState },
                    { "force_get_partition", forceRetreiveUserPartition },
                    { "score_metadata", withScoreMetadata },
                });
            m_requestManager.SendRequest(request);

            return op;
        }


        /// <summary>
        /// Uses the fixed "ranks" type instead of the mapping and sends no max_results; the rank
        /// list is passed as given, including null.
        /// </summary>
        public AsyncFenbeLioOperation<LeaderboardReadResult> RequestLeaderboardRanks(List<int> ranksToRequest, string leaderboardName, bool withPublicUserState = false, bool withScoreMetaData = false, Action<LeaderboardReadResult> callback = null)
        {
            if (m_userService == null || !m_userService.IsCurrentUserAuthenticated)
            {
                return null;
            }

            var request = new Request("/leaderboards/get", m_userService.CurrentUser);
            var op = new AsyncFenbeLioOperation<LeaderboardReadResult>(request);
            request.SetCompleteCallback((r) => OnLeaderboardReadComplete(r, op, callback));
            request.SetArgument("leaderboards", new Dictionary<string, object>()
                {
                    { "name", leaderboardName },
                    { "type", "ranks" },
                    { "with_states", withPublicUserState },
                    { "score_metadata", withScoreMetaData },
                    { "ranks", ranksToRequest },
                });
            m_requestManager.SendRequest(request);

            return op;
        }

        //-------------------------------------------------------------------------
        void OnPostScoreComplete(Request request, AsyncFenbeLioOperation<LeaderboardSubmitResult> op, Action<LeaderboardSubmitResult> callback)
        {
            // The result starts with no submissions and no error.
            var result = new LeaderboardSubmitResult();

            IList<object> data;
            // The success path needs both a successful request and a "submissions" list; a
            // successful response without that list falls through to the else branch.
            if (request.IsSuccessful && Helpers.TryGetTypedValue(request.ResponseData, "submissions", out data))
            {
                for (int i = 0; i < data.Count; ++i)
                {
                    // Parsing stops at the first bad entry, but entries parsed before it remain,
                    // so a result can hold both an Error and some Submissions.
                    if(!result.AddSubmission(data[i]))
                    {
                        // parse error
                        result.Error = new RequestStatus(Error.Unknown, "Bad Data on Leaderboard Response!");
                        break;
                    }
                }
            }
            else
            {
                // A null status, or one that reports NoError (for example a successful request
                // with no "submissions" list), is replaced by a generic Unknown error, so this
                // branch never leaves Error as NoError.
                result.Error = request.Status;
                if(request.Status == null || request.Status.FenbeLioError == Error.NoError)
                    result.Error = new RequestStatus(Error.Unknown, "Bad Data on Leaderboard Response!");
            }

            // The operation completes before the callback runs, so the callback sees a finished
            // operation.
            op.Complete(result);
            if (callback != null)
            {
                callback(result);
            }
        }

        //-------------------------------------------------------------------------
        void OnLeaderboardReadComplete(Request request, AsyncFenbeLioOperation<LeaderboardReadResult> op, Action<LeaderboardReadResult> callback)
        {
            // No status check is done here; the request and its response data go to
            // LeaderboardReadResult unchanged.
            var result = new LeaderboardReadResult(request, request.ResponseData);
            op.Complete(result);
            if (callback != null)
            {
                callback(result);
            }
        }
    }
}
