/*
 * Tracks a mission to reach a number of humans gained on restart, checked against
 * InvestorManager.InvestorsGainedOnRestart each time the humans-changed event fires. It keeps no
 * count of its own: the first time the value reaches the target, the handler unsubscribes and
 * completes the mission. New missions take the reward and target directly. Saved missions restore
 * the target from the key that ToDictionary writes.
 */
using System.Collections.Generic;
using System;
public class HumanitarianMission : Mission
{
    private double m_humansToGet;

    public HumanitarianMission(MissionType.MissionCategory category, int gold, double humansToGet, bool complete)
        : base(category, gold, complete)
    {
        this.m_humansToGet = humansToGet;
        this.Init();
    }

    public HumanitarianMission(Dictionary<string, object> dict)
        : base(dict)
    {
        object value = null;
        if (dict.TryGetValue("m_humansToGet", out value))
        {
            // Read as a double because targets scaled by 1.2 or 1.5 can be fractional; a missing
            // key leaves the target at 0.
            this.m_humansToGet = Convert.ToDouble(value);
        }
        this.Init();
    }

    public override Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        base.AddCommonDictionary(dictionary);
        dictionary.Add("m_humansToGet", this.m_humansToGet);
        return dictionary;
    }

    private void Init()
    {
        if (!base.Complete)
        {
            InvestorManager.Instance.OnHumansChanged += OnHumansChanged;
        }
    }

    private void OnHumansChanged()
    {
        double investorsGainedOnRestart = InvestorManager.Instance.InvestorsGainedOnRestart;
        if (investorsGainedOnRestart >= this.m_humansToGet)
        {
            InvestorManager.Instance.OnHumansChanged -= OnHumansChanged;
            base.SetCompleted();
        }
    }

    public override string GetProgress()
    {
        // The target is met in one step, so the progress is done or not.
        return base.Complete ? "1 / 1" : "0 / 1";
    }

    public override string GetDescription()
    {
        string localizedText = LocalizationManager.Instance.GetLocalizedText("Humanitarian_Desc", "Get {0} Humans before destroying the world");
        string arg = ClickerHelpers.PrettyPrintDoubleStripZeroes(this.m_humansToGet, 0, false);
        // HumanitarianType can build a fractional target, such as 1.2 × 1005 = 1206, and the
        // shared helper formats it for display.
        return string.Format(localizedText, arg);
    }

    public override string GetTitle()
    {
        return "Humanitarian_Name";
    }
}
