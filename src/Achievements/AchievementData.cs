/*
 * Defines the abstract ScriptableObject base that every achievement asset derives from, plus the
 * creatures-squashed achievement. Each subclass stamps its AchievementType in its constructor so
 * AchievementManager can pick the assets matching an event. CheckProgress computes a completion
 * fraction and sets Complete once the fraction reaches 1.
 */
using UnityEngine;

namespace Achievements
{
    public class AchievementCreaturesSquashed : AchievementData
    {
        public int TargetNumCreaturesSquashed;

        public AchievementCreaturesSquashed()
        {
            Type = AchievementType.CreaturesSquashed;
        }

        public override bool CheckProgress(AchievementManager manager, object parameter, out float progress)
        {
            // Both sides are cast to float so the division is not integer division: 25 squashed of
            // 50 gives 0.5 rather than 0.
            progress = (float)manager.NumCreaturesSquashed / (float)TargetNumCreaturesSquashed;

            if (progress >= 1.0f)
            {
                Complete = true;
            }

            // Returns true on every call, so the manager reports the current percentage each time
            // a creature is squashed.
            return true;
        }


    }

    public abstract class AchievementData : ScriptableObject
    {
        public enum AchievementType
        {
            UpgradeAllRoomsToRarity,
            UpgradeOneRoomToRarity,
            UnlockRoomWithPurchaseMultiplier,
            InvestorCount,
            LifetimeEarnings,
            LifetimeResets,
            CreaturesSquashed,
        }
        
        public string           AchievementID;
        public AchievementType  Type { get; protected set; }

        /// <summary>
        /// Is this achievement completed
        /// </summary>
        public bool Complete { get; protected set; }

        public abstract bool CheckProgress(AchievementManager manager, object parameter, out float progress);
    }
}
