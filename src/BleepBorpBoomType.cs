/*
 * Offers a drone-destroying mission only after at least one lifetime reset, enough unlocked
 * generators for the drone and the GoToSpace tutorial; otherwise CanHave returns null.
 */
using UnityEngine;
public class BleepBorpBoomType : MissionType
{
    public BleepBorpBoomType(MissionManager manager, MissionType.MissionCategory category)
        : base(manager, category)
    {
    }

    private bool BleepBorpUnlocked()
    {
        if (ClickerGameController.Instance.LifeTimeResets < 1)
        {
            return false;
        }
        if (CurrencyGeneratorManager.Instance.NumGeneratorsUnlocked < FairieManager.Instance.MinUnlocksForIviDrone)
        {
            return false;
        }
        if (!TutorialManager.Instance.IsComplete(Tutorial.TutorialType.GoToSpace))
        {
            return false;
        }
        return true;
    }

    public override Mission CanHave()
    {
        if (!BleepBorpUnlocked())
        {
            return null;
        }
        // Unity's integer Random.Range excludes the upper bound, so the target is 1 to 4, which
        // keeps the index into goldChoices at 0 to 3.
        int timesToDestroy = UnityEngine.Random.Range(1, 5);
        int[] goldChoices = new int[4] { 1, 1, 1, 2 };
        // The count is 1-based, hence timesToDestroy - 1. Only a count of 4 pays 2 gold; the others pay 1.
        int gold = goldChoices[timesToDestroy - 1];
        return new BleepBorpBoomMission(base.Category, gold, timesToDestroy, 0, false);
    }
}
