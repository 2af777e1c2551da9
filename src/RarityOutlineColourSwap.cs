/*
 * Colours this UI Outline by the rarity tier of the Room's GeneratorLevel. It starts bronze and
 * updates only when the Room raises RefreshRarity.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Outline))]
public class RarityOutlineColourSwap : MonoBehaviour
{
    public Room Controller;
    public Color BronzeColour;
    public Color SilverColour;
    public Color GoldColour;
    public Color PlatinumColour;
	
	void Awake ()
    {
        // No current level is read here, so the outline stays bronze until the first RefreshRarity
        // event arrives.
        Controller.RefreshRarity += RefreshRarity;
        Outline outline = GetComponent<Outline>();
        if (outline != null)
        {
            outline.effectColor = BronzeColour;
        }
    }

    private void RefreshRarity(GeneratorLevel current)
    {
        Outline outline = GetComponent<Outline>();
        if (outline != null)
        {
            // A rarity not listed below keeps the previous colour.
            switch (current.Rarity)
            {
                case ClickerConstants.Rarity.Bronze:
                    outline.effectColor = BronzeColour;
                    break;
                case ClickerConstants.Rarity.Silver:
                    outline.effectColor = SilverColour;
                    break;
                case ClickerConstants.Rarity.Gold:
                    outline.effectColor = GoldColour;
                    break;
                case ClickerConstants.Rarity.Platinum:
                    outline.effectColor = PlatinumColour;
                    break;
            }
        }
    }
}
