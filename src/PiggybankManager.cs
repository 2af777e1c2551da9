/*
 * Holds the player's piggybank gold and the rules for filling and emptying it. Gold comes from the
 * saved profile (FromDictionary or OnNewProfile) and the limits from game data (LoadData); once
 * both have arrived, OnAllDataLoaded clamps Gold into the range DefaultGoldAmount to MaxGold.
 * AddGold scales a reward by its moment, caps it at MaxGold, passes the added amount to
 * OnGoldChanged listeners and saves. Claim moves the whole balance into the main game's gold and
 * resets the bank. DefaultGoldAmount acts as the empty level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region Manager
public class PiggybankManager : SingletonInstance<PiggybankManager>
{
    public static readonly string PiggybankProductID = "b51b51515e7f425b80993a8a2005fa16";
    
    /// <summary>
    /// Baseline meaning an empty bank; other classes compare Gold against it to decide whether
    /// there is anything to claim or show.
    /// </summary>
    public const int DefaultGoldAmount = 100;
    public bool PurchasedFromNormalStore = false;

    public int Gold { get; private set; }
    public int CTAGoldLimit { get { return m_ctaGoldLimit; } }
    public int MaxGold { get { return m_maximumGold; } }
    /// <summary>
    /// True when the user config turns the piggybank on; otherwise it needs at least
    /// m_unlockOnDoomsday lifetime resets (3 unless game data sets it) and an unlocked shop screen.
    /// Example: with the config off, 2 resets gives false whatever the tutorial state.
    /// </summary>
    public bool IsEnabled
    {
        get
        {
            //WASD1-912 
            if((UserConfigManager.Instance!=null) && (UserConfigManager.Instance.CurrentConfig.EnablePiggybank))
            {
                return true;
            }
            if (ClickerGameController.Instance.LifeTimeResets < m_unlockOnDoomsday)
                return false;
            if (!TutorialManager.Instance.IsUnlocked(TutorialManager.Unlockable.ShopScreen))
                return false;
            return true;
        }
    }
    /// <summary>
    /// Invoked with the amount actually added, not the new total.
    /// </summary>
    public System.Action<int> OnGoldChanged;
    
    private bool m_loadedProfile = false;
    private bool m_loadedData = false;

    public enum RewardMoment
    { 
        RoomPerkPurchase = 0,
      
    }

    private Dictionary<RewardMoment, int> m_rewardAmount = new Dictionary<RewardMoment, int>();
    private int m_maximumGold = 1250;
    private int m_ctaGoldLimit = 200;

    private int m_unlockOnDoomsday = 3;

    private bool m_firstGoldInPiggy = false;
    public bool FirstGoldInPiggyBank
    {
        get
        {
            return m_firstGoldInPiggy;
        }
        set
        {
            m_firstGoldInPiggy = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        //setup defaults
        RewardMoment[] allMoments = Enum.GetValues(typeof(RewardMoment)) as RewardMoment[];
        // Every moment starts at 1 gold per unit, so the indexer in AddGold finds each enum value
        // even when LoadData supplies nothing.
        for (int i = 0; i < allMoments.Length; i++)
        {
            m_rewardAmount[allMoments[i]] = 1;    
        }
           
    }

    #region Save And Load
    public Dictionary<string,object> ToDictionary()
    {
        Dictionary<string,object> data = new Dictionary<string, object>();
        data.Add("PiggybankGold", Gold);
        data.Add("FirstGoldInPiggyBank", m_firstGoldInPiggy);
        return data;
    }
    
    /// <summary>
    /// A missing gold entry gives DefaultGoldAmount and a missing flag gives false. The value is
    /// not range-checked here because OnAllDataLoaded clamps it once game data has also loaded.
    /// </summary>
    public void FromDictionary(Dictionary<string,object> data)
    {
        object val = null;
        if (data.TryGetValue("PiggybankGold", out val))
        {
            Gold = Convert.ToInt32(val);
        }
        else
        {
            Gold = DefaultGoldAmount;
        }
        
        if(data.TryGetValue("FirstGoldInPiggyBank", out val))
        {
           m_firstGoldInPiggy =  Convert.ToBoolean(val);
        }
        else
        {
            m_firstGoldInPiggy = false;
        }
        
        m_loadedProfile = true;
        OnAllDataLoaded();
    }
    
    /// <summary>
    /// Starts a fresh bank at the empty level and leaves FirstGoldInPiggyBank as it is.
    /// </summary>
    public void OnNewProfile()
    {
        Gold = DefaultGoldAmount;
        m_loadedProfile = true;
         OnAllDataLoaded();
    }

    public void LoadData(List<object> gameData)
    {
        if (gameData != null)
        {
            //All properyty of this GameData are Keys and Values
            RewardMoment[] allMoments = Enum.GetValues(typeof(RewardMoment)) as RewardMoment[];
            for (int i = 0; i < gameData.Count; i++)
            {
                Dictionary<string, object> data = gameData[i] as Dictionary<string, object>;
                if (data.ContainsKey("Key") && data.ContainsKey("Value"))
                {
                    string dKey = data["Key"].ToString();
                    // Value is converted before the key is looked at, so every entry's Value must
                    // convert to an int, including entries whose keys this method ignores.
                    int dValue = Convert.ToInt32(data["Value"]);

                    //Check it is a reward gold
                    if (dKey.StartsWith("GoldFrom"))
                    {
                        //Do we have a match from key
                        for (int j = 0; j < allMoments.Length; j++)
                        {
                            // A key such as GoldFromRoomPerkPurchase sets that moment's per-unit
                            // reward; GoldFrom keys that match no moment are ignored.
                            string momentKey = "GoldFrom" + allMoments[j].ToString();
                            if (momentKey == dKey)
                            {
                                m_rewardAmount[allMoments[j]] = dValue;
                            }
                        }
                    }
                    else if (dKey == "UnlockOnDoomsday")
                    {
                        m_unlockOnDoomsday = dValue;
                    }
                    else if (dKey == "MaximumGold")
                    {
                        m_maximumGold = dValue;
                    }
                    else if (dKey == "CTAGoldLimit")
                    {
                        m_ctaGoldLimit = dValue;
                    }
                }
            }
        }

        m_loadedData = true;
        OnAllDataLoaded();
    }


    #endregion

    /// <summary>
    /// Returns 0 for a moment with no entry instead of throwing.
    /// </summary>
    public int GetRewardAmount(RewardMoment moment)
    {
        int add = 0;
        m_rewardAmount.TryGetValue(moment, out add);
        return add;
    }

    private void OnAllDataLoaded()
    {
        // Runs from both load paths but acts only once both flags are set, so the clamp uses the
        // loaded MaximumGold whatever the order of calls. Example: a saved 1500 with a maximum of
        // 1250 becomes 1250; a saved 40 becomes 100.
        if (m_loadedData && m_loadedProfile)
        {
            Gold = Mathf.Clamp(Gold, DefaultGoldAmount, m_maximumGold);
        }
    }

    public void AddGold(RewardMoment moment, int number, object source)
    {
        if (!IsEnabled)
            return;

        //SoundManager - added
        if (number == 1)
        {
            SoundManager.Instance.PlaySoundType(ClickerSound.piggyBankAddGold, 0.3f, false, false);
        }
        else
        {
            SoundManager.Instance.PlaySoundType(ClickerSound.piggyBankBuyAllAddGold, 0.3f, false, false);
        }

        // Example: a per-unit reward of 1 with number 5 adds 5.
        int add = m_rewardAmount[moment] * number;
        AddGold(add, source);
    }

    private void AddGold(int delta, object source)
    {
       
        // Caps the addition at the headroom: Gold 1200, delta 100 and maximum 1250 give delta 50.
        // A full bank or a non-positive delta changes nothing, fires no event and does not save.
        if (Gold + delta > m_maximumGold)
        {
            delta = m_maximumGold - Gold;
        }

        if (delta > 0)
        {
            Gold += delta;
            
            if (OnGoldChanged != null)
                OnGoldChanged(delta);

            ClickerGameController.Instance.SaveableActions += 1;
            ClickerGameController.Instance.SaveData();
        }
    }
    #region BreakPiggyBank
    //claims all the gold in the bank and resets to 0
    public void Claim()
    {
        if (!IsEnabled)
            return;

        // The whole balance, including the 100 baseline, goes to the main game's gold, e.g. 350 in
        // the bank adds 350. Gold returns to DefaultGoldAmount and OnGoldChanged is not raised, so
        // views must refresh themselves.
        ClickerGameController.Instance.AddGold(Gold);
        Gold = DefaultGoldAmount;
        

        ClickerGameController.Instance.SaveData();
    }
    #endregion
    #region HandTestingTestingFacilities

    //Debug
    public void DebugAddGold(int delta)
    {
    }
    #endregion
}
#endregion
