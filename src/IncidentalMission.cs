/*
 * Tracks a mission to end a set number of incidents, counting every OnIncidentEnded event from the
 * IncidentsManager singleton. New missions take the target, starting count and reward. Saved
 * missions come back from a dictionary using the keys ToDictionary writes, and missing values stay
 * at 0. Init subscribes only while the mission is incomplete, and the handler unsubscribes once
 * the count reaches the target.
 */
using System.Collections.Generic;
using System;
public class IncidentalMission : Mission
{
    private int m_toGet;
    private int m_got;

    public IncidentalMission(MissionType.MissionCategory category, int toGet, int got, int reward, bool complete)
        : base(category, reward, complete)
    {
        this.m_toGet = toGet;
        this.m_got = got;
        this.Init();
    }

    public IncidentalMission(Dictionary<string, object> dict)
        : base(dict)
    {
        object value = null;
        if (dict.TryGetValue("m_toGet", out value))
        {
            this.m_toGet = Convert.ToInt32(value);
        }
        if (dict.TryGetValue("m_got", out value))
        {
            this.m_got = Convert.ToInt32(value);
        }
        this.Init();
    }

    public override Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        base.AddCommonDictionary(dictionary);
        dictionary.Add("m_toGet", this.m_toGet);
        dictionary.Add("m_got", this.m_got);
        return dictionary;
    }

    public override string GetProgress()
    {
        return string.Format("{0} / {1}", this.m_got, this.m_toGet);
    }

    private void Init()
    {
        if (!base.Complete)
        {
            SingletonInstance<IncidentsManager>.Instance.OnIncidentEnded += IncidentEnded;
        }
    }

    /// <summary>
    /// The incident, prize and text are ignored, so each call counts as one whatever the incident
    /// was.
    /// </summary>
    private void IncidentEnded(Incident incident, ClickerConstants.Prize prize, string prizeText)
    {
        this.m_got++;
        if (this.m_got >= this.m_toGet)
        {
            base.SetCompleted();
            SingletonInstance<IncidentsManager>.Instance.OnIncidentEnded -= IncidentEnded;
        }
    }

    public override string GetDescription()
    {
        // Targets above 1 fill the count into the plural text; a target of 1 uses the
        // single-incident text, which has no placeholder.
        if (this.m_toGet > 1)
        {
            string localizedText = LocalizationManager.Instance.GetLocalizedText("Incidental_2_Desc", "Stop {0} Incidents");
            localizedText = string.Format(localizedText, this.m_toGet);
            return localizedText;
        }
        return LocalizationManager.Instance.GetLocalizedText("Incidental_3_Desc", "Stop an Incident");
    }

    public override string GetTitle()
    {
        // Both branches fall back to the same English title; only the key differs.
        if (this.m_toGet > 1)
        {
            return LocalizationManager.Instance.GetLocalizedText("Incidental_2_Name", "Incidental");
        }
        return LocalizationManager.Instance.GetLocalizedText("Incidental_3_Name", "Incidental");
    }
}
