/*
 * Parses a leaderboard read reply into a list of scores plus reset timing and partition details.
 * The public constructor chains to the private one, so any value the reply lacks keeps its
 * default. Each section is read only when the request succeeded, while Error always holds the
 * request status.
 */
using System;
using System.Collections.Generic;

namespace MelriLor.FenbeLio.Services
{
	public class LeaderboardScore
	{
		public long UserID { get; private set; }
		public long Score {get; private set;}
		/// <summary>
		/// Rank is the only score field with a public setter.
		/// </summary>
		public long Rank {get; set;}
		public string Alias { get; private set; }
		public string PublicUserState { get; private set; }
		public short? Partition { get; private set; }
		public string ScoreMetaData { get; private set; }

		public LeaderboardScore(long userID, long score, string alias, long rank, string publicUserState = null, short? partition = null, string scoreMetaData = null)
		{
			UserID = userID;
			Score = score;
			Alias = alias;
			Rank = rank;
			PublicUserState = publicUserState;
			Partition = partition;
			ScoreMetaData = scoreMetaData;
		}

		public override string ToString()
		{
			return string.Format ("[LeaderboardScore: UserID={0}, Score={1}, Rank={2}, Alias={3}, PublicUserState={4}, Partition={5}, Meta={6}]", UserID, Score, Rank, Alias, PublicUserState, Partition, ScoreMetaData);
		}
	}

	public class LeaderboardReadResult
	{
		private List<LeaderboardScore> m_scores = new List<LeaderboardScore>();

		private LeaderboardReadResult()
		{
			// MaxValue stands for "no reset time known" until valid meta data replaces it.
			ResetTime = DateTime.MaxValue;
			ResetSeconds = 0;
			NumPartitions = null;
			IsExpired = false;
		}

		public LeaderboardReadResult(Request request, IDictionary<string, object> dataNode) : this()
		{
			Error = request.Status;

			// Get the main part of the leaderboard
			if(request.IsSuccessful && dataNode.TryGetTypedValue("leaderboard", out IList<object> leaderboard)) {
				for(var i = 0; i < leaderboard.Count; ++i) {
					AddScore(leaderboard[i]);
				}
			}

			// Read the partition details
			if (request.IsSuccessful && dataNode.TryGetTypedValue("meta", out IDictionary<string, object> metaData))
			{
				// All three reads must succeed before any reset field changes. With
				// AssumeUniversal, a time without an offset is treated as UTC, and the parsed
				// result is converted to local time.
				if (metaData.TryGetTypedValue("reset_time", out string resetTimeString) &&
					metaData.TryGetTypedValue("reset_seconds", out double resetSeconds) &&
					DateTime.TryParse(resetTimeString, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out var resetTime))
				{
					// The casts truncate the seconds: 59.9 becomes 59, and 0.5 becomes 0, which
					// marks the board as expired.
					ResetSeconds = (long) resetSeconds;
					ResetTime    = resetTime;
					IsExpired    = (ResetSeconds <= 0);
				}

				// Read as a long and narrowed to short.
				if (metaData.TryGetTypedValue("num_partition", out long numPartition))
				{
					NumPartitions = (short) numPartition;
				}
			}

			// Unlike "num_partition", the user partition is read directly as a short.
			if (request.IsSuccessful && dataNode.TryGetTypedValue("user_partition", out short userPartition))
			{
				UserPartition = userPartition;
			}
		}

		public RequestStatus Error { get; set; }

		public IList<LeaderboardScore> Scores
		{
			get { return m_scores; }
		}

		public DateTime ResetTime { get; set; }

		public long ResetSeconds { get; set; }

		public short? NumPartitions { get; set; }

		public bool IsExpired { get; set; }

		public short? UserPartition { get; set; }

		/// <summary>
		/// Requires "user_id", "score", "alias" and "rank". Partition, public state and metadata
		/// are optional and default to null.
		/// </summary>
		bool AddScore(object scoreObject)
		{
			var scoreDictionary = scoreObject as IDictionary<string, object>;

			if(scoreDictionary == null)
				return false;

			if (scoreDictionary.TryGetTypedValue("user_id", out long userID) &&
				scoreDictionary.TryGetTypedValue("score", out long score) &&
				scoreDictionary.TryGetTypedValue("alias", out string alias) &&
				scoreDictionary.TryGetTypedValue("rank", out long rank))
			{
				scoreDictionary.TryGetTypedValue("partition", default(long?), out long? partition);
				scoreDictionary.TryGetTypedValue("public_state", default(string), out string publicUserState);
				scoreDictionary.TryGetTypedValue("score_metadata", default(string), out string scoreMetaData);
				
				// A present partition is narrowed from long to short; an absent one stays null.
				m_scores.Add(new LeaderboardScore(userID, score, alias, rank, publicUserState, partition.HasValue ? (short)partition.Value : (short?)null, scoreMetaData));
				return true;
			}

			return false;
		}
	}
}
