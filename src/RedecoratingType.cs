/*
 * Offers a redecorating mission for a generator slot that was bought in at least two locations,
 * with a target that scales with the highest generator list ever purchased. GetPossibleMissions
 * collects the eligible slots and GetHighestUnlockedLocation finds the scale. CanHave returns null
 * if no slot qualifies or the scaled target is not positive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class RedecoratingType : MissionType
{
    public RedecoratingType(MissionManager manager, MissionType.MissionCategory category)
        : base(manager, category)
    {
    }

    private List<int> GetPossibleMissions()
    {
        List<int> possible = new List<int>();
        int[] timesBought = new int[10];
        for (int i = 0; i < 10; i++)
        {
            timesBought[i] = 0;
        }
        CurrencyGeneratorManager instance = CurrencyGeneratorManager.Instance;
        for (int j = 0; j < 6; j++)
        {
            for (int k = 0; k < 10; k++)
            {
                CurrencyGenerator generator = instance.GetGenerator(j, k);
                if (generator != null && generator.EverPurchased)
                {
                    // Tallies by slot index k across all six lists, so slot 3 bought in lists 0
                    // and 2 reaches 2 and qualifies.
                    timesBought[k]++;
                }
            }
        }
        for (int l = 0; l < 10; l++)
        {
            if (timesBought[l] >= 2)
            {
                possible.Add(l);
            }
        }
        return possible;
    }

    private int GetHighestUnlockedLocation()
    {
        int result = 0;
        for (int i = 0; i < 6; i++)
        {
            CurrencyGeneratorList generatorList = CurrencyGeneratorManager.Instance.GetGeneratorList(i);
            if (generatorList != null && generatorList.EverPurchased)
            {
                // This scan starts at list 0, so a player who has bought only list 0 gets 1.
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
            int[] rewardChoices = new int[3] { 1, 1, 2 };
            int[] timesChoices = new int[3] { 200, 400, 600 };
            int choice = UnityEngine.Random.Range(0, rewardChoices.Length);
            int sectorIndex = possibleMissions.GetRandom();
            int highestUnlockedLocation = GetHighestUnlockedLocation();
            // With highest location 3 and 400 chosen, the target is 400 × 2 = 800. A highest
            // location of 0 or 1 gives 0 or less, so nothing is offered.
            int timesToRedecorate = timesChoices[choice] * (1 * (highestUnlockedLocation - 1));
            if (timesToRedecorate <= 0)
            {
                return null;
            }
            return new RedecoratingMission(base.Category, timesToRedecorate, 0, rewardChoices[choice], sectorIndex, false);
        }
        return null;
    }
}
