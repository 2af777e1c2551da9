/*
 * Colours this Text by the rarity tier of the Room's GeneratorLevel, starting bronze and updating
 * on each RefreshRarity event from the Room.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class RarityTextColourSwap : MonoBehaviour
{
    public Room Controller;
    public Color BronzeColour;
    public Color SilverColour;
    public Color GoldColour;
    public Color PlatinumColour;

    void Awake()
    {
        // The Room must be assigned before Awake, since it is dereferenced without a check.
        Controller.RefreshRarity += RefreshRarity;
        Text text = GetComponent<Text>();
        if (text != null)
        {
            text.color = BronzeColour;
        }
    }

    private void RefreshRarity(GeneratorLevel current)
    {
        Text text = GetComponent<Text>();
        if (text != null)
        {
            // A rarity not listed below keeps the previous colour.
            switch (current.Rarity)
            {
                case ClickerConstants.Rarity.Bronze:
                    text.color = BronzeColour;
                    break;
                case ClickerConstants.Rarity.Silver:
                    text.color = SilverColour;
                    break;
                case ClickerConstants.Rarity.Gold:
                    text.color = GoldColour;
                    break;
                case ClickerConstants.Rarity.Platinum:
                    text.color = PlatinumColour;
                    break;
            }
        }
    }
}
