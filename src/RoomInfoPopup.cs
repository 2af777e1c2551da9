/*
 * Fills a room info popup with the room's speed and profit multipliers, formatted into localized
 * patterns.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomInfoPopup : MonoBehaviour
{
    public Animation Animation;
    public Text SpeedModifier;
    public Text ProfitMultiplier;

    public void Show(Room room)
    {
        CurrencyGenerator generator = room.Controller;
        LocalizationManager localManager = LocalizationManager.Instance;
        OddballPerksManager.RoomPerk perk = OddballManager.Instance.PerksManager.GetRoomPerk(room);
        string text = localManager.GetLocalizedText("Force_Popup_Data", "Profit Speed {0:N0}x");

        double speed = CurrencyGeneratorManager.Instance.GetMultiplier(generator.ItemTopic, ClickerConstants.UpgradeType.Speed);
        // Each generator level doubles the speed multiplier: a base of 1.5 at level 3 becomes 12,
        // shown as "12x" by the N0 pattern.
        if (generator.CurrentLevel.Level > 0)
        {
            speed *= Mathf.Pow(2, generator.CurrentLevel.Level);
        }
        SpeedModifier.text = string.Format(text, speed);

        // The profit pattern key depends on the room index; e.g. index 2 reads
        // "Force_Popup_Output_Data_Room2".
        string profitDataKey = string.Format("Force_Popup_Output_Data_Room{0}", room.RoomIndex);
        string profitDataText = localManager.GetLocalizedText(profitDataKey, "Room Output +{0:N0}%");
        double profit = CurrencyGeneratorManager.Instance.GetMultiplier(generator.ItemTopic, ClickerConstants.UpgradeType.Profit);
        if (perk != null)
        {
            // A room perk scales profit by one plus its bonus: a multiplier of 2 with a bonus of
            // 0.5 gives 3, shown as "+3%".
            profit *= (1 + perk.BonusUpgrade);
        }
        ProfitMultiplier.text = string.Format(profitDataText, profit);
    }

    public void Hide()
    {
        Animation.Play("forcetouch_box_exit");
    }
}
