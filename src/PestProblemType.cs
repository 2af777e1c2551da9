/*
 * Builds a general pest mission whose size grows with the number of generator lists 1 to 5 ever
 * purchased. It also holds the pest type names that PestProblemMission matches against and tells
 * its kinds apart by.
 */
using System;
using UnityEngine;
public class PestProblemType : MissionType
{
    /// <summary>
    /// The values mirror the indices of pestTypes.
    /// </summary>
    public enum PestType
    {
        ANY = 0,
        RAT = 1,
        VULTURE = 2,
        ROACH = 3
    }

    public static readonly string[] pestTypes = new string[4] { "any", "char_present_rat", "char_present_vulture", "char_present_cockroach" };

    public PestProblemType(MissionManager manager, MissionType.MissionCategory category)
        : base(manager, category)
    {
    }

    public override Mission CanHave()
    {
        int listsBought = 0;
        for (int i = 1; i < 6; i++)
        {
            CurrencyGeneratorList generatorList = CurrencyGeneratorManager.Instance.GetGeneratorList(i);
            if (generatorList != null && generatorList.EverPurchased)
            {
                listsBought++;
            }
        }
        // A count of 0 would index rewardChoices[-1], so it returns early.
        if (listsBought <= 0)
        {
            return null;
        }
        int[] rewardChoices = new int[5] { 1, 1, 2, 2, 3 };
        // listsBought runs from 1 to 5 here; with 3 lists the reward is 2 gold and the target 150
        // pests.
        int reward = rewardChoices[listsBought - 1];
        int amountRequired = listsBought * 50;
        // Index 0 ("any") is also a possible draw; it gives a general pest problem rather than a
        // single-type one.
        string pestType = pestTypes[UnityEngine.Random.Range(0, pestTypes.Length)];
        return new PestProblemMission(base.Category, pestType, amountRequired, 0, reward, false, -1);
    }
}
