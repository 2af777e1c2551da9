/*
 * Tracks a mission to buy a set number of mutant perks, counting each GotMutantPerk event from
 * InvestorManager. The reward is fixed at 1 gold for new missions. Saved missions restore their
 * counts from a dictionary whose keys match ToDictionary, and missing values stay at 0. Init
 * subscribes only while the mission is incomplete, and once the count reaches the target the
 * handler unsubscribes and completes the mission.
 */
using System.Collections.Generic;
using System;
public class MakeMineMutantsMission : Mission
{
    private int m_toGet;
    private int m_got;

    public MakeMineMutantsMission(MissionType.MissionCategory category, int toGet, int got, bool complete)
        : base(category, 1, complete)
    {
        this.m_got = got;
        this.m_toGet = toGet;
        this.Init();
    }

    public MakeMineMutantsMission(Dictionary<string, object> dict)
        : base(dict)
    {
        object value = null;
        if (dict.TryGetValue("m_got", out value))
        {
            this.m_got = Convert.ToInt32(value);
        }
        if (dict.TryGetValue("m_toGet", out value))
        {
            this.m_toGet = Convert.ToInt32(value);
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
        dictionary.Add("m_got", this.m_got);
        dictionary.Add("m_toGet", this.m_toGet);
        return dictionary;
    }

    private void Init()
    {
        if (!base.Complete)
        {
            InvestorManager.Instance.GotMutantPerk += OnMutantPurchase;
        }
    }

    private void OnMutantPurchase()
    {
        this.m_got++;
        if (this.m_got >= this.m_toGet)
        {
            // Detaching here means later perk purchases leave the finished count alone.
            InvestorManager.Instance.GotMutantPerk -= OnMutantPurchase;
            base.SetCompleted();
        }
    }

    public override string GetDescription()
    {
        // Both branches share one key and differ only in the English fallback; the count is
        // formatted into whichever text comes back.
        if (this.m_toGet > 1)
        {
            string localizedText = LocalizationManager.Instance.GetLocalizedText("Make_Mine_Mutants_Desc", "Purchase {0} Mutant Perks");
            return string.Format(localizedText, this.m_toGet);
        }
        string localizedText2 = LocalizationManager.Instance.GetLocalizedText("Make_Mine_Mutants_Desc", "Purchase a Mutant Perk");
        return string.Format(localizedText2, this.m_toGet);
    }

    public override string GetTitle()
    {
        return "Make_Mine_Mutants_Name";
    }
}
