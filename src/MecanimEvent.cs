/*
 * Abstract animator state behaviour that fires serialized UnityEvents when its state is entered or
 * exited. In array order, it invokes every entry whose Trigger matches that moment. Derived types
 * are what get attached to states.
 */
using UnityEngine;

public abstract class MecanimEvent : StateMachineBehaviour 
{
	public enum Trigger
	{
		Enter,
		Exit,
	}

	[System.Serializable]
	public class AnimationEvent
	{
		public Trigger Trigger;
		public UnityEngine.Events.UnityEvent Event;
	}

	public AnimationEvent[] Events;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		for (int i=0; i<Events.Length; i++)
		{
			if (Events[i].Trigger == Trigger.Enter)
			{
				Events[i].Event.Invoke();
			}
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		for (int i=0; i<Events.Length; i++)
		{
			if (Events[i].Trigger == Trigger.Exit)
			{
				Events[i].Event.Invoke();
			}
		}
	}
}
