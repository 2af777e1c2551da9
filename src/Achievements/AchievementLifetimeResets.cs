/*
 * Measures progress toward TargetLifetimeResets using the game controller's lifetime reset count,
 * setting Complete at a ratio of 1 or more. It returns true on every call, so each check is
 * reported.
 */
using UnityEngine;

namespace Achievements
{
    public class AchievementLifetimeResets : AchievementData
    {
        public int TargetLifetimeResets;

        public AchievementLifetimeResets()
        {
            Type = AchievementType.LifetimeResets;
        }

        public override bool CheckProgress(AchievementManager manager, object parameter, out float progress)
        {
            // Both counts are cast to float first: 3 resets of 5 gives 0.6, where integer division
            // would give 0.
            progress = (float) ClickerGameController.Instance.LifeTimeResets / (float) TargetLifetimeResets;

            if (progress >= 1.0f)
            {
                Complete = true;
            }

            return true;
        }
    }
}
