/*
 * Tracks a mission to collect a set amount of gold from pests, adding up the amounts FairieManager
 * reports through GoldFromPest. New missions take their target and reward directly. Saved missions
 * come back from a dictionary with matching keys, and missing values stay at 0. Init subscribes
 * only while the mission is incomplete, and the handler unsubscribes once the running total
 * reaches the target.
 */
using System.Collections.Generic;
using System;
public class GoldenPestMission : Mission
{
    private int m_requiredGold;
    private int m_gotGold;

    public GoldenPestMission(MissionType.MissionCategory category, int requiredGold, int rewardGold, int gotGold, bool complete)
        : base(category, rewardGold, complete)
    {
        this.m_requiredGold = requiredGold;
        this.m_gotGold = gotGold;
        this.Init();
    }

    public GoldenPestMission(Dictionary<string, object> dict)
        : base(dict)
    {
        object value = null;
        if (dict.TryGetValue("m_requiredGold", out value))
        {
            this.m_requiredGold = Convert.ToInt32(value);
        }
        if (dict.TryGetValue("m_gotGold", out value))
        {
            this.m_gotGold = Convert.ToInt32(value);
        }
        this.Init();
    }

    public override string GetProgress()
    {
        return string.Format("{0} / {1}", this.m_gotGold, this.m_requiredGold);
    }

    public override Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        base.AddCommonDictionary(dictionary);
        dictionary.Add("m_requiredGold", this.m_requiredGold);
        dictionary.Add("m_gotGold", this.m_gotGold);
        return dictionary;
    }

    public void Init()
    {
        if (!base.Complete)
        {
            FairieManager.Instance.GoldFromPest += GotPestGold;
        }
    }

    public void GotPestGold(double amount)
    {
        // The cast drops the fraction of each event, so amounts of 1.7 and 0.6 add up to 1, not 2.
        this.m_gotGold += (int)amount;
        if (this.m_gotGold >= this.m_requiredGold)
        {
            // Detaches the handler so later pest gold no longer counts toward this finished
            // mission.
            FairieManager.Instance.GoldFromPest -= GotPestGold;
            base.SetCompleted();
        }
    }

    public override string GetDescription()
    {
        string localizedText = LocalizationManager.Instance.GetLocalizedText("Golden_Pest_Desc", "Get {0} Gold from Pests");
        return string.Format(localizedText, this.m_requiredGold);
    }

    public override string GetTitle()
    {
        return "Golden_Pest_Name";
    }
}
