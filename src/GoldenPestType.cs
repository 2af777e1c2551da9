/*
 * Once the Presents1 tutorial is done, offers a pest-gold mission with a target of 2, 3 or 4 gold.
 * A target of 2 or 3 pays 1 and a target of 4 pays 2; before the tutorial it returns null.
 */
using UnityEngine;
public class GoldenPestType : MissionType
{
    public GoldenPestType(MissionManager manager, MissionType.MissionCategory category)
        : base(manager, category)
    {
    }

    public override Mission CanHave()
    {
        if (!TutorialManager.Instance.IsComplete(Tutorial.TutorialType.Presents1))
        {
            return null;
        }
        int[] requiredGoldChoices = new int[3] { 2, 3, 4 };
        int[] rewardChoices = new int[3] { 1, 1, 2 };
        int choice = UnityEngine.Random.Range(0, requiredGoldChoices.Length);
        return new GoldenPestMission(base.Category, requiredGoldChoices[choice], rewardChoices[choice], 0, false);
    }
}
