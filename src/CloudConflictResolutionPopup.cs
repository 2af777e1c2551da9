/*
 * A modal popup shows a local and a server save profile side by side and lets the player keep one.
 * ShowModalPopup fills both ProfileUI panels, opens the popup and waits until the popup's exit
 * animation starts. ChooseLocal or ChooseServer records ChosenProfile and closes the popup, and
 * that close sets Closed through OnExitAnimationStart. Callers read ChosenProfile after the
 * coroutine ends; it stays null if the popup closes any other way. Profile turns a saved-game JSON
 * string into a few summary values and counts as valid only when all four expected keys are found.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJsonEL;
using UnityEngine;
using UnityEngine.UI;

public class CloudConflictResolutionPopup : SingletonInstance<CloudConflictResolutionPopup>
{
    public Popup Popup;
    public ProfileUI LocalProfile;
    public ProfileUI ServerProfile;

    public Profile ChosenProfile { get; private set; }
    private bool Closed { get; set; }

    protected override void Awake()
    {
        base.Awake();

        // The waiting coroutine only ends because of this handler, so it is attached once in Awake
        // rather than on each showing.
        Popup.OnExitAnimationStart += OnExitAnimationStart;
    }

    public IEnumerator ShowModalPopup(Profile local, Profile server)
    {
        // Both are reset so a second showing does not end at once on the previous Closed value or
        // return the previous choice.
        Closed = false;
        ChosenProfile = null;

        LocalProfile.Set(local);
        ServerProfile.Set(server);

        Popup.OpenPopup();
        // Polled each frame; the wait ends as the exit animation starts, not when it finishes.
        yield return new WaitUntil(() =>
        {
            return this.Closed;
        });
    }

    public void ChooseLocal()
    {
        // This is whatever Set last stored, which can be null if null was shown.
        ChosenProfile = LocalProfile.Profile;
        Popup.ClosePopup();
    }

    public void ChooseServer()
    {
        ChosenProfile = ServerProfile.Profile;
        Popup.ClosePopup();
    }

    private void OnExitAnimationStart()
    {
        Closed = true;
    }

    public class Profile
    {
        public Profile(string json, bool local)
        {
            IsLocal = local;

            // Null or empty JSON leaves every value at its default, so IsValid is false while
            // IsLocal is still set.
            if (!string.IsNullOrEmpty(json))
            {
                double earnings = 0;
                double gold = 0;
                double mutants = 0;
                var dateTime = System.DateTime.Now;
                int matches = 0;

                var dict = Json.Deserialize(json) as Dictionary<string, object>;
                object obj = null;

                if (dict.TryGetValue("LifeTimeEarnings", out obj))
                {
                    earnings = JSONTools.ReadDouble(obj);
                    matches++;
                }

                if (dict.TryGetValue("CurrentGoldTotal", out obj))
                {
                    gold = JSONTools.ReadDouble(obj);
                    matches++;
                }

                // The mutant count comes from a nested dictionary and counts as a match only if
                // the inner key exists.
                if (dict.TryGetValue("InvestorData", out obj))
                {
                    var investorDict = obj as Dictionary<string, object>;
                    if (investorDict.TryGetValue("LifeTimeInvestorsEarned", out obj))
                    {
                        mutants = JSONTools.ReadDouble(obj);
                        matches++;
                    }
                }

                if (dict.TryGetValue("TimeStamp", out obj))
                {
                    var timestamp = System.Convert.ToString(obj);
                    // Convert.ToDateTime parses the text with the current culture's date rules.
                    dateTime = System.Convert.ToDateTime(timestamp);
                    matches++;
                }

                // All or nothing: for example, JSON holding only three of the four keys leaves
                // JSON null, IsValid false and every number zero.
                if (matches == 4)
                {
                    LifetimeEarnings = earnings;
                    LifetimeMutants = mutants;
                    Gold = gold;
                    JSON = json;
                    LastSavedAt = dateTime;
                }
            }
        }

        public string JSON { get; private set; }
        public double LifetimeEarnings { get; private set; }
        public double LifetimeMutants { get; private set; }
        public double Gold { get; private set; }
        public System.DateTime LastSavedAt { get; private set; }
        public bool IsLocal { get; private set; }
        public bool IsValid { get { return !string.IsNullOrEmpty(JSON); } }
    }

    [System.Serializable]
    public class ProfileUI
    {
        public Profile Profile { get; private set; }

        public Text SoftCurrencyText;
        public Text PremiumCurrencyText;
        public Text MutantText;
        public Text LastSavedAtText;

        public void Set(Profile profile)
        {
            // A missing profile shows zeros and a dash instead of values.
            if (profile == null)
            {
                SoftCurrencyText.text = "0";
                PremiumCurrencyText.text = "0";
                MutantText.text = "0";
                LastSavedAtText.text = "-";
            }
            else
            {
                ClickerHelpers.PrettyPrintDoubleWithLabelStrippingZeros(profile.LifetimeEarnings, SoftCurrencyText);
                PremiumCurrencyText.SetText(profile.Gold.ToString("N0"));
                ClickerHelpers.PrettyPrintDoubleWithLabelStrippingZeros(profile.LifetimeMutants, MutantText, 0);
                // The localisation key is built from the month number, so March gives
                // "Month3_Short", and the month number text goes in as the second argument.
                var monthString = string.Format("Month{0}_Short", profile.LastSavedAt.Month);
                var short_monthname = LocalizationManager.Instance.GetLocalizedText(monthString,
                    profile.LastSavedAt.Month.ToString());
                var time = profile.LastSavedAt.ToString("HH:mm:ss");
                var date = string.Format("{0} {1} {2}", profile.LastSavedAt.Day,
                    short_monthname, profile.LastSavedAt.Year);
                // The result reads as "HH:mm:ss day month year", with the time before the date.
                LastSavedAtText.text = (time + " " + date);
            }

            // Stored after display, so the Choose methods return exactly the profile last shown,
            // null included.
            this.Profile = profile;
        }
    }
}
