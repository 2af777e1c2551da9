/*
 * Listens to the TutorialManager that RequireComponent guarantees on the same GameObject. When a
 * CauseDoomsday tutorial starts, it opens the doomsday popup; every other tutorial type, and every
 * tutorial end, does nothing.
 */
using MelriLor.Core;

[UnityEngine.RequireComponent(typeof(TutorialManager))]
public class TutorialEventHandler : UnityEngine.MonoBehaviour 
{
	TutorialManager Manager
	{
		get;
		set;
	}

	void Awake()
	{
		Manager = GetComponent<TutorialManager>();

		Manager.OnTutorialStarted += OnTutorialStarted;
		Manager.OnTutorialEnded += OnTutorialEnded;
	}

	void OnTutorialStarted (Tutorial tutorial)
	{
		switch(tutorial.Type)
		{		
		case Tutorial.TutorialType.CauseDoomsday:
			ShowNUFDoomsdayScreen();
			break;
			
		default:
				break;
		}
	}

	void OnTutorialEnded (Tutorial tutorial)
	{
	}

	void ShowNUFDoomsdayScreen()
	{
		ClickerGameController.Instance._clickerUIController.OpenDoomsdayPopup ();
	}
}
