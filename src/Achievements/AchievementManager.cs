/*
 * A scene component keeps the creatures-squashed count and reruns the matching AchievementData
 * assets when game events arrive. Each event method passes an AchievementType to
 * CheckAchievementProgress. That method asks every incomplete asset of that type for a fraction
 * and sends it as a percentage to ClickerGameController. Nothing is evaluated until Enabled is set
 * and ApplicationActiveEvent has fired. That event also subscribes to investor-total changes. The
 * squash count is saved and restored through ToDictionary and FromDictionary.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



namespace Achievements
{
    public class AchievementManager : MonoBehaviour
    {
        /// <summary>
        /// Stays false until OnApplicationActive runs, and CheckAchievementProgress does nothing
        /// while it is false.
        /// </summary>
        public bool Active { get; private set; }

        public int NumCreaturesSquashed { get; private set; }

        public AchievementData[] Data;

        public bool Enabled;

        private static AchievementManager   _instance;
        /// <summary>
        /// Found lazily in the scene. While no instance exists, each access repeats the
        /// FindObjectOfType search.
        /// </summary>
        public static AchievementManager     Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<AchievementManager>();
                }

                return _instance;
            }
        }
        
        // Use this for initialization
        void Awake()
        {
            // Lifetime earnings are checked only once, ten seconds after Awake. If Enabled or
            // Active is still false at that moment, that single check returns without reporting.
            StartCoroutine(CheckLifetimeEarnings());

            ClickerGameController.ApplicationActiveEvent += OnApplicationActive;
        }

        private void OnApplicationActive()
        {
            Active = true;

            // Investor subscriptions are set up here rather than in Awake, so investor changes are
            // only heard after the application becomes active.
            InitialiseEvents();
        }

        public void FromDictionary(Dictionary<string, object> data)
        {
            object value = null;

            // When the key is absent, the current count is left unchanged.
            if (data.TryGetValue("NumCreaturesSquashed", out value))
            {
                NumCreaturesSquashed = JSONTools.ReadInt(value);
            }
        }

        public Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> data = new Dictionary<string, object>();

            data.Add("NumCreaturesSquashed", NumCreaturesSquashed);

            return data;
        }

        void InitialiseEvents()
        {
            InvestorManager.Instance.OnCurrentInvestorTotalChanged  += OnInvestorsChanged;
        }

        public void OnRoomBought(int multiplier)
        {
            CheckAchievementProgress(AchievementData.AchievementType.UnlockRoomWithPurchaseMultiplier, multiplier);
        }
        
        public void OnRoomStateChanged()
        {
            // When a room changes state we should check to see if any achievements are met...
            CheckAchievementProgress(AchievementData.AchievementType.UpgradeOneRoomToRarity, null);
            CheckAchievementProgress(AchievementData.AchievementType.UpgradeAllRoomsToRarity, null);
        }

        void OnInvestorsChanged()
        {
            CheckAchievementProgress(AchievementData.AchievementType.InvestorCount, null);
        }

        public void OnDoomsdayCaused()
        {
            // Doomsday caused, so check progress
            CheckAchievementProgress(AchievementData.AchievementType.LifetimeResets, null);

        }

        public void OnCreatureSquashed()
        {
            // The counter increases even when checks are gated off, so the saved count still
            // reflects every squash.
            NumCreaturesSquashed = NumCreaturesSquashed + 1;

            CheckAchievementProgress(AchievementData.AchievementType.CreaturesSquashed, null);
        }

        IEnumerator CheckLifetimeEarnings()
        {
            yield return new WaitForSeconds(10.0f);

            CheckAchievementProgress(AchievementData.AchievementType.LifetimeEarnings, null);
        }

        void CheckAchievementProgress(AchievementData.AchievementType type, object parameter)
        {
            if (Enabled == false || Active == false)
            {
                return;
            }

            ClickerGameController game = ClickerGameController.Instance;
            
            // Complete assets are skipped, so a finished achievement is never reported again.
            for (int i = 0; i < Data.Length; ++i)
            {                
                if (Data[i].Complete == false && Data[i].Type == type)
                {
                    float progress = 0.0f;

                    // A false return means the asset has nothing to report. For example, a
                    // purchase multiplier that does not match sends nothing.
                    if (Data[i].CheckProgress(this, parameter, out progress) == true)
                    {
                        // Scales the fraction to a percentage clamped to 0–100: 0.37 becomes 37
                        // and 1.4 becomes 100.
                        float progress100 = Mathf.Clamp(progress * 100.0f, 0.0f, 100.0f);

                        // We can check to see if we should send it!
                        game.ReportAchievement(Data[i].AchievementID, progress100);
                    }
                }
            }
        }
    }
}
