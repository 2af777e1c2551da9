/*
 * After the UnlockSpace tutorial, offers an incident mission with a target drawn from 1, 2, 5, 10
 * or 20. Targets up to 5 pay 1 gold, and 10 or 20 pay 2. Before that tutorial it returns null.
 */
using UnityEngine;
public class IncidentalType : MissionType
{
    public IncidentalType(MissionManager manager, MissionType.MissionCategory category)
        : base(manager, category)
    {
    }

    public override Mission CanHave()
    {
        if (!TutorialManager.Instance.IsComplete(Tutorial.TutorialType.UnlockSpace))
        {
            return null;
        }
        int[] toGetChoices = new int[5] { 1, 2, 5, 10, 20 };
        int[] rewardChoices = new int[5] { 1, 1, 1, 2, 2 };
        int choice = UnityEngine.Random.Range(0, toGetChoices.Length);
        int reward = rewardChoices[choice];
        // Progress starts at 0.
        return new IncidentalMission(base.Category, toGetChoices[choice], 0, reward, false);
    }
}
