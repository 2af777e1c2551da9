/*
 * Tracks a mission to gain a set number of Roomies from OddballManager's OnOddballGatched event,
 * optionally counting only duplicates. New missions take the target, duplicate rule, starting
 * count and reward. Saved missions restore these from a dictionary using the keys ToDictionary
 * writes, and missing values stay at 0 or false. Init subscribes only while the mission is
 * incomplete, and the handler unsubscribes once the count reaches the target.
 */
using System.Collections.Generic;
using System;
public class MovingInMission : Mission
{
    private int m_toGet;
    /// <summary>
    /// When true, only events flagged as duplicates advance m_got.
    /// </summary>
    private bool m_mustBeDuplicate;
    private int m_got;

    public MovingInMission(MissionType.MissionCategory category, int toGet, bool mustBeDuplicate, int got, int reward, bool complete)
        : base(category, reward, complete)
    {
        this.m_toGet = toGet;
        this.m_mustBeDuplicate = mustBeDuplicate;
        this.m_got = got;
        this.Init();
    }

    public MovingInMission(Dictionary<string, object> dict)
        : base(dict)
    {
        object value = null;
        if (dict.TryGetValue("m_toGet", out value))
        {
            this.m_toGet = Convert.ToInt32(value);
        }
        if (dict.TryGetValue("m_mustBeDuplicate", out value))
        {
            // The flag is saved as a bool and read back with Convert.ToBoolean.
            this.m_mustBeDuplicate = Convert.ToBoolean(value);
        }
        if (dict.TryGetValue("m_got", out value))
        {
            this.m_got = Convert.ToInt32(value);
        }
        this.Init();
    }

    public override string GetProgress()
    {
        return string.Format("{0} / {1}", this.m_got, this.m_toGet);
    }

    public override Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        base.AddCommonDictionary(dictionary);
        dictionary.Add("m_toGet", this.m_toGet);
        dictionary.Add("m_mustBeDuplicate", this.m_mustBeDuplicate);
        dictionary.Add("m_got", this.m_got);
        return dictionary;
    }

    private void Init()
    {
        if (!base.Complete)
        {
            OddballManager.Instance.OnOddballGatched += OnOddballAdded;
        }
    }

    /// <summary>
    /// With m_mustBeDuplicate true, a non-duplicate leaves m_got unchanged; otherwise every event
    /// adds one. The completion test runs on each call either way, so a restored count already at
    /// the target completes on the next event, even a non-counting one.
    /// </summary>
    public void OnOddballAdded(bool isDuplicate)
    {
        if (this.m_mustBeDuplicate)
        {
            if (isDuplicate)
            {
                this.m_got++;
            }
        }
        else
        {
            this.m_got++;
        }
        if (this.m_got >= this.m_toGet)
        {
            base.SetCompleted();
            OddballManager.Instance.OnOddballGatched -= OnOddballAdded;
        }
    }

    public override string GetDescription()
    {
        // There are four texts, split by duplicate or not and by target. A target of 1 or less
        // uses text with no placeholder; a larger target fills in the count, so 3 duplicates gives
        // the plural duplicate text with 3.
        if (this.m_mustBeDuplicate)
        {
            if (this.m_toGet <= 1)
            {
                return LocalizationManager.Instance.GetLocalizedText("Roomie_Duplicate_2_Desc", "Get a duplicate Roomie");
            }
            string duplicateFormat = LocalizationManager.Instance.GetLocalizedText("Roomie_Duplicate_1_Desc", "Get {0} duplicate Roomies");
            return string.Format(duplicateFormat, this.m_toGet);
        }
        if (this.m_toGet <= 1)
        {
            return LocalizationManager.Instance.GetLocalizedText("Moving_in!_2_Desc", "Get a Roomie");
        }
        string format = LocalizationManager.Instance.GetLocalizedText("Moving_in!_1_Desc", "Get {0} Roomies");
        return string.Format(format, this.m_toGet);
    }

    public override string GetTitle()
    {
        // Titles follow the same split, though each pair of keys shares one English fallback.
        if (this.m_mustBeDuplicate)
        {
            if (this.m_toGet > 1)
            {
                return LocalizationManager.Instance.GetLocalizedText("Roomie_Duplicate_1_Name", "Roomie Duplicate");
            }
            return LocalizationManager.Instance.GetLocalizedText("Roomie_Duplicate_2_Name", "Roomie Duplicate");
        }
        if (this.m_toGet > 1)
        {
            return LocalizationManager.Instance.GetLocalizedText("Moving_in!_1_Name", "Moving in!");
        }
        return LocalizationManager.Instance.GetLocalizedText("Moving_in!_2_Name", "Moving in!");
    }
}
