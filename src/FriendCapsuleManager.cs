/*
 * Tracks up to five friend slots ("capsules"). Each slot holds a friend ID, or -1 when free, and
 * the time it next becomes full. Setup reads per-slot daily recharge times from game data, and
 * FromDictionary or FirstConnect supplies the slot contents. Once that is done and
 * OnPublicUserStateReceived has also been called, InitialiseFriendCapsules matches the slots to
 * the current friend list and raises FriendCapsuleDataReady. DetermineCapsuleStatus runs from
 * Update, from a repeating timer and on network changes, and reports each slot's fill fraction and
 * status changes through the events. OnTankClicked collects a full slot, grants gold and starts
 * the next wait.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using MelriLor.Core;

public class FriendCapsuleManager : MonoBehaviour
{


    private static FriendCapsuleManager s_instance;
    public static FriendCapsuleManager Instance
    {
        get
        {
            // Searches the scene only while the cache is null, so a missing manager is searched
            // for again on every access.
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<FriendCapsuleManager>();
            }
            return s_instance;
        }
    }

    public Transform FriendCapsuleParticlesContainer;
    public GameObject FriendCapsuleParticlesTemplate;

    /// <summary>
    /// Sets the size of every per-slot array and is the bound for every slot index check.
    /// </summary>
    public static readonly int MaxNumFriends = 5;
    public static readonly TimeSpan MaxRechargeTime = new TimeSpan(24, 0, 0);
    private static readonly int FriendGoldGrantAmount = 1;

    /// <summary>
    /// Listeners receive a slot index and the new status. FriendCapsuleDataReady gets the occupied
    /// friend IDs, the goop event a fill fraction, and the friend event a slot's new friend ID.
    /// </summary>
    public System.Action<int, CapsuleStatus> OnCapsuleStatusChanged;
    public System.Action<List<long>> FriendCapsuleDataReady;
    public System.Action<int, float> OnGoopFillerStatusChanged;
    public System.Action<int, long> OnCapsuleFriendChanged;

    /// <summary>
    /// FenbeLioID -1 marks a free slot. The state field holds the last status reported for the slot
    /// and starts as Empty, the first enum value, so a free slot raises no change on its first
    /// evaluation.
    /// </summary>
    public class FriendCapsule
    {
        public FriendCapsule() { FenbeLioID = -1; }
        public long FenbeLioID { get; set; }
        public DateTime NextRecharge { get; set; }
        public float PercentageFilled { get; set; }
        public CapsuleStatus state;
    }
    /// <summary>
    /// Time of day at which a slot refills, which defaults to 00:00 when game data leaves it unset.
    /// </summary>
    public class RechargeTime
    {
        public RechargeTime() { }
        public int Hours { get; set; }
        public int Minutes { get; set; }
    }
    /// <summary>
    /// Index i in these arrays and in the locator array refers to the same slot.
    /// </summary>
    private RechargeTime[] m_rechargeTimes = new RechargeTime[MaxNumFriends];
    private FriendCapsule[] m_friendCapsules = new FriendCapsule[MaxNumFriends];

    private Transform[] m_friendCapsuleParticleLocators = new Transform[MaxNumFriends];
    public Transform[] FriendCapsuleParticleLocators { get { return m_friendCapsuleParticleLocators; } }

    public enum CapsuleStatus
    {
        Empty,
        Filling,
        Full,
    }

    /// <summary>
    /// 3000 seconds, so the timed re-evaluation runs every 50 minutes.
    /// </summary>
    private float RefreshTankIntervalInSeconds = 3000.0f;

    /// <summary>
    /// Both flags must be true before InitialiseFriendCapsules does any work. The shown code only
    /// sets them and never clears them.
    /// </summary>
    private bool LoadedFromProfile { get; set; }
    private bool LoadedFromServer { get; set; }

    void Awake()
    {
        // Filling every element here lets later code dereference any slot or recharge time without
        // a null check.
        for (int i = 0; i < MaxNumFriends; ++i)
        {
            m_rechargeTimes[i] = new RechargeTime();
            m_friendCapsules[i] = new FriendCapsule();
        }
        NetworkState.NetworkStateChanged += new System.Action<NetworkState.Status>(NetworkStateChanged);
        InvokeRepeating("DetermineCapsuleStatus", RefreshTankIntervalInSeconds, RefreshTankIntervalInSeconds);
    }

    /// <summary>
    /// Each entry must be a dictionary with Index, Hours and Minutes. Non-dictionaries and entries
    /// with a missing or out-of-range Index are skipped, a missing Hours or Minutes counts as 0,
    /// and a repeated index keeps the last entry. For example, {Index:2, Hours:9, Minutes:30} makes
    /// slot 2 recharge at 09:30.
    /// </summary>
    public void Setup(List<object> gameData)
    {
        if (gameData != null)
        {
            object value = null;
            for (int i = 0; i < gameData.Count; ++i)
            {
                Dictionary<string, object> tankData = gameData[i] as Dictionary<string, object>;
                if (tankData != null)
                {
                    int tankIndex = -1;
                    int hour = 0;
                    int minute = 0;

                    if (tankData.TryGetValue("Index", out value))
                    {
                        tankIndex = Convert.ToInt32(value);
                    }
                    if (tankData.TryGetValue("Hours", out value))
                    {
                        hour = Convert.ToInt32(value);
                    }
                    if (tankData.TryGetValue("Minutes", out value))
                    {
                        minute = Convert.ToInt32(value);
                    }
                    if (0 <= tankIndex && tankIndex < MaxNumFriends)
                    {
                        m_rechargeTimes[tankIndex] = new RechargeTime { Hours = hour, Minutes = minute };
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes keys FriendCapsule0 to FriendCapsule4, each holding only the friend ID and
    /// NextRecharge. PercentageFilled and state are not saved, because DetermineCapsuleStatus
    /// recomputes them.
    /// </summary>
    public Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();
        for (int i = 0; i < m_friendCapsules.Length; ++i)
        {
            string key = string.Format("FriendCapsule{0}", i);

            Dictionary<string, object> capsuleData = new Dictionary<string, object>();
            if (m_friendCapsules[i] != null)
            {
                capsuleData.Add("FenbeLioID", m_friendCapsules[i].FenbeLioID);
                capsuleData.Add("NextRecharge", m_friendCapsules[i].NextRecharge);
                dic.Add(key, capsuleData);
            }
        }
        return dic;
    }

    /// <summary>
    /// A slot with no key in the profile keeps its current values. After loading, the profile flag
    /// is set, status is recomputed and initialisation is tried.
    /// </summary>
    public void FromDictionary(Dictionary<string, object> profile)
    {
        object value = null;
        for (int i = 0; i < m_friendCapsules.Length; ++i)
        {
            string capsuleKey = string.Format("FriendCapsule{0}", i);

            if (profile.TryGetValue(capsuleKey, out value))
            {
                object internalValue = null;
                long fenbelioID = 0;
                // If NextRecharge is missing, MinValue stays here, so an occupied slot counts as
                // already full.
                DateTime nextRecharge = DateTime.MinValue;

                Dictionary<string, object> capsuleData = value as Dictionary<string, object>;
                if (capsuleData.TryGetValue("FenbeLioID", out internalValue))
                {
                    fenbelioID = Convert.ToInt64(internalValue);
                }
                if (capsuleData.TryGetValue("NextRecharge", out internalValue))
                {
                    // Converts the value to text and parses it back, so the parse follows
                    // Convert.ToDateTime's handling of the current culture.
                    nextRecharge = Convert.ToDateTime(internalValue.ToString());
                }
                // A capsule whose entry lacks FenbeLioID gets friend ID 0 rather than -1, so it is
                // treated as occupied.
                m_friendCapsules[i].FenbeLioID = fenbelioID;
                m_friendCapsules[i].NextRecharge = nextRecharge;
            }
        }
        LoadedFromProfile = true;
        DetermineCapsuleStatus();
        InitialiseFriendCapsules();
    }

    // Local save file doesn't exist, new player
    public void FirstConnect()
    {
        // Marks the profile side ready, leaving the slots free as Awake created them.
        LoadedFromProfile = true;
        InitialiseFriendCapsules(); 
    }

    /// <summary>
    /// Whichever of this call and FromDictionary or FirstConnect comes second is the one that
    /// performs initialisation.
    /// </summary>
    public void OnPublicUserStateReceived()
    {
        LoadedFromServer = true;
        InitialiseFriendCapsules();
    }


    /// <summary>
    /// Runs three passes. For example, with slots [A,B,-,-,-] and valid friends [B,C,D], A is
    /// cleared, B stays, and C and D fill the first free slots, giving [C,B,D,-,-]. Friends beyond
    /// the free slots are silently dropped.
    /// </summary>
    private void InitialiseFriendCapsules()
    {

        if (LoadedFromProfile && LoadedFromServer)
        {
            // Works on a copy, so the removals below leave the social manager's list untouched.
            List<long> validFriends = new List<long>(OddballSocialManager.Instance.ValidFriendFenbeLioID);
            Log.Debug("FB:validFriends: begin with" + validFriends.Count.ToString());

            // remove friends that are not currently in the game
            for (int i = 0; i < m_friendCapsules.Length; ++i)
            {
                if (m_friendCapsules[i].FenbeLioID != -1 && !validFriends.Contains(m_friendCapsules[i].FenbeLioID))
                {
                    DeleteFriendCapsule(i);
                }
            }

            //removed already existing friends
            for (int i = 0; i < m_friendCapsules.Length; ++i)
            {
                if (m_friendCapsules[i].FenbeLioID != -1 && validFriends.Contains(m_friendCapsules[i].FenbeLioID))
                {
                    Log.Debug("FB:Remove : " +  m_friendCapsules[i].FenbeLioID.ToString());
                    validFriends.Remove(m_friendCapsules[i].FenbeLioID);
                }
            }



            // add new friends
            foreach (long f in validFriends)
            {
                Log.Debug("FB:valid Friends: " + f.ToString());
                AddNewFriendCapsule(f);
            }

            // Statuses are recomputed after the reassignment so listeners see current states
            // before the ready event fires.
            DetermineCapsuleStatus();

            List<long> upcomingGifts = new List<long>();
            for (int i = 0; i < MaxNumFriends; ++i)
            {
                if (m_friendCapsules[i].FenbeLioID != -1)
                {
                    upcomingGifts.Add(m_friendCapsules[i].FenbeLioID);
                }
            }
            FriendCapsuleDataReady.Invoke(upcomingGifts);
        }
    }
    /// <summary>
    /// Puts the friend into the lowest free slot, which then waits until that slot's next daily
    /// time. If no slot is free, nothing happens.
    /// </summary>
    private void AddNewFriendCapsule(long fenbelioID)
    {
        for (int i = 0; i < m_friendCapsules.Length; ++i)
        {
            if (m_friendCapsules[i].FenbeLioID == -1)
            {
                m_friendCapsules[i].FenbeLioID = fenbelioID;
                m_friendCapsules[i].NextRecharge = GetNextRecharge(i, DateTime.Now);
                m_friendCapsules[i].PercentageFilled = 0;
                return;
            }
        }
    }

    /// <summary>
    /// Returns the live slot object, so any change a caller makes alters this manager's state.
    /// </summary>
    public FriendCapsule GetFriendCapsule(int index)
    {
        if (index >= 0 && index < m_friendCapsules.Length)
        {
            return m_friendCapsules[index];
        }
        else
        {
            return null; 
        }
    }

    /// <summary>
    /// Only the ID and time are reset. The next DetermineCapsuleStatus call sees -1 and reports
    /// Empty.
    /// </summary>
    private void DeleteFriendCapsule(int index)
    {
        if (0 <= index && index < m_friendCapsules.Length)
        {
            m_friendCapsules[index].FenbeLioID = -1;
            m_friendCapsules[index].NextRecharge = DateTime.MinValue;
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Returns the next occurrence of the slot's time of day. For example, at 14:20:45 with a 09:30
    /// slot, today's 09:30 has passed, so the result is tomorrow 09:30. With an 18:00 slot the
    /// result is today 18:00. Only hours, minutes and seconds are subtracted, so the current
    /// sub-second part carries into the result.
    /// </summary>
    private DateTime GetNextRecharge(int index, DateTime current)
    {
        RechargeTime specificTime = m_rechargeTimes[index];
        if (specificTime != null)
        {
            // Calculate today's recharge time;
            DateTime todayStart = current.Subtract(new TimeSpan(current.Hour, current.Minute, current.Second));
            DateTime todayRecharge = todayStart.Add(new TimeSpan(0, specificTime.Hours, specificTime.Minutes, 0));
            DateTime tomorrowRecharge = todayStart.Add(new TimeSpan(1, specificTime.Hours, specificTime.Minutes, 0));
            if (todayRecharge > current)
            {
                return todayRecharge;
            }
            else
            {
                return tomorrowRecharge;
            }
        }
        // A null entry makes the recharge due immediately.
        return DateTime.Now;
    }

    /// <summary>
    /// Restarts a valid slot's wait from now. Indexes outside the range are ignored.
    /// </summary>
    public void RegenerateRechargeTime(int index)
    {
        if (0 <= index && index < m_friendCapsules.Length)
        {
            m_friendCapsules[index].NextRecharge = GetNextRecharge(index, DateTime.Now);
        }
    }

    void Update()
    {
        // Evaluating every frame keeps the fill fractions changing continuously.
        DetermineCapsuleStatus();
    }

    private void NetworkStateChanged(NetworkState.Status status)
    {
        // Forces every slot to Empty. DetermineCapsuleStatus returns early while offline, so Empty
        // persists until reconnection, when the true status differs from it and is reported again.
        if (status == NetworkState.Status.Offline)
        {
            for (int i = 0; i < m_friendCapsules.Length; ++i)
            {
                m_friendCapsules[i].state = CapsuleStatus.Empty;
                OnCapsuleStatusChanged(i, CapsuleStatus.Empty);
            }
        }
        else
        {
            DetermineCapsuleStatus();
        }
    }

    /// <summary>
    /// Does nothing while offline or not logged in to Facebook. For a filling slot, the fraction is
    /// the elapsed part of a 24-hour wait: with NextRecharge 6 hours away it is (24-6)/24 = 0.75.
    /// The goop event fires on every call for occupied slots, but the status event fires only on a
    /// change.
    /// </summary>
    public void DetermineCapsuleStatus()
    {
        if (MelriLor.Core.NetworkState.CurrentState == NetworkState.Status.Offline
            || !OddballSocialManager.Instance.FacebookLoggedIn)
        {
            return;
        }

        for (int i = 0; i < m_friendCapsules.Length; ++i)
        {
            Log.Debug("FB:DetermineCapsuleStatus:" + i.ToString());
            CapsuleStatus capsuleState = CapsuleStatus.Full;
            if (m_friendCapsules[i].FenbeLioID == -1)
            {
                capsuleState = CapsuleStatus.Empty;
            }
            else if (m_friendCapsules[i].NextRecharge > DateTime.Now)
            {

                capsuleState = CapsuleStatus.Filling;
                // calculate the percentage that the goop filler is filled
                var restOfDay = 24 - (m_friendCapsules[i].NextRecharge - System.DateTime.Now).TotalHours;
                var percentageFilled = (float)restOfDay / 24.0f;
                m_friendCapsules[i].PercentageFilled = percentageFilled;
                Log.Debug("FB: Friend Capsule " + i.ToString() + " fill rate at : " + percentageFilled.ToString());
                OnGoopFillerStatusChanged(i, percentageFilled);
            }
            else
            {
               OnGoopFillerStatusChanged(i, 1);
            }

            if (capsuleState != m_friendCapsules[i].state)
            {

                Log.Debug("FB: Friend Capsule " + i.ToString() + " Next Charge at : " + m_friendCapsules[i].NextRecharge.ToString());
                Log.Debug("FB: Friend Capsule Status : " + capsuleState);
                m_friendCapsules[i].state = capsuleState;
                if (OnCapsuleStatusChanged != null)
                {
                    OnCapsuleStatusChanged(i, capsuleState);
                }
            }

        }

    }

    /// <summary>
    /// The id is the slot index as text. A full slot grants gold, shows particles, gets a new time
    /// and possibly a new friend, then is re-evaluated so it turns Filling, and the game is saved.
    /// A slot that is still filling is passed on to TanksController.
    /// </summary>
    public void OnTankClicked(string id)
    {
        Log.Debug("FB: FriendCapsuleManager - On Tank Clicked : " + id);
        int tankIndex = -1;
        bool parsed = int.TryParse(id, out tankIndex);
        if (m_friendCapsules[tankIndex].FenbeLioID == -1 || MelriLor.Core.NetworkState.CurrentState == NetworkState.Status.Offline)
        {
            return;
        }
        if (m_friendCapsules[tankIndex].NextRecharge <= System.DateTime.Now)
        {
            CreateFriendCapsuleParticles(tankIndex, FriendGoldGrantAmount);
            ClickerGameController gameController = ClickerGameController.Instance;
            gameController.AddGold(FriendGoldGrantAmount);
            ClickerAnalytics.Instance.ReportCurrencyGained(FriendGoldGrantAmount, "FRIEND", "Gold");
            SoundManager.Instance.PlaySoundType(ClickerSound.spaceBaseGoldCollect);
            SetupTankWithNewFriend(tankIndex);
            DetermineCapsuleStatus();
            gameController.SaveableActions += 1;
            gameController.SaveData(false);
        }
        else
        {
            TanksController.Instance.OnTankPressed(id);
        }
        

    }

    /// <summary>
    /// The wait restarts first. The friend is swapped only when more than five valid friends exist,
    /// picking at random among those not in any slot. For example, 7 friends with 5 slotted leaves
    /// 2 candidates.
    /// </summary>
    private void SetupTankWithNewFriend(int index)
    {

        m_friendCapsules[index].NextRecharge = GetNextRecharge(index, DateTime.Now);

        List<long> validFriends = new List<long>(OddballSocialManager.Instance.ValidFriendFenbeLioID);

        // when we don't have enough friends, we won't replace the FenbeLioIDs
        if (validFriends.Count <= MaxNumFriends)
        {
            return;
        }
        foreach (FriendCapsule capsule in m_friendCapsules)
        {
            validFriends.Remove(capsule.FenbeLioID);
        }
        m_friendCapsules[index].FenbeLioID = validFriends.GetRandom();
        OnCapsuleFriendChanged(index, m_friendCapsules[index].FenbeLioID);
    }


    /// <summary>
    /// The first parenting, without keeping world position, puts the effect at the slot's locator.
    /// The second keeps that world position while moving it under the shared container.
    /// </summary>
    private void CreateFriendCapsuleParticles(int index, int amount)
    {
        var instance = Instantiate(FriendCapsuleParticlesTemplate);
        instance.transform.SetParent(FriendCapsuleParticleLocators[index], false);
        instance.transform.SetParent(FriendCapsuleParticlesContainer, true);
        instance.transform.localScale = Vector3.one;
        var text = instance.GetComponentInChildren<Text>(true);
        if (text != null)
        {
            // Builds text such as "+1" followed by the localized gold label, with the amount using
            // group separators.
            text.text = "+" + amount.ToString("N0") + " " + LocalizationManager.Instance.GetLocalizedText("Fairie_GoldBonus", "Gold");
        }

    }

    /// <summary>
    /// Moves every slot's recharge a day into the past, so on evaluation occupied slots become Full
    /// and free slots stay Empty.
    /// </summary>
    public void DebugSetAllTankFull()
    {
        for (int i=0; i<MaxNumFriends; ++i) {
            m_friendCapsules[i].NextRecharge = DateTime.Now - new TimeSpan(24, 0, 0);
        }
        DetermineCapsuleStatus();
    }
}
