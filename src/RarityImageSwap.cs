/*
 * Swaps this Image's sprite to match the rarity tier of the Room's current GeneratorLevel, and
 * follows later changes through the Room's RefreshRarity event.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class RarityImageSwap : MonoBehaviour
{
    public Room Controller;
    public Sprite BronzeImage;
    public Sprite SilverImage;
    public Sprite GoldImage;
    public Sprite PlatinumImage;
	
	void Awake ()
    {
        // With no Room assigned, nothing is subscribed and the sprite is left as it is.
        if (Controller != null)
        {
            Controller.RefreshRarity += RefreshRarity;
            // When the Room's Controller is present, its CurrentLevel is applied right away;
            // otherwise the bronze sprite is the starting image.
            if (Controller.Controller != null)
            {
                RefreshRarity(Controller.Controller.CurrentLevel);
            }
            else
            {
                Image image = GetComponent<Image>();
                if (image != null)
                {
                    image.sprite = BronzeImage;
                }
            }
        }
	}

    public void RefreshRarity(GeneratorLevel current)
    {
        Image image = GetComponent<Image>();
        if (image != null)
        {
            // A rarity not listed below leaves the sprite unchanged.
            switch (current.Rarity)
            {
                case ClickerConstants.Rarity.Bronze:
                    image.sprite = BronzeImage;
                    break;
                case ClickerConstants.Rarity.Silver:
                    image.sprite = SilverImage;
                    break;
                case ClickerConstants.Rarity.Gold:
                    image.sprite = GoldImage;
                    break;
                case ClickerConstants.Rarity.Platinum:
                    image.sprite = PlatinumImage;
                    break;
            }
        }
    }
}
