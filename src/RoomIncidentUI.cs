/*
 * Fills room and incident widgets from game data, skipping any unassigned field. Refresh shows a
 * generator's name, count, level stars, rarity images and progress bar. RefreshHealth shows an
 * incident's health as text and as a fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomIncidentUI : MonoBehaviour
{
    [Header("Room Data")]
    public Text RoomName;
    public Text Count;
    public GameObject[] Stars;
    public RarityImageSwap[] RarityTriggers;
    public Image ExpSlider;

    [Header("Health")]
    public Text HealthValue;
    public Image HealthSlider;

    public void Refresh (CurrencyGenerator generator)
    {
        if (RoomName != null)
        {
            RoomName.SetText(generator.ItemName);
        }

        if (Count != null)
        {
            Count.text = generator.CurrentCount.ToString();
        }

        if (Stars != null)
        {
            for (int i = 0; i < Stars.Length; ++i)
            {
                if (Stars[i] != null)
                {
                    // A star shows when its index is below StarCount, so a StarCount of 3 over
                    // five stars shows the first three.
                    bool isActive = i < generator.CurrentLevel.StarCount;
                    Stars[i].gameObject.SetActive(isActive);
                }
            }
        }

        if (RarityTriggers != null)
        {
            for (int i = 0; i < RarityTriggers.Length; ++i)
            {
                if (RarityTriggers[i] != null)
                {
                    RarityTriggers[i].RefreshRarity(generator.CurrentLevel);
                }
            }
        }

        if (ExpSlider != null)
        {
            // This is progress within the current level. For example, count 150 with XP 100 and
            // NextXP 200 gives 50/100 = 0.5. Platinum rarity always shows a full bar, whatever the
            // ratio.
            float exp = (float)(generator.CurrentCount - generator.CurrentLevel.XP) / (float)(generator.CurrentLevel.NextXP - generator.CurrentLevel.XP);
            if (generator.CurrentLevel.Rarity == ClickerConstants.Rarity.Platinum)
            {
                exp = 1.0f;
            }
            ExpSlider.fillAmount = exp;
        }
    }

    public void RefreshHealth(Incident incident)
    {
        if (HealthValue != null)
        {
            HealthValue.text = string.Format("{0}/{1}", incident.Health, incident.MaxHealth);
        }

        if (HealthSlider != null)
        {
            // The float cast keeps this from truncating: health 30 of 120 fills 0.25 instead of 0.
            float value = incident.Health / (float)incident.MaxHealth;
            HealthSlider.fillAmount = value;
        }
    }
}
