/*
 * Offers a mission to destroy 100 pests of any type in one sector, paying 2 gold. It returns null
 * if none of generator lists 1 to 5 was ever purchased.
 */
using System;
using UnityEngine;
public class ClearThemOutType : MissionType
{
    public ClearThemOutType(MissionManager manager, MissionType.MissionCategory category)
        : base(manager, category)
    {
    }

    public override Mission CanHave()
    {
        int sectorBound = 0;
        for (int i = 1; i < 6; i++)
        {
            CurrencyGeneratorList generatorList = CurrencyGeneratorManager.Instance.GetGeneratorList(i);
            if (generatorList != null && generatorList.EverPurchased)
            {
                // Keeps the highest purchased index plus one: if lists 1 and 3 were bought,
                // sectorBound is 4 and the sector is drawn from 0 to 3.
                sectorBound = i + 1;
            }
        }
        if (sectorBound != 0)
        {
            int sectorIndex = UnityEngine.Random.Range(0, sectorBound);
            return new PestProblemMission(base.Category, "any", 100, 0, 2, false, sectorIndex);
        }
        return null;
    }
}
