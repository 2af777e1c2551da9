/*
 * Runs each share flow. A Do…Share method records the share type, fills the matching populator,
 * stores the share text and blocks game input; screenshot flows then flash and start DoScreenShot.
 * That coroutine captures the ScreenShotZone area into textureToShare, can rotate it, opens
 * GetSocialPopup and then calls HideShareScreen. The invite flow skips the capture and shares an
 * image from Resources. When the player picks a destination, ShareWith uses the stored share type,
 * text and texture to report analytics and post.
 */
using System;
using MelriLor.Core;
using MelriLor.Social;
using System.Collections;
using UnityEngine;
using InAppNotifications;

public class SocialShareManager : Singleton<SocialShareManager>
{
    public Canvas Canvas;
    public RectTransform ScreenShotZone;

    public GameObject Darkenator;
    public GameObject Flash;

    /// <summary>
    /// When set, the captured texture is turned 90 degrees clockwise before sharing, which swaps
    /// its width and height.
    /// </summary>
    public bool Rotate2Landscape;

    // Populators
    public SocialShareDoomsdayPopulator DoomsdayPopulator;
    public SocialShareFriendComparePopulator FriendPopulator;
    public SocialShareRoomiePopulator RoomiePopulator;

    // Strings
    // Body for game invites sent to other players
    public string[] InviteStringID;

    // Body for sharing sent to social medias
    private string m_facebookShareString;
    private string m_twitterShareString;

    private string m_imagePath;

    private enum ShareOpportunityType
    {
        DOOMSDAY,
        NEW_ROOMIE,
        SPACE_INVITER,
        FRIEND_COMPARER
    }

    public static Action OnShareComplete;
    /// <summary>
    /// Kept after a flow ends, because ShareWith, IsInvite and the next DoInviteShare all read it.
    /// It starts as DOOMSDAY, the enum's first value.
    /// </summary>
    private ShareOpportunityType shareType;
    private int m_apocalypseIndex;

    /// <summary>
    /// Written by DoScreenShot or DoInviteShare, then read by the popup preview and by ShareWith.
    /// </summary>
    Texture2D textureToShare;

    private  void Awake()
    {
        NetworkState.NetworkStateChanged += OnNetworkStateChanged;
    }

    public bool IsInvite()
    {
        return shareType == ShareOpportunityType.SPACE_INVITER;
    }

    private void OnNetworkStateChanged(NetworkState.Status status)
    {

    }

    public void DoNewRoomieShare(int oddballID)
    {
        if (!CheckGetSocialAvailable()) { MessagePopup.ShowOfflineMessage(); return; }

        // Reporting type
        shareType = ShareOpportunityType.NEW_ROOMIE;
        ClickerGameController.Instance._clickerUIController.BlockInput();
        
        Oddball selectedRoomie = OddballManager.Instance.Oddballs[oddballID];

        // Populate
        RoomiePopulator.Populate(selectedRoomie);

        // Assign Text              
        m_facebookShareString = RoomiePopulator.FinalShareText;

        // Visuals
        Flash.SetActive(true);
        Darkenator.SetActive(true);

        StartCoroutine(DoScreenShot());

    }

    /// <summary>
    /// Friend Compare
    /// You are comparing with a friend and want to share the stats
    /// </summary>
    public void DoFriendComparerShare(FriendComparePopup.DataCompare user, FriendComparePopup.DataCompare friend)
    {
        if (!CheckGetSocialAvailable()) { MessagePopup.ShowOfflineMessage(); return; }

        // Show the Darkenator
        Darkenator.SetActive(true);
        shareType = ShareOpportunityType.FRIEND_COMPARER;
        FriendPopulator.Populate(user, friend);

        // Assign Text              
        m_facebookShareString = FriendPopulator.FinalShareText;

        Flash.SetActive(true);
        ClickerGameController.Instance._clickerUIController.BlockInput();
        StartCoroutine(DoScreenShot());
    }

    /// <summary>
    /// Invite Friend Share
    /// You are looking through your friends list and want to invite them to possibly meet up and play the game / give them a gift etc
    /// </summary>
    public void DoInviteShare()
    {
        if (!CheckGetSocialAvailable()) { MessagePopup.ShowOfflineMessage(); return; }

        // The invite image is loaded only when switching from another share type. Repeat invites
        // reuse textureToShare, while any screenshot flow overwrites it, so the next invite loads
        // the image again.
        if (shareType != ShareOpportunityType.SPACE_INVITER) 
        {
            textureToShare = Resources.Load<Texture2D>("GetSocialInviteImage");
        }

        shareType = ShareOpportunityType.SPACE_INVITER;

        // Assign Text              
        String body = ArrayExtensions.GetRandom(InviteStringID);
        m_facebookShareString = LocalizationManager.Instance.GetLocalizedText(body, body);

        ClickerGameController.Instance._clickerUIController.BlockInput();
        // This flow takes no screenshot and does not call HideShareScreen, so input stays blocked
        // until the popup closes through ClosePopup, which reaches HideShareScreen via Clear.
        DoGetSocialShare();

    }

    /// <summary>
    /// Doomsday Share
    /// You want to share a screenshot of the current doomsday, mutants, environment etc
    /// </summary>
    public void DoDoomsDayScreenshot(SocialShareData apocalypseData, SocialShareData environmentData, string doomsdayText, string mutantText)
    {
        if (!CheckGetSocialAvailable()) { MessagePopup.ShowOfflineMessage(); return; }

        Darkenator.SetActive(true);

        // The English line is used when the randomly chosen key has no translation.
        String body = LocalizationManager.Instance.GetLocalizedText(ArrayExtensions.GetRandom(apocalypseData.SocialText), "I just caused an atomic meltdown in #DoomsdayClicker! I'm sure everyone's fine!");
        shareType = ShareOpportunityType.DOOMSDAY;
        m_facebookShareString = body;
        m_twitterShareString = body; //for twitter

        // Populate doomsday screenshot
        DoomsdayPopulator.Populate(apocalypseData, environmentData, doomsdayText, mutantText);

        ClickerGameController.Instance._clickerUIController.BlockInput();

        // Flash & Then Screenshot        
        Flash.SetActive(true);

        StartCoroutine(DoScreenShot());

    }

    /// <summary>
    /// Checks to see if GetSocial (or any sharing mechanism) is enabled.
    /// </summary>
    /// <returns></returns>
    private bool CheckGetSocialAvailable()
    {
        // Returns true in every case, so each share method continues past its offline check.
        return true;
    }
    /// <summary>
    /// Do a screenshot
    /// </summary>
    /// <returns></returns>
    IEnumerator DoScreenShot()
    {
        // Add small delay between flash activation and screenshot
        yield return new WaitForSeconds(0.2f);
        // The flash is turned off before the end-of-frame wait, so the captured frame is drawn
        // without it.
        Flash.SetActive(false);

        // ReadPixels copies from the current render target, which holds the finished frame only
        // after rendering ends.
        yield return new WaitForEndOfFrame();

        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so corners 0 and 2
        // are opposite. Min and Abs keep the rect valid if the projection swaps them.
        var corners = new Vector3[4];
        this.ScreenShotZone.GetWorldCorners(corners);

        Vector2 min = RectTransformUtility.WorldToScreenPoint(this.Canvas.worldCamera, corners[0]);
        Vector2 max = RectTransformUtility.WorldToScreenPoint(this.Canvas.worldCamera, corners[2]);

        Vector3 dimensions = max - min;
        Rect rect = new Rect(Mathf.Min(min.x, max.x), Mathf.Min(min.y, max.y), Mathf.Abs(dimensions.x), Mathf.Abs(dimensions.y));

        // The cast truncates; for example, a zone 719.6 pixels wide is captured as 719 pixels.
        var width = (int)rect.width;
        var height = (int)rect.height;

        Debug.Log(string.Format("Screenshot: <{0}, {1}, {2}, {3}>", width, height, Mathf.Min(min.x, max.x), Mathf.Min(min.y, max.y)));


        textureToShare = new Texture2D(width, height, TextureFormat.RGB24, false);
        textureToShare.ReadPixels(rect, 0, 0);
        textureToShare.Apply();

        if (Rotate2Landscape)
        {
            var pixels = textureToShare.GetPixels32();
            var newpix = new Color32[pixels.Length];

            // Source index w + width*h is column w of row h, and it is written to row width-w-1,
            // column h of a texture that is height pixels wide, which turns the image clockwise.
            // With width 3 and height 2, source pixel (0,0) lands at index 4, the first pixel of
            // the top row of the 2x3 result.
            for (int w = 0; w < width; w++)
            {
                for (int h = 0; h < height; h++)
                {
                    // Clockwise
                    newpix[h + height * (width - w - 1)] = pixels[w + width * h];
                }
            }


            // The new texture has swapped dimensions; the Apply below uploads the rotated pixels.
            textureToShare = new Texture2D(height, width, TextureFormat.RGB24, false);
            textureToShare.SetPixels32(newpix);
        }

        textureToShare.Apply();

        DoGetSocialShare();
        // Runs right after the popup opens, so input is unblocked and the capture cards are hidden
        // while the popup stays up.
        HideShareScreen();
    }

    private void DoGetSocialShare()
    {
        GetSocialPopup.Instance.LaunchPopup(textureToShare);
    }

    public void ShareWith(string destination)
    {
        byte[] image = null; //Always null in GetSocial, GetSocial takes in a media path

        string social_reason = "";
        string button_name = "";
        // Maps the stored share type to an analytics reason and a call-to-action label. Invites
        // report the reason but send no CTA event.
        if (shareType == ShareOpportunityType.DOOMSDAY)
        {
            social_reason = "DOOMSDAY";
            button_name = "Share Doomsday";
        }
        else if (shareType == ShareOpportunityType.FRIEND_COMPARER)
        {
            social_reason = "FRIEND_COMPARE";
            button_name = "Share Friend";
        }
        else if (shareType == ShareOpportunityType.NEW_ROOMIE)
        {
            social_reason = "NEW_ROOMIE";
            button_name = "Share Roomie";
        }
        else if (shareType == ShareOpportunityType.SPACE_INVITER)
        {
            social_reason = "FRIEND_INVITE";
            button_name = "";
        }

        ClickerAnalytics.Instance.ReportSocialShare(destination, social_reason);
        if (button_name != "")
        {
            ClickerAnalytics.Instance.ReportCTAEvent(false, button_name, "Social", "Share");
        }
      

        string body_key = "Dialog_FB_INVITE_Message";

        string fbDefaultInvite = LocalizationManager.Instance.GetLocalizedText(body_key, "Come and join me!");

        // Both networks get the same stored text, together with the share link and the current
        // texture.
        SocialSharing.ScreenshotShareInfo screenshotShareInfo = new SocialSharing.ScreenshotShareInfo
        {
            FacebookShareText = m_facebookShareString,
            TwitterShareText = m_facebookShareString,

            ShareLink = Links.Share()
        };

        SocialSharing.ShareTexture(screenshotShareInfo, textureToShare);
    }

        private void OnPermissionsReturned(bool allowed)
    {
        // Unsubscribes first so this handler runs once per request; a denial is saved in
        // PlayerPrefs.
        PermissionsManager.PermissionsRequestReturned -= OnPermissionsReturned;

        if (allowed) 
        {
            DoGetSocialShare();
        }
        else
        {
            PlayerPrefs.SetString("hasDeniedPermissionsBefore", "True");
        }
        HideShareScreen();
    }

    public void OnPostFailed(string error)
    {
        Debug.Log("Social Share Error:" + error); 
    }

    public void OnPostSent(string channel)
    {
        Debug.Log("Social Share Finished");
    }

    /// <summary>
    /// Also reached from Clear when the popup closes. It unblocks input, hides all three populators
    /// and raises OnShareComplete if anything is subscribed.
    /// </summary>
    public void HideShareScreen()
    {
        Darkenator.SetActive(false);

        ClickerGameController.Instance._clickerUIController.UnblockInput();

        DoomsdayPopulator.Clear();
        FriendPopulator.Clear();
        RoomiePopulator.Clear();

        if (OnShareComplete != null)
        {
            OnShareComplete();
        }
    }

    public void SetSharedApocalypseIndex(int index)
    {
        m_apocalypseIndex = index;
    }

    public void Clear()
    {
        HideShareScreen();
    }



}
