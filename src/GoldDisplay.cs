using UnityEngine;
using UnityEngine.UI;

public class GoldDisplay : MonoBehaviour
{
	public Text GoldText;

	public void Start()
	{
		// Subscribed in Start and removed only at destroy, so it keeps getting gold updates while
		// disabled.
		ClickerGameController.GoldChangedEvent += OnGoldChanged;
	}

	private void OnDestroy()
	{
		ClickerGameController.GoldChangedEvent -= OnGoldChanged;
	}

	private void OnEnable()
	{
		// Refreshes on every enable because changes made while the object was disabled are not
		// shown.
		OnGoldChanged(ClickerGameController.Instance.CurrentGoldTotal);
	}

	private void OnGoldChanged(double newValue)
	{
		if (GoldText != null)
		{
			// N0 shows whole numbers with group separators, using the current culture.
			GoldText.SetText(newValue.ToString("N0"));
		}
	}
}
