/*
 * Button handler that opens the IAP store only when the shop screen is unlocked and ads aren't
 * removed.
 */
using UnityEngine;

public class GoToIAPStore : MonoBehaviour {

	public void OnButtonClicked()
	{
		if (TutorialManager.Instance.IsUnlocked(TutorialManager.Unlockable.ShopScreen))
		{
			Debug.Log("OnButtonClicked");
			if (!AdUtils.getIsRemoveAd())
			{
				ClickerGameController.Instance._clickerUIController.OpenIAPStore();
			}
		}
	}
}
