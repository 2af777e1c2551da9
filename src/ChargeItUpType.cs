/*
 * Builds a supercharger mission once the UsePressureGauge tutorial is done. A coin flip chooses
 * between a repeated 4x goal and a single-shot 3x or 4x goal.
 */
using UnityEngine;
public class ChargeItUpType : MissionType
{
    public ChargeItUpType(MissionManager manager, MissionType.MissionCategory category)
        : base(manager, category)
    {
    }

    public override Mission CanHave()
    {
        if (!TutorialManager.Instance.IsComplete(Tutorial.TutorialType.UsePressureGauge))
        {
            return null;
        }
        // Range(0, 2) yields 0 or 1, so each branch has even odds.
        bool manyTimes = UnityEngine.Random.Range(0, 2) != 0;
        int multiplierToGet;
        int timesToGet;
        int reward;
        if (manyTimes)
        {
            int[] rewardChoices = new int[3] { 1, 1, 2 };
            int[] timesChoices = new int[3] { 2, 3, 4 };
            // One shared index keeps count and reward paired: 2 or 3 times pays 1 gold, and 4
            // times pays 2.
            int choice = UnityEngine.Random.Range(0, timesChoices.Length);
            timesToGet = timesChoices[choice];
            reward = rewardChoices[choice];
            multiplierToGet = 4;
        }
        else
        {
            int[] multiplierChoices = new int[2] { 3, 4 };
            int[] multiplierRewardChoices = new int[2] { 1, 2 };
            // A single 3x pays 1 gold and a single 4x pays 2.
            int multiplierChoice = UnityEngine.Random.Range(0, multiplierChoices.Length);
            reward = multiplierRewardChoices[multiplierChoice];
            timesToGet = 1;
            multiplierToGet = multiplierChoices[multiplierChoice];
        }
        return new ChargeItUpMission(base.Category, multiplierToGet, timesToGet, reward, 0, false);
    }
}
