using UnityEngine;
/// <summary>
/// Offers a mission to stop incidents once the UnlockSpace tutorial is done.
/// </summary>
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
        int[] array = new int[5] { 1, 2, 5, 10, 20 };
        // Paired reward by index: 1, 2 or 5 incidents pay 1 gold, and 10 or 20 pay 2.
        int[] array2 = new int[5] { 1, 1, 1, 2, 2 };
        int num = UnityEngine.Random.Range(0, array.Length);
        int got = array2[num];
        // The value named got fills the reward slot of IncidentalMission, and progress starts at
        // 0.
        return new IncidentalMission(base.Category, array[num], 0, got, false);
    }
}
