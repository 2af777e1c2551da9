using UnityEngine;
/// <summary>
/// Offers missions to gain Roomies, sometimes requiring duplicates, once at least one unique Roomie
/// exists.
/// </summary>
public class MovingInType : MissionType
{
    public MovingInType(MissionManager manager, MissionType.MissionCategory category)
        : base(manager, category)
    {
    }

    public override Mission CanHave()
    {
        int unique;
        int total;
        OddballManager.Instance.GetUniqueOddballCount(out unique, out total);
        if (unique <= 0)
        {
            return null;
        }
        bool mustBeDuplicate = false;
        // A coin flip decides whether only duplicates count.
        int coinFlip = UnityEngine.Random.Range(0, 2);
        if (coinFlip > 0)
        {
            mustBeDuplicate = true;
        }
        int[] toGetChoices = new int[5] { 1, 2, 3, 4, 5 };
        int[] rewardChoices = new int[6] { 1, 1, 1, 2, 2, 2 };
        // The index covers only the first five entries of rewardChoices, so a count of 1–3 pays 1 gold
        // and 4–5 pays 2.
        int choice = UnityEngine.Random.Range(0, toGetChoices.Length);
        return new MovingInMission(base.Category, toGetChoices[choice], mustBeDuplicate, 0, rewardChoices[choice], false);
    }
}
