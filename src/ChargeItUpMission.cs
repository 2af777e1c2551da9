/*
 * Tracks a mission to land a given multiplier on the supercharger a set number of times, driven by
 * AdBoostManager's ChoseZone event, which passes the chosen level. New missions take their target,
 * multiplier and reward directly. Saved missions are restored from a dictionary using the keys
 * ToDictionary writes, and missing keys stay at 0. Init subscribes only while the mission is
 * incomplete, and the handler unsubscribes once the target is reached.
 */
using System.Collections.Generic;
using System;
public class ChargeItUpMission : Mission
{
    private int m_timesToGet;
    private int m_progress;
    private int m_multiplierToGet;

    public ChargeItUpMission(MissionType.MissionCategory category, int multiplierToGet, int timesToGet, int reward, int progress, bool complete)
        : base(category, reward, complete)
    {
        this.m_timesToGet = timesToGet;
        this.m_multiplierToGet = multiplierToGet;
        this.m_progress = progress;
        this.Init();
    }

    public ChargeItUpMission(Dictionary<string, object> dict)
        : base(dict)
    {
        object value = null;
        if (dict.TryGetValue("m_timesToGet", out value))
        {
            this.m_timesToGet = Convert.ToInt32(value);
        }
        if (dict.TryGetValue("m_progress", out value))
        {
            this.m_progress = Convert.ToInt32(value);
        }
        if (dict.TryGetValue("m_multiplierToGet", out value))
        {
            this.m_multiplierToGet = Convert.ToInt32(value);
        }
        this.Init();
    }

    public override string GetProgress()
    {
        return string.Format("{0} / {1}", this.m_progress, this.m_timesToGet);
    }

    public override Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        base.AddCommonDictionary(dictionary);
        dictionary.Add("m_timesToGet", this.m_timesToGet);
        dictionary.Add("m_progress", this.m_progress);
        dictionary.Add("m_multiplierToGet", this.m_multiplierToGet);
        return dictionary;
    }

    private void Init()
    {
        if (!base.Complete)
        {
            AdBoostManager.Instance.ChoseZone += GotMultiplier;
        }
    }

    /// <summary>
    /// Only an exact match counts: with m_multiplierToGet at 4, a level of 3 is ignored and a 4
    /// raises progress by one.
    /// </summary>
    private void GotMultiplier(int level)
    {
        if (level == this.m_multiplierToGet)
        {
            this.m_progress++;
            if (this.m_progress >= this.m_timesToGet)
            {
                base.SetCompleted();
                AdBoostManager.Instance.ChoseZone -= GotMultiplier;
            }
        }
    }

    public override string GetDescription()
    {
        // A single-shot mission names the multiplier. A repeated one fills the count into text
        // that already says 4x, because ChargeItUpType always uses 4x for repeated missions.
        if (this.m_timesToGet == 1)
        {
            string onceFormat = LocalizationManager.Instance.GetLocalizedText("Charge_it_Up!_Desc", "Get {0}x on the Supercharger");
            return string.Format(onceFormat, this.m_multiplierToGet);
        }
        string timesFormat = LocalizationManager.Instance.GetLocalizedText("Four_Times_the_Fun!_Desc", "Get a 4x Supercharger{0} times");
        return string.Format(timesFormat, this.m_timesToGet);
    }

    public override string GetTitle()
    {
        // The title key follows the same one-time versus repeated split as the description.
        if (this.m_timesToGet == 1)
        {
            return "Charge_it_Up!_Name";
        }
        return "Four_Times_the_Fun!_Name";
    }
}
