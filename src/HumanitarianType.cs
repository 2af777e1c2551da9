using System;
using UnityEngine;

/// <summary>
/// Offers a mission to exceed the Humans that would be gained on restart, scaled from the maximum.
/// </summary>
public class HumanitarianType : MissionType
{
    public HumanitarianType(MissionManager manager, MissionType.MissionCategory category)
        : base(manager, category)
    {
    }

    public override Mission CanHave()
    {
        // Multiplier choices: 1.0, 1.2 or 1.5, each equally likely, because Random.Range with ints
        // excludes the upper bound.
        double[] array = new double[3] { 1.0, 1.2, 1.5 };
        int num = UnityEngine.Random.Range(0, array.Length);
        double num2 = array[num];
        // For example, a maximum of 1000 with 1.2 gives a target of 1200.
        double num3 = InvestorManager.Instance.MaximumHumans * num2;
        // Offered only when the target is still above what a restart would give now, so it cannot
        // be complete the moment it is created.
        if (num3 > InvestorManager.Instance.InvestorsGainedOnRestart)
        {
            return new HumanitarianMission(base.Category, 1, num3, false);
        }
        return null;
    }
}
