using UnityEngine;
/// <summary>
/// Offers Supercharger missions once the pressure gauge tutorial is complete.
/// </summary>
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
        // A coin flip picks between two shapes. The first is a 4x zone hit several times; the
        // second is a 3x or 4x zone hit once.
        bool flag = UnityEngine.Random.Range(0, 2) != 0;
        int multiplierToGet;
        int num;
        int num2;
        if (flag)
        {
            // Paired by index: 2 times pays 1, 3 times pays 1, 4 times pays 2.
            int[] array = new int[3] { 1, 1, 2 };
            int[] array2 = new int[3] { 2, 3, 4 };
            int num3 = UnityEngine.Random.Range(0, array2.Length);
            num = array2[num3];
            num2 = array[num3];
            multiplierToGet = 4;
        }
        else
        {
            // Paired by index: 3x pays 1 gold, 4x pays 2 gold, always needed once.
            int[] array3 = new int[2] { 3, 4 };
            int[] array4 = new int[2] { 1, 2 };
            int num4 = UnityEngine.Random.Range(0, array3.Length);
            num2 = array4[num4];
            num = 1;
            multiplierToGet = array3[num4];
        }
        return new ChargeItUpMission(base.Category, multiplierToGet, num, num2, 0, false);
    }
}
