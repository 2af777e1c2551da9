/*
 * Sets a human target at 1, 1.2 or 1.5 times InvestorManager.MaximumHumans and offers it for 1
 * gold only if the current gain on restart is still below that target. For example, a maximum of
 * 1000 with 1.2 gives 1200, which is offered while the gain is under 1200.
 */
using System;
using UnityEngine;

public class HumanitarianType : MissionType
{
    public HumanitarianType(MissionManager manager, MissionType.MissionCategory category)
        : base(manager, category)
    {
    }

    public override Mission CanHave()
    {
        double[] multipliers = new double[3] { 1.0, 1.2, 1.5 };
        int choice = UnityEngine.Random.Range(0, multipliers.Length);
        double multiplier = multipliers[choice];
        double humansToGet = InvestorManager.Instance.MaximumHumans * multiplier;
        if (humansToGet > InvestorManager.Instance.InvestorsGainedOnRestart)
        {
            return new HumanitarianMission(base.Category, 1, humansToGet, false);
        }
        return null;
    }
}
