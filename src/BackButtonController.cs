/*
 * Registers the button with the UI controller while enabled. A back press clicks it only if it is
 * active, enabled and interactable.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class BackButtonController : MonoBehaviour
{
	public int Priority;
	
	void OnEnable()
	{
		ClickerGameController.Instance._clickerUIController.AddBackButton(this);
	}
	
	void OnDisable()
	{
		ClickerGameController.Instance._clickerUIController.RemoveBackButton(this);
	}
	
	public void OnBackButtonPressed()
	{
		Button button = GetComponent<Button>();
		
		if(gameObject.activeInHierarchy && button.enabled && button.interactable)
		{
			button.onClick.Invoke();
		}
	}
}
