/*
 * Tracks a mission to hold a set number of current mutants, read from
 * InvestorManager.CurrentInvestorTotal whenever the total-changed event fires. The reward is fixed
 * at 2 gold for new missions, and saved missions restore the target from the dictionary. Only the
 * current total matters, so no running count is kept. The mission completes the first time the
 * total is at or above the target, then unsubscribes.
 */
using System.Collections.Generic;
using System;
public class HighConversionMission : Mission
{
    private double m_mutantsToGet;

    public HighConversionMission(MissionType.MissionCategory category, double mutantsToGet, bool complete)
        : base(category, 2, complete)
    {
        this.m_mutantsToGet = mutantsToGet;
        this.Init();
    }

    public HighConversionMission(Dictionary<string, object> dict)
        : base(dict)
    {
        object value = null;
        if (dict.TryGetValue("m_mutantsToGet", out value))
        {
            this.m_mutantsToGet = Convert.ToDouble(value);
        }
        this.Init();
    }

    public override Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        base.AddCommonDictionary(dictionary);
        dictionary.Add("m_mutantsToGet", this.m_mutantsToGet);
        return dictionary;
    }

    private void Init()
    {
        if (!base.Complete)
        {
            InvestorManager.Instance.OnCurrentInvestorTotalChanged += OnMutantsChanged;
        }
    }

    public override string GetProgress()
    {
        // The target is met in one step, so the progress is done or not.
        return base.Complete ? "1 / 1" : "0 / 1";
    }

    public void OnMutantsChanged()
    {
        // The total is read fresh on each event, so a drop below the target before the next event
        // simply leaves the mission open.
        double currentInvestorTotal = InvestorManager.Instance.CurrentInvestorTotal;
        if (currentInvestorTotal >= this.m_mutantsToGet)
        {
            InvestorManager.Instance.OnCurrentInvestorTotalChanged -= OnMutantsChanged;
            base.SetCompleted();
        }
    }

    public override string GetDescription()
    {
        string localizedText = LocalizationManager.Instance.GetLocalizedText("High_Conversion_Desc", "Get {0} current Mutants");
        // The shared helper formats the double target for the placeholder.
        string arg = ClickerHelpers.PrettyPrintDoubleStripZeroes(this.m_mutantsToGet, 0, false);
        return string.Format(localizedText, arg);
    }

    public override string GetTitle()
    {
        return "High_Conversion_Name";
    }
}
