/*
 * Measures progress toward TargetLifetimeEarnings using the game controller's lifetime earnings,
 * setting Complete when the ratio reaches 1. It returns true on every call, so the manager reports
 * the percentage whenever it checks.
 */
using UnityEngine;

namespace Achievements
{
    public class AchievementLifetimeEarnings : AchievementData
    {
        public double TargetLifetimeEarnings;

        public AchievementLifetimeEarnings()
        {
            Type = AchievementType.LifetimeEarnings;
        }

        public override bool CheckProgress(AchievementManager manager, object parameter, out float progress)
        {
            // The ratio is computed in double and only cast to float afterwards. Large earnings
            // totals are therefore divided at full precision.
            double p = ClickerGameController.Instance.LifeTimeEarnings / TargetLifetimeEarnings;

            progress = (float)p;

            if (progress >= 1.0f)
            {
                Complete = true;
            }

            return true;
        }
    }
}
