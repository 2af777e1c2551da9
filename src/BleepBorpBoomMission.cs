/*
 * Tracks a mission to destroy a drone a set number of times, counted from FairieManager's
 * IviDroneDestroyed event. A mission is built either with explicit counts or from a saved
 * dictionary whose keys match the ones ToDictionary writes, and both paths end in Init. Init
 * subscribes only while the mission is incomplete. Each event raises the count, and reaching the
 * target completes the mission and unsubscribes, so later destructions change nothing.
 */
using System.Collections.Generic;
using System;
public class BleepBorpBoomMission : Mission
{
    private int m_timesToDestroy;
    private int m_timesDestroyed;

    public BleepBorpBoomMission(MissionType.MissionCategory category, int gold, int timesToDestroy, int timesDestroyed, bool complete)
        : base(category, gold, complete)
    {
        this.m_timesToDestroy = timesToDestroy;
        this.m_timesDestroyed = timesDestroyed;
        this.Init();
    }

    /// <summary>
    /// Restores a saved mission; a missing key leaves that count at 0, and Init runs only after
    /// both counts are read.
    /// </summary>
    public BleepBorpBoomMission(Dictionary<string, object> dict)
        : base(dict)
    {
        object value = null;
        if (dict.TryGetValue("m_timesToDestroy", out value))
        {
            this.m_timesToDestroy = Convert.ToInt32(value);
        }
        if (dict.TryGetValue("m_timesDestroyed", out value))
        {
            this.m_timesDestroyed = Convert.ToInt32(value);
        }
        this.Init();
    }

    public override string GetProgress()
    {
        return string.Format("{0} / {1}", this.m_timesDestroyed, this.m_timesToDestroy);
    }

    public override Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        base.AddCommonDictionary(dictionary);
        // These key names must match the ones the dictionary constructor reads, or a reload loses
        // the value.
        dictionary.Add("m_timesToDestroy", this.m_timesToDestroy);
        dictionary.Add("m_timesDestroyed", this.m_timesDestroyed);
        return dictionary;
    }

    private void Init()
    {
        if (!base.Complete)
        {
            FairieManager.Instance.IviDroneDestroyed += IviDroneDestroyed;
        }
    }

    private void IviDroneDestroyed()
    {
        this.m_timesDestroyed++;
        if (this.m_timesDestroyed >= this.m_timesToDestroy)
        {
            base.SetCompleted();
            FairieManager.Instance.IviDroneDestroyed -= IviDroneDestroyed;
        }
    }

    public override string GetDescription()
    {
        // A target above 1 fills the count into the localized plural text; a target of 1 returns
        // the key string as it is.
        if (this.m_timesToDestroy > 1)
        {
            string localizedText = LocalizationManager.Instance.GetLocalizedText("Bleep_Blorp_Boom!_2_Desc", "Destroy Bleep Blorp the Robot{0} times");
            return string.Format(localizedText, this.m_timesToDestroy);
        }
        return "Bleep_Blorp_Boom!_1_Desc";
    }

    public override string GetTitle()
    {
        if (this.m_timesToDestroy > 1)
        {
            return "Bleep_Blorp_Boom!_2";
        }
        return "Bleep_Blorp_Boom!_1";
    }
}
