/*
 * Fills the roomie share card from an Oddball. It sets the name, the description and an
 * environment label, loads room colours and an image from a ShareRoomDefinition resource, and
 * loads the roomie's share icon. It then picks a random localized share line that includes the
 * roomie's name.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Core;

public class SocialShareRoomiePopulator : MonoBehaviour {

    public string[] SocialTextID;
    public Text RoomieName;
    public Text RoomieDescription;
    public Image NamePanel;
    public Image NamePanelGradient;
    public Image BackgroundColour;
    public Image RoomieIcon;
    public Image RoomImage;
    public Text RoomEnvironment;
    public string FinalShareText;

    public void Populate(Oddball oddball)
    {

        RoomieName.SetText(oddball.Data.Name);

        RoomieDescription.SetText(oddball.Data.Description);

        // Environment is zero-based, while label and resource numbers start at 1; environment 0
        // gives "Location1_Name" and "RoomieShare/RoomData_1".
        RoomEnvironment.SetText("Location" + (oddball.Data.Environment + 1) + "_Name");

        string oddballRoomData = "RoomieShare/RoomData_" + (oddball.Data.Environment + 1);
        ShareRoomDefinition roomLayout = Resources.Load<ShareRoomDefinition>(oddballRoomData);
        // Resources.Load returns null when no asset exists at the path, so every environment needs
        // a matching RoomData asset.
        NamePanel.color = roomLayout.NamePlateColour;
        NamePanelGradient.color = roomLayout.NamePlateGradient;
        NamePanel.SetAllDirty();
        NamePanelGradient.SetAllDirty();

        RoomImage.overrideSprite = roomLayout.RoomImage;
        RoomImage.SetAllDirty();

        BackgroundColour.color = roomLayout.BackgroundColour;

        string oddballPath = "OddballShareImages/" + oddball.Data.ResourcesName;
        RoomieIcon.overrideSprite = Resources.Load<Sprite>(oddballPath);
        RoomieIcon.SetAllDirty();

        string body = ArrayExtensions.GetRandom(SocialTextID);
        FinalShareText = LocalizationManager.Instance.GetLocalizedText(body, body);

        // Find the name of roomie and populate share text
        string roomieName = OddballTextData.Name(oddball.Data);
        // The name comes from OddballTextData and fills {0} of the chosen line.
        FinalShareText = string.Format(FinalShareText, roomieName);
        this.gameObject.SetActive(true);
    }

    public void Clear()
    {
        // Only the icon override is released; the other images keep their values until the next
        // Populate.
        RoomieIcon.overrideSprite = null;
        this.gameObject.SetActive(false);
    }
}
