/*
 * Shows the oddball collection for one of six environments, ten slots at a time, and lets the
 * player step between environments with the buttons or with swipes. Opening disables the general
 * swipe gesture, routes the swipe controller's shifts to this popup and lowers the music. Close
 * undoes each of these, so every Open needs a matching Close, or the shift handlers are added
 * twice.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Core;

public class OddballUICollectionPopup : MonoBehaviour
{
	public Popup Popup;

	public Text TitleText;
	public string TitleString;
	public Text EnvironmentText;

	[Header("Population")]
	public GameObject ItemTemplate;
	public Transform ItemContainer;

	[Header("Navigation")]
	public DCButton PreviousButton;
	public DCButton NextButton;

	public Animation Animation;
	public AnimationClip PreviousAnimation;
	public AnimationClip NextAnimation;

    private bool PreviousSwipeEnabled = true;
    private float PreviousVolume = 1.0f;
    /// <summary>
    /// Open fades to the current music volume divided by this, so 0.9 becomes 0.3 over one second;
    /// Close fades back to PreviousVolume.
    /// </summary>
    private static float MusicVolumeScale = 3.0f;

	int m_currentIndex = 0;
	public int CurrentIndex
	{
		get { return m_currentIndex; }
		private set
		{
			m_currentIndex = value;
			RefreshNavigationButtons();
		}
	}
	OddballUICollectionItem[] Items { get; set; }

	void Awake()
	{
		// Ten slots, matching the loop in RefreshEnvironment, which asks the manager for slots 0
		// to 9 of the current room.
		Items = new OddballUICollectionItem[10];

		for (int i = 0; i < 10; i++)
		{
			GameObject item = Object.Instantiate(ItemTemplate);
			item.transform.SetParent(ItemContainer, false);
			Items[i] = item.GetComponent<OddballUICollectionItem>();
		}
	}

	public void Open()
	{
		RefreshNavigationButtons();
		RefreshEnvironment();
		Popup.OpenPopup();

        PreviousSwipeEnabled = SwipeGesture.SwipeEnabled;
        SwipeGesture.SwipeEnabled = false;

		Singleton<SwipeController>.Instance.ShiftLeft += ShiftLeft;
		Singleton<SwipeController>.Instance.ShiftRight += ShiftRight;

        if (MusicManager.Instance.CurrentPlayingEvent != null)
        {
            MusicManager.Instance.FadeSpaceBaseMusic(MusicManager.Instance.CurrentPlayingEvent.Volume / MusicVolumeScale, 1f);
        }
    }

    /// <summary>
    /// Swipes only navigate when the matching button is interactable, so swiping past the first or
    /// last environment does nothing.
    /// </summary>
    public void ShiftRight()
    {
        if (NextButton.interactable)
        {
            NextEnvironment();
        }
    }

    public void ShiftLeft()
    {
        if (PreviousButton.interactable)
        {
            PreviousEnvironment();
        }
    }

	public void OpenAtEnvironment(int index)
	{
		CurrentIndex = index;
		Open();
	}

	public void PreviousEnvironment()
	{
		// Wraps from 0 to 5, though the Previous button is disabled at 0. The items are not
		// refreshed here: input stays blocked until OnScrollAnimationChangeEnvironment refreshes
		// them and unblocks it.
		CurrentIndex = (CurrentIndex - 1 + 6) % 6;
		Animation.Stop();
		Animation.Play(PreviousAnimation.name);
		ClickerGameController.Instance._clickerUIController.BlockInput();
	}

	public void NextEnvironment()
	{
		CurrentIndex = (CurrentIndex + 1) % 6;
		Animation.Stop();
		Animation.Play(NextAnimation.name);
		ClickerGameController.Instance._clickerUIController.BlockInput();
	}

	public void Close()
	{
		Popup.ClosePopup();

		//restore the previous swipe input state
        SwipeGesture.SwipeEnabled = PreviousSwipeEnabled;

		Singleton<SwipeController>.Instance.ShiftLeft -= ShiftLeft;
		Singleton<SwipeController>.Instance.ShiftRight -= ShiftRight;

        if (MusicManager.Instance.CurrentPlayingEvent != null)
        {
            MusicManager.Instance.FadeSpaceBaseMusic(PreviousVolume, 1f);
        }
    }

	public void OnScrollAnimationChangeEnvironment()
	{
		RefreshEnvironment();
		ClickerGameController.Instance._clickerUIController.UnblockInput();
	}

	void RefreshEnvironment()
	{
		var manager = OddballManager.Instance;

		int total, unique;
		manager.GetUniqueOddballCount(out unique, out total);

		// TitleString is its own fallback; with 4 unique of 12 total, the title reads as the name,
		// three spaces, then 4/12.
		string environmentName = LocalizationManager.Instance.GetLocalizedText(TitleString, TitleString);
		TitleText.text = string.Format("{0}   {1}/{2}", environmentName, unique, total);

		bool unlocked = false;
		for (int i = 0; i < Items.Length; i++)
		{
			var oddball = manager.GetOddballForRoom(CurrentIndex, i);
			Items[i].Refresh(oddball);
			if (oddball != null && oddball.IsUnlocked)
			{
				unlocked = true;
			}
		}

		var data = CurrencyGeneratorManager.Instance.GetGeneratorList(CurrentIndex);
		if (data != null)
		{
			// The environment name shows if any slot holds an unlocked oddball or the generator
			// list is purchased or visible; otherwise it reads ???, and with no list the text is
			// left as it was.
			if (unlocked)
			{
				EnvironmentText.SetText(data.Name);
			}
			else
			{
				var purchaseState = CurrencyGeneratorManager.Instance.GetPurchaseState(CurrentIndex);
				switch (purchaseState)
				{
					case CurrencyGeneratorList.PurchaseState.Purchased:
					case CurrencyGeneratorList.PurchaseState.PurchasableVisible:
					case CurrencyGeneratorList.PurchaseState.NotPurchasableVisible:
						EnvironmentText.SetText(data.Name);
						break;

					default:
						EnvironmentText.SetText("???");
						break;
				}
			}
		}
	}

	void RefreshNavigationButtons()
	{
		// An index outside 0 to 5, possible through OpenAtEnvironment, falls to the last branch
		// and enables both buttons.
		if (CurrentIndex == 0)
		{
			PreviousButton.interactable = false;
			NextButton.interactable = true;
		}
		else if (CurrentIndex == 5)
		{
			PreviousButton.interactable = true;
			NextButton.interactable = false;
		}
		else
		{
			PreviousButton.interactable = true;
			NextButton.interactable = true;
		}
	}
}
