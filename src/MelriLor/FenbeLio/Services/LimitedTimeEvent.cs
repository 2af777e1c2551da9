/*
 * Models a limited-time event that is read from and written back to a tree of string-keyed
 * dictionaries. CreateFromDataTree and PopulateFromDataTree require id, hash, data and type, and
 * they also read optional start and end times, leaderboards and rewards. GenerateDataTree writes
 * the same keys back, but it writes an unknown type as 0, writes absent times as 0 and leaves out
 * empty or missing lists. Times are stored as raw epoch values and converted to UTC DateTime on
 * each read through Helpers.EpochTimeToUTCTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MelriLor.FenbeLio.Services
{
    //=========================================================================
    public class LimitedTimeEvent
    {
		/// <summary>
		/// Incoming integers must equal these values exactly to pass the Enum.IsDefined check in
		/// PopulateFromDataTree; any other value becomes Unknown.
		/// </summary>
		public enum LTEType
		{
			Unknown = 0,
			AllianceEvent = 257, // 0b100000001
			UserEvent = 258, // 0b100000010
		}

		public class LTELeaderboard
		{
            public LTELeaderboard ()
			{
			}

			public int ID{ get; private set; }
			public string Name{ get; private set; }

            /// <summary>
            /// Returns null when the tree is null or when id or name is missing or has the wrong
            /// type; PopulateFromDataTree skips such entries.
            /// </summary>
            public static LTELeaderboard CreateFromDataTree(IDictionary<string, object> dataTree)
            {
                int id;
                string name;
                if (dataTree != null && 
                    Helpers.TryGetTypedValue(dataTree, "id", out id) &&
                    Helpers.TryGetTypedValue(dataTree, "name", out name))
                {
                    var lteLeaderboard = new LTELeaderboard();
                    lteLeaderboard.ID = id;
                    lteLeaderboard.Name = name;
                    return lteLeaderboard;
                }
                return null;
            }

            /// <summary>
            /// Writes the same two keys that CreateFromDataTree reads, so the output can be parsed
            /// back.
            /// </summary>
            public Dictionary<string, object> ToDataTree()
            {
                var dataTree = new Dictionary<string, object>();
                dataTree.Add("id", ID);
                dataTree.Add("name", Name);
                return dataTree;
            }

            public override string ToString()
            {
                return string.Format("[LTELeaderboard: ID={0}, Name={1}]", ID, Name);
            }
        }

        //-------------------------------------------------------------------------
        public int ID { get; private set; }
        public LTEType Type { get; private set; }
        public long StartTimeRaw { get; private set; }
        /// <summary>
        /// The conversion is recomputed on every access; when start_time was absent, StartTimeRaw
        /// stays 0 and this property returns the conversion of 0.
        /// </summary>
        public DateTime StartTime { get { return Helpers.EpochTimeToUTCTime(StartTimeRaw); } }
        public long EndTimeRaw { get; private set; }
        public DateTime EndTime { get { return Helpers.EpochTimeToUTCTime(EndTimeRaw); } }

        public IDictionary<string, object> Data { get; private set; }
        public string Hash { get; private set; }
        /// <summary>
        /// Stays null when the "leaderboards" key is absent, and is an empty list when the key is
        /// present but no entry is valid.
        /// </summary>
        public List<LTELeaderboard> Leaderboards { get; private set; }
        public List<Reward> Rewards { get; private set; }

        /// <summary>
        /// Supplies List.ConvertAll in GenerateDataTree, and returns a new lambda on each get.
        /// </summary>
        private static Converter<LTELeaderboard, Dictionary<string, object>> lbToDataTree
        {
            get
            {
                return (lb) => lb.ToDataTree();
            }
        }

        private static Converter<Reward, Dictionary<string, object>> rwdToDataTree
        {
            get
            {
                return (r) => r.ToDataTree();
            }
        }

        //-------------------------------------------------------------------------
        public static LimitedTimeEvent CreateFromDataTree(IDictionary<string, object> dataTree)
        {
            // The instance is created before validation and is dropped if populating fails.
            var lte = new LimitedTimeEvent();
            if (dataTree != null && lte.PopulateFromDataTree(dataTree))
            {
                return lte;
            }
            return null;
        }

        //-------------------------------------------------------------------------
        public bool PopulateFromDataTree(IDictionary<string, object> dataTree)
        {
            int id;
            string hash;
            IDictionary<string, object> data;
            int type;
            // Nothing is assigned unless all four required reads succeed, so a failed call leaves
            // an existing instance unchanged.
            if (
                Helpers.TryGetTypedValue(dataTree, "id", out id) &&
                Helpers.TryGetTypedValue(dataTree, "hash", out hash) &&
                Helpers.TryGetTypedValue(dataTree, "data", out data) &&
                Helpers.TryGetTypedValue(dataTree, "type", out type)
                )
            {
                long startTime;
                long endTime;
                this.ID = id;
                this.Hash = hash;
                this.Data = data;
                // When this key is absent the previous value is kept, which is 0 for a new
                // instance; the same holds for end_time.
                if (Helpers.TryGetTypedValue(dataTree, "start_time", out startTime))
                {
                    this.StartTimeRaw = startTime;
                }
                if (Helpers.TryGetTypedValue(dataTree, "end_time", out endTime))
                {
                    this.EndTimeRaw = endTime;
                }
                // For example, 257 becomes AllianceEvent and 3 becomes Unknown.
                if(Enum.IsDefined(typeof(LTEType), type))
                {
                    this.Type = (LTEType)type;
                }
                else
                {
                    this.Type = LTEType.Unknown;
                }

                IList<object> listObjects;
                if(Helpers.TryGetTypedValue(dataTree, "leaderboards", out listObjects))
                {
                    // Replaces any earlier list, but only when the key is present; entries that
                    // are not dictionaries or lack id or name are dropped without error.
                    this.Leaderboards = new List<LTELeaderboard>();
                    foreach(var a in listObjects)
                    {
                        LTELeaderboard lteLB = LTELeaderboard.CreateFromDataTree(a as IDictionary<string, object>);
                        if(lteLB != null)
                        {
                            Leaderboards.Add(lteLB);
                        }
                    }
                }
                if (Helpers.TryGetTypedValue(dataTree, "rewards", out listObjects))
                {
                    this.Rewards = new List<Reward>();
                    foreach (var a in listObjects)
                    {
                        Reward r = Reward.CreateFromDataTree(a as IDictionary<string, object>);
                        if (r != null)
                        {
                            Rewards.Add(r);
                        }
                    }
                }
                return true;
            }
            return false;
        }

        //-------------------------------------------------------------------------
        public IDictionary<string, object> GenerateDataTree()
        {
            // Start and end times are always written, as 0 if they were never read.
            var dataTree = new Dictionary<string, object>()
            {
                { "id", ID },
                { "hash",Hash},
                { "data", Data},
                { "type", (int)Type },
                { "start_time", StartTimeRaw},
                { "end_time", EndTimeRaw},
            };
            // An empty list is left out, so writing and then parsing the tree turns an empty
            // Leaderboards list into null; Rewards behaves the same way.
            if(Leaderboards != null && Leaderboards.Count > 0)
            {
                dataTree["leaderboards"] = Leaderboards.ConvertAll(LimitedTimeEvent.lbToDataTree);
            }
            if(Rewards != null && Rewards.Count > 0)
            {
                dataTree["rewards"] = Rewards.ConvertAll(LimitedTimeEvent.rwdToDataTree);
            }
            return dataTree;
        }

        //-------------------------------------------------------------------------
        public override string ToString()
        {
            var DEFAULT_FORMAT_STRING = "MMMM dd, yyyy H:mm:ss zzz";
            string strRep =
                     string.Format("[LimitedTimeEvent: ID={0}, Type={1}, StartTime={2}, EndTime={3}, Data={4}, Hash={5}]",
                     this.ID, this.Type, this.StartTime.ToString(DEFAULT_FORMAT_STRING), this.EndTime.ToString(DEFAULT_FORMAT_STRING), this.Data, this.Hash);
            return strRep;
        }

    }
}
