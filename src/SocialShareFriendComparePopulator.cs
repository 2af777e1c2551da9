/*
 * Builds the friend comparison share card by copying both players' displayed name, coins, mutants,
 * doomsday text and profile sprite. It then picks and formats the share text and shows the card.
 */
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

public class SocialShareFriendComparePopulator : MonoBehaviour
{
    /// <summary>
    /// Localization keys. One is picked at random on each Populate, and its localized text receives
    /// the friend's first name at {0}.
    /// </summary>
    public string[] SocialTextID;
    public Text YourName;
    public Text FriendName;
    public Text YourMutants;
    public Text FriendMutants;
    public Text YourCoins;
    public Text FriendCoins;
    public Text YourDoomsDay;
    public Text FriendDoomsDay;
    public Image YourIcon;
    public Image FriendIcon;
    public string FinalShareText;
    
    public void Populate(FriendComparePopup.DataCompare you, FriendComparePopup.DataCompare friend)
    {
        YourName.text = you.Name.text;
        YourCoins.text = you.lifeTimeEarnings.text;
        YourMutants.text = you.lifeTimeMutants.text;
        YourDoomsDay.text = you.DoomsDay.text;

        YourIcon.overrideSprite = you.ProfileImage.overrideSprite;
        YourIcon.SetAllDirty();


        FriendName.text = friend.Name.text;
        FriendCoins.text = friend.lifeTimeEarnings.text;
        FriendMutants.text = friend.lifeTimeMutants.text;
        FriendDoomsDay.text = friend.DoomsDay.text;

        FriendIcon.overrideSprite = friend.ProfileImage.overrideSprite; 
        FriendIcon.SetAllDirty();


        string body = ArrayExtensions.GetRandom(SocialTextID);
        // The key is also the fallback, so an untranslated key is formatted as it stands.
        FinalShareText = LocalizationManager.Instance.GetLocalizedText(body, body);

        // Take the friend's first name and place it in the share text
        int spaceIndex = friend.Name.text.IndexOf(" ");
        // Everything from the first space onward is dropped: "First Last" gives "First", and a
        // name with no space is used whole.
        string nameOfCompared = spaceIndex >= 0 ? friend.Name.text.Remove(spaceIndex) : friend.Name.text;
        FinalShareText = string.Format(FinalShareText, nameOfCompared);
        
        this.gameObject.SetActive(true);
    }

    public void Clear()
    {
        this.gameObject.SetActive(false);
    }
}
