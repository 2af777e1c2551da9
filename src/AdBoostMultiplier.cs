/*
 * Shows the active earnings-boost multiplier and its remaining time each frame, reading all state
 * from AdBoostManager. The display uses either the normal UI objects or the IVI set. An extra
 * multiplier above 1 overrides the current multiplier and moves the display to the IVI set. When
 * the extra multiplier changes, UpdateAdButtons switches the toggles from drone boost back to the
 * normal ad once the extra boost has ended. If the controller is still spinning, a coroutine waits
 * before switching. m_droneBoostActiveLastFrame links the two: Update sets it and UpdateAdButtons
 * clears it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AdBoostMultiplier : MonoBehaviour
{
	public GameObject CurrentMultiplierContainer;
	public Text CurrentMultiplierText;

	public GameObject RemainingTimeContainer;
	public Text RemainingTimeText;

	public GameObject InactiveMultiplierContainer;

	public GameObject IviContainer;
	public GameObject IviCurrentMultiplierContainer;
	public Text IviCurrentMultiplierText;
	public GameObject IviRemainingTimeContainer;
	public Text IviRemainingTimeText;

	public DCToggle NormalAdToggle;
	public DCToggle DroneBoostToggle;

	public AdBoostController AdBoostController;

	/// <summary>
	/// Latched true by Update while an extra boost runs and cleared only in UpdateAdButtons, so the
	/// toggle switch happens once per boost.
	/// </summary>
	private bool m_droneBoostActiveLastFrame;

	/// <summary>
	/// Set before the delayed coroutine starts; the coroutine exits at once if it is false and
	/// clears it after switching.
	/// </summary>
	private bool m_delayedToggleChange;

	public int XSize = 40;

	#region Monobehaviour

	private void Awake()
	{
		AdBoostManager.Instance.onExtraMultiplierChanged += UpdateAdButtons;
	}

	private void Update()
	{
		int currentMultiplier = AdBoostManager.Instance.CurrentMultiplier;

		// The extra multiplier wins when above 1: CurrentMultiplier 2 with ExtraMultiplier 4 shows
		// 4, while ExtraMultiplier 1 leaves 2.
		if(AdBoostManager.Instance.ExtraMultiplier > 1)
			currentMultiplier = AdBoostManager.Instance.ExtraMultiplier;

		bool isBoostingEarnings = (currentMultiplier > 1);
		// The IVI display is only used when its text field is assigned; otherwise an extra boost
		// is shown in the normal text objects.
		bool isUsingIVI = AdBoostManager.Instance.ExtraMultiplier > 1 && IviCurrentMultiplierText != null;

		if(AdBoostManager.Instance.ExtraMultiplier > 1)
			m_droneBoostActiveLastFrame = true;

		if(CurrentMultiplierText != null)
		{
			CurrentMultiplierText.gameObject.SetActive(TutorialManager.Instance.IsUnlocked(TutorialManager.Unlockable.PressureGaugeScreen) && currentMultiplier > 1 && !isUsingIVI);
			// Rich-text size tag shrinks the x, so 3 with XSize 40 gives "3<size=40>x</size>";
			// values of 0 or less are shown as 1.
			CurrentMultiplierText.text = string.Format("{0}<size={1}>x</size>", currentMultiplier <= 0 ? 1 : currentMultiplier, XSize);
			
		}

		if(IviCurrentMultiplierText != null)
		{
			IviCurrentMultiplierText.gameObject.SetActive(TutorialManager.Instance.IsUnlocked(TutorialManager.Unlockable.PressureGaugeScreen) && currentMultiplier > 1 && isUsingIVI);
			IviCurrentMultiplierText.text = string.Format("{0}<size={1}>x</size>", currentMultiplier <= 0 ? 1 : currentMultiplier, XSize);
			
		}

		if(CurrentMultiplierContainer != null)
		{
			CurrentMultiplierContainer.SetActive(isBoostingEarnings);
		}

		if(RemainingTimeContainer != null)
		{
			RemainingTimeContainer.SetActive(isBoostingEarnings);
		}

		if(RemainingTimeText != null)
		{
			// When IVI is in use, the extra boost's remaining time is shown instead of the normal
			// boost's.
			RemainingTimeText.text = ClickerHelpers.DoubleToTime
			(isUsingIVI == false ?
			  AdBoostManager.Instance.BoostTimeRemaining :
			  AdBoostManager.Instance.ExtraBoostTimeRemaining);
		}

		if(IviContainer != null)
		{
			IviContainer.SetActive(isUsingIVI);
		}

		if(IviCurrentMultiplierContainer != null)
		{
			IviCurrentMultiplierContainer.SetActive(isBoostingEarnings && isUsingIVI);
		}

		if(IviRemainingTimeContainer != null)
		{
			IviRemainingTimeContainer.SetActive(isBoostingEarnings && isUsingIVI);
		}

		if(IviRemainingTimeText != null)
		{
			IviRemainingTimeText.text = ClickerHelpers.DoubleToTime
			(isUsingIVI == false ?
			 AdBoostManager.Instance.BoostTimeRemaining :
			 AdBoostManager.Instance.ExtraBoostTimeRemaining);
		}

		if(InactiveMultiplierContainer != null)
		{
			InactiveMultiplierContainer.SetActive(!isBoostingEarnings);
		}

		if(CurrentMultiplierContainer != null)
		{
			CurrentMultiplierContainer.SetActive(isBoostingEarnings);
		}
	}

	#endregion

	#region AdButtonTogging

	public void UpdateAdButtons()
	{
		if(NormalAdToggle != null && DroneBoostToggle != null && AdBoostController != null)
		{
			// Acts only on the transition from an active extra boost to ExtraMultiplier exactly 1;
			// other values leave the latch set.
			if(m_droneBoostActiveLastFrame && AdBoostManager.Instance.ExtraMultiplier == 1)
			{
				m_droneBoostActiveLastFrame = false;

				if(DroneBoostToggle.isOn)
				{
					// The switch is deferred while spinning so the toggles do not change mid-spin.
					if(AdBoostController.IsSpinning)
					{
						m_delayedToggleChange = true;
						StartCoroutine(DelayedUpdateAdButtonsEnumerable());
					}
					else
					{
						//Switch our buttons to "Normal Ad is Active"
						DroneBoostToggle.SetIsOnStateSilently(false);
						NormalAdToggle.SetIsOnStateSilently(true);
					}
				}
			}
		}
	}

	private IEnumerator DelayedUpdateAdButtonsEnumerable()
	{
		if(!m_delayedToggleChange)
			yield break;

		// A negative remaining time skips the wait and switches the toggles immediately.
		if(AdBoostManager.Instance.ExtraBoostTimeRemaining >= 0)
		{
			yield return new WaitWhile(() => AdBoostController.IsSpinning);
		}

		m_delayedToggleChange = false;
		DroneBoostToggle.SetIsOnStateSilently(false);
		NormalAdToggle.SetIsOnStateSilently(true);
	}

	#endregion
}
