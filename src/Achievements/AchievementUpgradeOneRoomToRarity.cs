/*
 * Reports nothing for the one-room rarity achievement. CheckProgress sets progress to 0 and
 * returns false, so the manager skips it. The Rarity field is not read here.
 */
using Achievements;
using ClickerConstants;
using UnityEngine;


namespace Achievements
{
    public class AchievementUpgradeOneRoomToRarity : AchievementData
    {
        public Rarity Rarity;

        public AchievementUpgradeOneRoomToRarity()
        {
            Type = AchievementType.UpgradeOneRoomToRarity;
        }

        public override bool CheckProgress(AchievementManager manager, object parameter, out float progress)
        {
            progress = 0.0f;

            return false;
        }
    }
}
