 /*
  * Runs the new-player tutorials one at a time and keeps the set of unlocked features. Every
  * frame, Update compares game progress against thresholds and asks StartTutorial for the matching
  * tutorial. StartTutorial refuses while a tutorial is current or the popup is visible. It also
  * requires the chosen tutorial to be neither in progress nor complete, with its prerequisites
  * met. StartTutorialDelayed claims CurrentTutorial at once, then waits for other screens to clear
  * before starting, reporting the funnel step and saving. Tutorials call back through ShowUI,
  * OnTutorialWait and OnTutorialStopped; the last clears CurrentTutorial so another can begin.
  * Progress and unlocks round-trip through ToDictionary and FromDictionary.
  */
 using UnityEngine;
using System;
using System.Collections.Generic;

public class TutorialManager : MonoBehaviour
{
    public List<Tutorial> Tutorials;
    public ClickerUIController ClickerUIController;
    public TutorialPopupController Popup;

    public Action<Tutorial> OnTutorialStarted;
    public Action<Tutorial> OnTutorialWaiting;
    public Action<Tutorial> OnTutorialEnded;

    /// <summary>
    /// Public flag that only Update reads. Setting it lets the SilverRoom tutorial be requested.
    /// </summary>
    public bool SilverRoomTutorialCondition = false;

    /// <summary>
    /// Unlock skips None and entries already present. FromDictionary rebuilds the list through a
    /// set, so a loaded list also has no repeats.
    /// </summary>
    private List<Unlockable> m_unlockables = new List<Unlockable>();
    public Tutorial CurrentTutorial { get; private set; }
    public bool WelcomeBack { get; set; }
    public bool WelcomeBackShown { get; set; }
    public bool EventInfo { get; set; }
    public bool VideoPlaying { get; set; }

    //SINGLETON
    private static TutorialManager _instance;

    public static TutorialManager Instance
    {
        get
        {
            // Finds and caches the first active instance on first use. The getter returns null
            // while none exists.
            if(_instance == null)
                _instance = FindObjectOfType<TutorialManager>();

            return _instance;
        }
    }
    //SINGLETON--------

    public void Setup(List<object> gameData)
    {
       
        DebugCheckConfigs();
    }

    public Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> gameData = new Dictionary<string, object>();

        // Both keys are written only when the tutorial list exists. Each tutorial adds its own
        // entry to the shared dictionary, and FromDictionary matches entries back by ObjectID.
        if (Tutorials != null)
        {
            Dictionary<string, object> tutorialData = new Dictionary<string, object>();
            for (int i = 0; i < Tutorials.Count; i++)
                Tutorials[i].ToDictionary(tutorialData);

            gameData.Add("Tutorials", tutorialData);
            // The live list itself is stored, not a copy.
            gameData.Add("Unlockables", m_unlockables);
        }

        return gameData;
    }

    public void FromDictionary(Dictionary<string, object> data)
    {
        object outValue = null;

        //LOAD TUTORIALS
        if (data.TryGetValue("Tutorials", out outValue))
        {
            Dictionary<string, object> outputData = outValue as Dictionary<string, object>;
            if (outputData != null)
            {
                foreach (KeyValuePair<string, object> kvp in outputData)
                {
                    // Saved entries with no matching ObjectID are ignored. Tutorials absent from
                    // the save keep their current state.
                    var tutorial = Tutorials.Find(item => kvp.Key == item.ObjectID);

                    if (tutorial != null)
                        tutorial.FromDictionary(kvp.Value as Dictionary<string, object>);
                }
            }
        }

        // LOAD UNLOCKABLES
        if (data.TryGetValue("Unlockables", out outValue))
        {
            List<object> unlockables = outValue as List<object>;

            // Seeded with the current unlocks, so loading merges into them rather than replacing
            // them. Entries that fail to parse are skipped.
            HashSet<Unlockable> uniqueList = new HashSet<Unlockable>(m_unlockables);

            if (unlockables != null)
            {
                for (int i = 0; i < unlockables.Count; i++)
                {
                    Unlockable unlockable;
                    if (ClickerHelpers.TryParseEnum(unlockables[i].ToString(), out unlockable))
                        uniqueList.Add(unlockable);
                }
            }

            m_unlockables = new List<Unlockable>(uniqueList);
        }

		// A player who holds gold but lacks the shop unlock gets the UnlockShop tutorial
		// force-completed. This check runs whether or not the data held an "Unlockables" key.
		if( !m_unlockables.Contains(Unlockable.ShopScreen ))
        {
            if(ClickerGameController.Instance.CurrentGoldTotal>0)
            {
                Tutorial tutorialUnlockShop = Tutorials.Find(t => t.Type == Tutorial.TutorialType.UnlockShop);

                if (tutorialUnlockShop != null)
                    tutorialUnlockShop.ForceComplete(this);
            }
		}


		DebugCheckConfigs();
        ClickerUIController.RefreshButtons();
   }

   /// <summary>
   /// Several tutorials can be requested in one frame, but only the first accepted one takes
   /// effect. StartTutorialDelayed sets CurrentTutorial before its first yield, so later calls that
   /// frame are refused. The order of the checks below therefore sets priority.
   /// </summary>
   private void Update()
    {
        // A new game opens with the first room for sale; its lesson ends once the room is bought.
        if (ClickerGameController.Instance.GoodToGo && !IsComplete(Tutorial.TutorialType.FirstRoom))
        {
            // Generator (0, 0) is checked for purchase. Once it is bought, StopTutorial ends
            // FirstRoom only if it is current and in progress.
            if (CurrencyGeneratorManager.Instance.GetGenerator(0, 0).IsPurchased)
                StopTutorial(Tutorial.TutorialType.FirstRoom);
            else
                StartTutorial(Tutorial.TutorialType.FirstRoom);
        }

        // No completion check is needed here, because StartTutorial itself rejects complete or
        // running tutorials.
        if (ClickerGameController.Instance.CurrentCashTotal >= 20)
        {
            StartTutorial(Tutorial.TutorialType.UpgradeRoom1);
        }

        if (!IsComplete(Tutorial.TutorialType.UpgradeRoom2) &&
            CurrencyGeneratorManager.Instance.GetCurrencyGeneratorWithLevel(1) != null)
        {
            StartTutorial(Tutorial.TutorialType.UpgradeRoom2);
        }

		if( CurrencyGeneratorManager.Instance.NumGeneratorsUnlocked >= 3)
		{
			StartTutorial( Tutorial.TutorialType.UnlockPressureGauge );
		}

        if( ClickerGameController.Instance.CurrentCashTotal >= 300000 )
        {
            StartTutorial(Tutorial.TutorialType.UnlockUpgrades);
        }

        // The upgrade thresholds are cumulative. At 300 upgrades, both Presents1 and
        // UnlockDoomsday qualify, and Presents1 is asked first.
        int upgradeCount = ClickerGameController.Instance.LifeTimeUpgrades;
        if(upgradeCount >= 220)
        {
            StartTutorial(Tutorial.TutorialType.Presents1);
        }

		if( upgradeCount >= 280 )
		{
			StartTutorial( Tutorial.TutorialType.UnlockDoomsday );
			// Once that one is read, the lesson that needs it opens the doomsday screen for the first doomsday.
			StartTutorial( Tutorial.TutorialType.CauseDoomsday );
		}

		if (upgradeCount >= 320 )
		{
			StartTutorial( Tutorial.TutorialType.MultiBuyButton );
		}

		if (upgradeCount >= 380 )
		{
			StartTutorial( Tutorial.TutorialType.UnlockEnvironment );
		}

		if( ClickerGameController.Instance.LifeTimeUpgrades >= 450 )
		{
			StartTutorial( Tutorial.TutorialType.UnlockSpace );
		}

		if( ClickerGameController.Instance.ConnectedToFacebook)
		{
			StartTutorial( Tutorial.TutorialType.SpaceFacebook );
		}
		if (!IsComplete(Tutorial.TutorialType.SilverRoom) && SilverRoomTutorialCondition)
		{
			StartTutorial(Tutorial.TutorialType.SilverRoom);
		}

		if (!IsComplete(Tutorial.TutorialType.Missions) && ClickerGameController.Instance.LifeTimeUpgrades >= 700)
		{
			StartTutorial(Tutorial.TutorialType.Missions);
		}
    }

    /// <summary>
    /// Linear scan of the unlock list; the result is false for anything never unlocked.
    /// </summary>
    public bool IsUnlocked(Unlockable unlockable)
    {
        for (int i = 0; i < m_unlockables.Count; i++)
        {
            if (m_unlockables[i] == unlockable)
                return true;
        }

        return false;
    }

    /// <summary>
    /// The ShopScreen refresh runs on every call with ShopScreen, even when it was already
    /// unlocked.
    /// </summary>
    public void Unlock(Unlockable unlockable)
    {
        if(unlockable == Unlockable.None)
            return;

        if (!IsUnlocked(unlockable))
            m_unlockables.Add(unlockable);

        if (unlockable == Unlockable.ShopScreen)
        {
            Sector.Instance.DogIAPController.RefreshVisibility();
        }
    }

    public bool StartTutorial(Tutorial.TutorialType type)
    {
        // If we've already started a tutorial or there's a pop up already on the screen we don't want to start a new tutorial
        if(CurrentTutorial != null || Popup.gameObject.activeSelf)
            return false;

		for( int i = 0; i < Tutorials.Count; i++)
		{
			Tutorial tutorial = Tutorials[ i ];
			// Takes the first tutorial of the type that is neither running nor complete and has
			// its prerequisites met. If none qualifies, the method returns false.
			if( tutorial.Type == type && 
                !tutorial.InProgress && 
                !tutorial.Complete && 
                tutorial.ArePrerequisitesComplete(this) )
			{
				StartCoroutine( StartTutorialDelayed( tutorial ) );
				return true;
			}
		}

		return false;
    }

	/// <summary>
	/// Runs synchronously up to the first yield inside StartCoroutine, so CurrentTutorial is
	/// claimed before StartTutorial returns. It stays claimed through all the waits, and the four
	/// waits are passed in order.
	/// </summary>
	System.Collections.IEnumerator StartTutorialDelayed( Tutorial tutorial )
    {
        CurrentTutorial = tutorial;

		yield return new WaitWhile( () => WelcomeBack );

        yield return new WaitWhile( () => EventInfo );

		yield return new WaitWhile( () => PermissionsPopup.Instance.Popup.gameObject.activeSelf);

        yield return new WaitUntil( () => !VideoPlaying );

        tutorial.StartTutorial(this);

        ClickerAnalytics.Instance.ReportNUFFunnel((int)tutorial.Type+1); // we want 1 based here

        // For Presents1, a present is spawned and the scroll view is moved to the top, since a
        // vertical normalized position of 1 is the top.
        if ( tutorial.Type == Tutorial.TutorialType.Presents1 )
        {
            FairieManager.Instance.CreatePresentForNUF();

            var scroller = Sector.Instance.ScrollRect;
            if(scroller != null)
            {
                scroller.verticalNormalizedPosition = 1.0f;
            }
        }

        // The save counter is bumped before each save, here and in OnTutorialStopped.
        ClickerGameController.Instance.SaveableActions++;
        ClickerGameController.Instance.SaveData(false);

        if (OnTutorialStarted != null)
            OnTutorialStarted(tutorial);
    }

	public void OnTutorialButtonClicked()
	{
        if(CurrentTutorial != null)
            CurrentTutorial.OnTutorialButtonClicked();
    }

	public void ShowUI(Tutorial.TutorialPart tutorialPart, Action onComplete)
    {
        StartCoroutine(ShowUICoroutine(tutorialPart, onComplete));
    }

	System.Collections.IEnumerator ShowUICoroutine(Tutorial.TutorialPart tutorialPart, Action onComplete)
    {
        // A nonzero AnimationDelay blocks input for that many seconds before the popup shows. A
        // null part goes straight to the popup, which then closes.
        if (tutorialPart != null && tutorialPart.AnimationDelay != 0)
        {
            ClickerGameController.Instance._clickerUIController.BlockInput();
            yield return new WaitForSeconds(tutorialPart.AnimationDelay);
            ClickerGameController.Instance._clickerUIController.UnblockInput();
        }
        
        Popup.ShowUI(tutorialPart, onComplete);
    }

	public void StopTutorial(Tutorial.TutorialType type)
    {
        // Acts only on the current tutorial when it matches the type and is in progress; otherwise
        // nothing happens.
        if (CurrentTutorial != null && CurrentTutorial.Type == type && CurrentTutorial.InProgress)
        {
            CurrentTutorial.StopTutorial();
            StopCoroutine("StartTutorialDelayed");
        }
    }

    /// <summary>
    /// Expects CurrentTutorial to be set. It is cleared before OnTutorialEnded fires, so handlers
    /// and the next Update can start another tutorial.
    /// </summary>
    public void OnTutorialStopped()
    {
        Tutorial completedTutorial = CurrentTutorial;
        CurrentTutorial = null;

		if( completedTutorial.Type == Tutorial.TutorialType.EnableNotifications )
		{
			MelriLor.Core.Singleton<TIRPCubedManager>.Instance.RegisterForPushNotifications();
		}

        if (OnTutorialEnded != null)
            OnTutorialEnded(completedTutorial);

        ClickerGameController.Instance.SaveableActions++;
        ClickerGameController.Instance.SaveData(false);
    }

    public void OnTutorialWait()
    {
        if (CurrentTutorial != null && OnTutorialWaiting != null)
            OnTutorialWaiting(CurrentTutorial);
    }

	/// <summary>
	/// Uses the first tutorial of the given type; a type with no tutorial counts as not complete.
	/// </summary>
	public bool IsComplete( Tutorial.TutorialType type )
	{
		for( int i = 0; i < Tutorials.Count; i++ )
		{
			if( Tutorials[ i ].Type == type )
			{
				return Tutorials[ i ].Complete;
			}
		}

		return false;
	}

	public bool IsInProgress( Tutorial.TutorialType type )
	{
		// The current tutorial counts as in progress even while it is still waiting inside
		// StartTutorialDelayed.
		if( CurrentTutorial != null && CurrentTutorial.Type == type )
			return true;

		for( int i = 0; i < Tutorials.Count; i++ )
		{
			if( Tutorials[ i ].Type == type )
			{
				return Tutorials[ i ].InProgress;
			}
		}

		return false;
	}

	private void DebugCheckConfigs ()
	{
	}

    /// <summary>
    /// Completes every tutorial, then rebuilds the unlocks through Unlock, which skips None and
    /// refreshes the shop for ShopScreen.
    /// </summary>
    public void SkipTutorial()
    {
        for(int i = 0; i < Tutorials.Count; i++)
        {
            Tutorials[i].DebugComplete();
        }

        m_unlockables.Clear();
        var values = Enum.GetValues(typeof(Unlockable));
        foreach (Unlockable unlockable in values)
        {
            Unlock(unlockable);
        }

        ClickerGameController.Instance._clickerUIController.RefreshButtons();
    }

    /// <summary>
    /// Adds every enum member directly, None included, bypassing Unlock and its ShopScreen refresh.
    /// </summary>
    public void DebugUnlockAll()
	{
		m_unlockables.Clear();
		var values = Enum.GetValues( typeof(Unlockable) );
		foreach( Unlockable unlockable in values )
		{
			m_unlockables.Add(unlockable);
		}

		ClickerGameController.Instance._clickerUIController.RefreshButtons();
    }


    /// <summary>
    /// Saved unlock entries are parsed back from their string form, so renaming a member affects
    /// whether saved unlocks load.
    /// </summary>
    public enum Unlockable
    {
        None,
		PressureGaugeScreen,
		UpgradesScreen,
		DoomsdayScreen,
		ShopScreen,
		PresentsWithCoins,
		PresentsWithShares,
		PresentsWithGold,
        Enviroments,
        MultiBuyButton,
    }
}
