/*
 * Fills a side-by-side comparison popup with the local player's lifetime earnings, doomsday
 * number, mutant total, name and picture next to a friend's. It also keeps a countdown label
 * ticking toward a given time while the popup is shown. ShowPopup stores the target time, fills
 * both columns through SetupCompareData, then opens the popup and reports an analytics event.
 * Update reads the stored time every frame. ShareFriendCompare passes both filled columns to the
 * share manager. For the local player, only the name and icon come from the passed-in record; the
 * numbers come from the game's singletons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;
using MelriLor.Core;

public class FriendComparePopup : SingletonInstance<FriendComparePopup>
{
    public Popup Popup;

    /// <summary>
    /// The UI elements of one comparison column. UserData and FriendData are the two columns, wired
    /// in the inspector because the struct is serializable.
    /// </summary>
    [Serializable]
    public struct DataCompare
    {
        public Text lifeTimeEarnings;
        public Text lifeTimeMutants;
        public Text Name;
        public Text DoomsDay;
        public Image ProfileImage;
    }

    public DataCompare UserData;
    public DataCompare FriendData;

    public Text TimerText;

    /// <summary>
    /// Set only by ShowPopup and read by Update every frame while the popup is active.
    /// </summary>
    private DateTime NextGoldTime;
    
    protected override void Awake()
    {
        base.Awake();
    }

    public void ShowPopup(OddballSocialManager.FacebookFriend friend, OddballSocialManager.FacebookFriend you, DateTime nextGoldTime)
    {
        // Stored before the popup opens, so the first Update after opening already counts down to
        // the right moment.
        NextGoldTime = nextGoldTime;

        SetupCompareData(friend, you);
        Popup.OpenPopup();

        ClickerAnalytics.Instance.ReportCTAEvent(true, "Share Friend", "Social","Share");
    }

    private void SetupCompareData(OddballSocialManager.FacebookFriend friend, OddballSocialManager.FacebookFriend user)
    {
        UserData.lifeTimeEarnings.text =     ClickerHelpers.PrettyPrintDouble(ClickerGameController.Instance.LifeTimeEarnings);
        // The doomsday number is shown one-based: a player with 0 resets sees "Doomsday #1". N0
        // adds the current culture's digit grouping, so 1234 resets shows "1,235" in an English
        // culture.
        UserData.DoomsDay.text =             string.Format(LocalizationManager.Instance.GetLocalizedText("Social_Doomsdays", "Doomsday #{0}"), (ClickerGameController.Instance.LifeTimeResets + 1).ToString("N0"));
        UserData.Name.text =                 user.username;
        UserData.lifeTimeMutants.text =      ClickerHelpers.PrettyPrintDoubleStripZeroes(InvestorManager.Instance.LifeTimeInvestorsEarned, 0);

        FriendData.lifeTimeEarnings.text =  ClickerHelpers.PrettyPrintDouble(friend.lifetimeEarnings);
        FriendData.DoomsDay.text =          string.Format(LocalizationManager.Instance.GetLocalizedText("Social_Doomsdays", "Doomsday #{0}"), (friend.doomsday + 1).ToString("N0"));
        FriendData.Name.text =              friend.username;
        FriendData.lifeTimeMutants.text =   ClickerHelpers.PrettyPrintDoubleStripZeroes(friend.mutants, 0);


        // Each icon is optional. When it is null, that column's override sprite is left as it was.
        // The sprite covers the whole texture, with its pivot at the bottom-left corner.
        if(user.icon != null)
        {
            Sprite profImage = Sprite.Create(user.icon, new Rect(0, 0, user.icon.width, user.icon.height), Vector2.zero);
            UserData.ProfileImage.overrideSprite = profImage;
        }
        if(friend.icon != null)
        { 
            Sprite profImage = Sprite.Create(friend.icon, new Rect(0, 0, friend.icon.width, friend.icon.height), Vector2.zero);
            FriendData.ProfileImage.overrideSprite = profImage;
            FriendData.ProfileImage.SetAllDirty();
        }
    }

    public void Close()
    {
        Popup.ClosePopup();
    }

    // Update is called once per frame
    void Update()
    {
        if (Popup.gameObject.activeSelf)
        {
            if(TimerText != null)
            { 
                // Uses local time. Once the moment has passed, the remaining seconds go negative
                // and are clamped to 0, so the label stops at zero instead of showing a negative
                // time.
                var timeSpan = NextGoldTime.Subtract(DateTime.Now);
                double timeLeft = (timeSpan.TotalSeconds);
                if (timeLeft < 0)
                    timeLeft = 0;

                TimerText.text = ClickerHelpers.DoubleToTime(timeLeft);
            }
        }
    }

    public void ShareFriendCompare()
    {
        // The structs are copied, but they hold references to the same Text and Image components,
        // so the share sees the values SetupCompareData wrote.
        SocialShareManager.Instance.DoFriendComparerShare(UserData, FriendData);
    }
}
