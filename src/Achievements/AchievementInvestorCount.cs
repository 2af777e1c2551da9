/*
 * Measures progress toward TargetInvestorCount using InvestorManager's current total, marking the
 * achievement complete once the ratio reaches 1. It returns true on every call, so the manager
 * reports each change.
 */
using UnityEngine;

namespace Achievements
{
    public class AchievementInvestorCount : AchievementData
    {
        public double TargetInvestorCount;

        public AchievementInvestorCount()
        {
            Type = AchievementType.InvestorCount;
        }

        public override bool CheckProgress(AchievementManager manager, object parameter, out float progress)
        {
            double p = InvestorManager.Instance.CurrentInvestorTotal / TargetInvestorCount;

            // The double ratio is narrowed to float. For example, 1500 of 1000 gives 1.5, which
            // completes the achievement, and the manager then clamps the report to 100.
            progress = (float)p;

            if (progress >= 1.0f)
            {
                Complete = true;
            }

            return true;
        }
    }
}
