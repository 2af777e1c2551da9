using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Displays one collection slot in exactly one of three states: empty when no oddball is given, not
/// owned while it is locked, and owned once unlocked, with the oddball's sprite shown in the latter
/// two.
/// </summary>
public class OddballUICollectionItem : MonoBehaviour
{
	public GameObject NonExistentContainer;

	public GameObject NotOwnedContainer;
	public Image NotOwnedImage;

	public GameObject OwnedContainer;
	public Image OwnedImage;

	Oddball Oddball { get; set; }

	public void Refresh(Oddball oddball)
	{
		Oddball = oddball;
		NonExistentContainer.SetActive(false);
		NotOwnedContainer.SetActive(false);
		OwnedContainer.SetActive(false);

		if (oddball == null)
		{
			NonExistentContainer.SetActive(true);
			return;
		}
		else if (!oddball.IsUnlocked)
		{
			NotOwnedContainer.SetActive(true);
			NotOwnedImage.sprite = oddball.Data.Sprite;
		}
		else if (oddball.IsUnlocked)
		{
			OwnedContainer.SetActive(true);
			OwnedImage.sprite = oddball.Data.Sprite;
		}
	}

	public void OnButtonClicked()
	{
		// Empty slots ignore clicks; otherwise the stored oddball opens in the individual popup if
		// it has that component.
		if (Oddball != null)
		{
			var popup = SingletonInstance<PopupManager>.Instance.Get("OddballIndividualPopup");
			var pop = popup.GetComponent<OddballUIIndividualPopup>();

			if(pop)
			{
				pop.OpenPopup(Oddball);
			}
		}
	}
}
