/*
 * Completes outright when a room is bought with exactly the configured PurchaseMultiplier. Any
 * other multiplier reports nothing.
 */
using UnityEngine;

namespace Achievements
{
    public class AchievementUnlockRoomWithPurchaseMultiplier : AchievementData
    {
        public int PurchaseMultiplier;

        public AchievementUnlockRoomWithPurchaseMultiplier()
        {
            Type = AchievementType.UnlockRoomWithPurchaseMultiplier;
        }

        public override bool CheckProgress(AchievementManager manager, object parameter, out float progress)
        {
            progress = 0.0f;

            // The parameter is the boxed int that OnRoomBought forwards, so the unboxing cast
            // expects an int.
            int m = (int) parameter;

            if (m == PurchaseMultiplier)
            {
                progress = 1.0f;

                Complete = true;

                return true;
            }

            // No match leaves progress at 0 and returns false, so the manager skips reporting.
            return false;
        }
    }
}
