/*
 * When its animator state exits, looks for an ITransitionAnimationHandler on the animator's
 * GameObject and calls the completion method that matches Type. Nothing happens without a handler,
 * and entering the state does nothing.
 */
using UnityEngine;

public class TransitionAnimationBehaviour : StateMachineBehaviour
{
	public enum TransitionType
	{
		EnterAnimation = 0,
		ExitAnimation,
		ReopenAnimation,
	}

	public TransitionType Type;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}

	//OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		var state = animator.GetComponent<ITransitionAnimationHandler>();

		if (state != null && Type == TransitionType.EnterAnimation)
		{
			state.OnEnterAnimationComplete();
		}
		else if (state != null && Type == TransitionType.ExitAnimation)
		{
			state.OnExitAnimationComplete();
		}
		else if (state != null && Type == TransitionType.ReopenAnimation)
		{
			state.OnReopenAnimationComplete();
		}
	}
}
