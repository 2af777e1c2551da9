/*
 * Animator state behaviour that, per inspector flags, restores game input when its state is
 * entered or exited, by unblocking the UI controller and making the game controller's canvas group
 * interactable again.
 */
using UnityEngine;

public class DoomsdaySequenceBehaviour : StateMachineBehaviour
{
	public bool UnblockInputOnExit;
	public bool UnblockInputOnEnter;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if( UnblockInputOnEnter )
		{
			ClickerGameController.Instance._clickerUIController.UnblockInput();
			ClickerGameController.Instance.GetComponent<CanvasGroup>().interactable = true;
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if( UnblockInputOnExit )
		{
			ClickerGameController.Instance._clickerUIController.UnblockInput();
			ClickerGameController.Instance.GetComponent<CanvasGroup>().interactable = true;
		}
	}
}
