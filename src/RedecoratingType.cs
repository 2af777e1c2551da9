using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Offers redecorating missions for a generator slot owned in at least two locations.
/// </summary>
public class RedecoratingType : MissionType
{
    public RedecoratingType(MissionManager manager, MissionType.MissionCategory category)
        : base(manager, category)
    {
    }

    private List<int> GetPossibleMissions()
    {
        List<int> list = new List<int>();
        // Index k counts how many of the 6 locations have ever bought the generator in slot k.
        int[] array = new int[10];
        for (int i = 0; i < 10; i++)
        {
            array[i] = 0;
        }
        CurrencyGeneratorManager instance = CurrencyGeneratorManager.Instance;
        for (int j = 0; j < 6; j++)
        {
            for (int k = 0; k < 10; k++)
            {
                CurrencyGenerator generator = instance.GetGenerator(j, k);
                if (generator != null && generator.EverPurchased)
                {
                    array[k]++;
                }
            }
        }
        for (int l = 0; l < 10; l++)
        {
            // Only slots bought in two or more locations qualify.
            if (array[l] >= 2)
            {
                list.Add(l);
            }
        }
        return list;
    }

    /// <summary>
    /// Returns the highest location ever bought plus one, or 0 if none. Unlike the other types,
    /// this scan includes list 0.
    /// </summary>
    private int GetHighestUnlockedLocation()
    {
        int result = 0;
        for (int i = 0; i < 6; i++)
        {
            CurrencyGeneratorList generatorList = CurrencyGeneratorManager.Instance.GetGeneratorList(i);
            if (generatorList != null && generatorList.EverPurchased)
            {
                result = i + 1;
            }
        }
        return result;
    }

    public override Mission CanHave()
    {
        List<int> possibleMissions = GetPossibleMissions();
        if (possibleMissions.Count > 0)
        {
            // Paired by index: 200 or 400 pay 1 gold, and 600 pays 2.
            int[] array = new int[3] { 1, 1, 2 };
            int[] array2 = new int[3] { 200, 400, 600 };
            int num = UnityEngine.Random.Range(0, array.Length);
            int sectorIndex = possibleMissions.GetRandom();
            int highestUnlockedLocation = GetHighestUnlockedLocation();
            // Scales with the number of locations past the first. For example, a highest location
            // of 3 with 400 gives 800.
            int timesToRedecorate = array2[num] * (1 * (highestUnlockedLocation - 1));
            // Only location 0 unlocked gives a factor of 0, so no mission is offered.
            if (timesToRedecorate <= 0)
            {
                return null;
            }
            return new RedecoratingMission(base.Category, timesToRedecorate, 0, array[num], sectorIndex, false);
        }
        return null;
    }
}
