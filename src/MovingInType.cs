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
        int num;
        int num2;
        OddballManager.Instance.GetUniqueOddballCount(out num, out num2);
        if (num <= 0)
        {
            return null;
        }
        bool mustBeDuplicate = false;
        // A coin flip decides whether only duplicates count.
        int num3 = UnityEngine.Random.Range(0, 2);
        if (num3 > 0)
        {
            mustBeDuplicate = true;
        }
        int[] array = new int[5] { 1, 2, 3, 4, 5 };
        int[] array2 = new int[6] { 1, 1, 1, 2, 2, 2 };
        // The index covers only the first five entries of array2, so a count of 1–3 pays 1 gold
        // and 4–5 pays 2.
        int num4 = UnityEngine.Random.Range(0, array.Length);
        return new MovingInMission(base.Category, array[num4], mustBeDuplicate, 0, array2[num4], false);
    }
}
