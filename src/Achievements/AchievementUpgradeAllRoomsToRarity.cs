/*
 * Reports progress for the all-rooms rarity achievement. Progress is set to a constant 0, so the
 * completion test below does not pass. Returning true still makes the manager report 0% on each
 * room state change.
 */
using Achievements;
using ClickerConstants;
using UnityEngine;


namespace Achievements
{
    public class AchievementUpgradeAllRoomsToRarity : AchievementData
    {
        public Rarity Rarity;

        public AchievementUpgradeAllRoomsToRarity()
        {
            Type = AchievementType.UpgradeAllRoomsToRarity;
        }

        public override bool CheckProgress(AchievementManager manager, object parameter, out float progress)
        {
            progress = 0.0f;

            if (progress >= 1.0f)
            {
                Complete = true;
            }

            return true;
        }
    }
}
