/*
 * Pools upgrade effect objects in four lists indexed by rarity. At Awake, each list is filled with
 * InitialEffectCount copies of that rarity's template. GetResource returns the first unused effect
 * of the requested rarity, adding a new one when all are in use, and marks it used, which resets
 * its RoomPurchaseEffect. ReturnResource marks an effect free and moves it back under the
 * container.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradeEffectsPool : VisualsPool<UpgradeEffectsPool>
{
    public int InitialEffectCount;

    [Header("Effect Templates")]
    public GameObject UnlockEffect;
    public GameObject BronzeUpgradeEffect;
    public GameObject SilverUpgradeEffect;
    public GameObject GoldUpgradeEffect;
    public GameObject PlatinumUpgradeEffect;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional", MessageId = "Body")]
    private List<Effect>[] EffectsPool = new List<Effect>[4];

    protected override void Awake()
    {
        base.Awake();

        // Indices 0 to 3 are cast to Rarity to pick a template. Any index that is not Silver, Gold
        // or Platinum gets the bronze template.
        for (int i = 0; i < 4; ++i)
        {
            EffectsPool[i] = new List<Effect>();
            for (int j = 0; j < InitialEffectCount; j++)
            {
                Effect effect = CreateEffect(i);
                EffectsPool[i].Add(effect);
            }
        }
    }

    private Effect CreateEffect(int rarityIndex)
    {
        Effect effect = new Effect();
        effect.Object = InstantiateTemplate(GetTemplate(rarityIndex));
        // Each template needs a RoomPurchaseEffect in its children, because Use calls Reset on it.
        effect.RoomPurchaseEffect = effect.Object.GetComponentInChildren<RoomPurchaseEffect>();
        effect.InUse = false;
        return effect;
    }

    private GameObject GetTemplate(int rarityIndex)
    {
        ClickerConstants.Rarity rarity = (ClickerConstants.Rarity)rarityIndex;

        switch (rarity)
        {
            case ClickerConstants.Rarity.Platinum:
                return PlatinumUpgradeEffect;
            case ClickerConstants.Rarity.Gold:
                return GoldUpgradeEffect;
            case ClickerConstants.Rarity.Silver:
                return SilverUpgradeEffect;
            default:
                return BronzeUpgradeEffect;
        }
    }

    public Effect GetResource(ClickerConstants.Rarity rarity)
    {
        int index = (int)rarity;
        // The search is linear. For example, if all three pooled gold effects are in use, a fourth
        // is created and kept, so the list never shrinks.
        for (int i = 0; i < EffectsPool[index].Count; i++)
        {
            Effect effect = EffectsPool[index][i];
            if (!effect.InUse)
            {
                effect.Use();
                return effect;
            }
        }

        Effect newEffect = CreateEffect(index);
        EffectsPool[index].Add(newEffect);
        newEffect.Use();
        return newEffect;
    }

    public void ReturnResource(Effect visual)
    {
        if (visual != null)
        {
            visual.InUse = false;
            // Reparent resets the transform under Container and leaves the object's active state
            // unchanged.
            visual.Object.Reparent(Container);
        }
    }

    public class Effect
    {
        public GameObject Object { get; set; }
        public RoomPurchaseEffect RoomPurchaseEffect { get; set; }

        public bool InUse { get; set; }

        public void Use()
        {
            InUse = true;
            RoomPurchaseEffect.Reset();
        }
    }
}
