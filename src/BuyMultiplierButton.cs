/*
 * Cycles the purchase quantity through 1, 10 and 50. The choice is saved in PlayerPrefs on
 * disable, restored on Start and pushed to ClickerGameController.PurchaseMulitplier on each
 * Refresh. When the game controller is not yet ready, SetMultiBuyButtonInteractable waits for
 * GoodToGo before refreshing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BuyMultiplierButton : MonoBehaviour
{
	public Text MultiplierLabel;
	public GameObject[] MultiplierIndicators;

	public DCButton multibuyButton;

	int[] BuyMultipliers = new int[] { 1, 10, 50 };

	public int CurrentMultiplier
	{
		get
		{
			// CurrentIndex selects the quantity, so index 2 gives 50.
			return BuyMultipliers[CurrentIndex];
		}
	}

	public void ResetState()
	{
		CurrentIndex = 0;
		Refresh();
	}

	private int CurrentIndex
	{
		get;
		set;
	}

	void Start()
	{
		CurrentIndex = PlayerPrefs.GetInt("BuyMultiplier", 0);
		Refresh();
	}
	
	void OnDisable()
	{
		PlayerPrefs.SetInt("BuyMultiplier", CurrentIndex);
	}

	public void Refresh()
	{
		SetMultiButtonLights();

		// The "+N" label is shown only while the button is interactable, and is blank otherwise.
		if(multibuyButton.interactable)
		{
			MultiplierLabel.text = "+" + CurrentMultiplier;
		}
		else
		{
			MultiplierLabel.text = string.Empty;
		}

		ClickerGameController.Instance.PurchaseMulitplier = CurrentMultiplier;
	}

	public void OnClick()
	{
		// Wraps around: from index 2 (50) the next click returns to index 0 (1).
		CurrentIndex = (CurrentIndex + 1) % BuyMultipliers.Length;
		// The first click clears the call-to-action highlight set by SetMultiBuyButtonHighlighted.
		if (multibuyButton.CallToActionEnabled)
		{
			multibuyButton.CallToActionEnabled = false;
		}
		Refresh();
	}

	private void SetMultiButtonLights()
	{
		if(MultiplierIndicators != null)
		{
			for(int i = 0; i < MultiplierIndicators.Length; i++)
			{
				MultiplierIndicators[i].SetActive(i == CurrentIndex);
			}
		}
	}

	public void SetMultiBuyButtonHighlighted()
	{
		multibuyButton.interactable = true;
		multibuyButton.CallToActionEnabled = true;
	}

	public void SetMultiBuyButtonInteractable(bool isInteractable)
	{
		multibuyButton.interactable = isInteractable;
		MultiplierLabel.gameObject.SetActive(isInteractable);

		if(ClickerGameController.Instance.GoodToGo)
		{
			Refresh();
		}
		else
		{
			StartCoroutine(RefreshCoroutine());
		}
	}

	private IEnumerator RefreshCoroutine()
	{
		// Defers the refresh because Refresh writes to ClickerGameController, and does it once
		// GoodToGo becomes true.
		yield return new WaitUntil(() => ClickerGameController.Instance.GoodToGo);
		Refresh();
	}
}
