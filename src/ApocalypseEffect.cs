/*
 * Forwards environment-swap and animation-complete calls to the assigned DoomsdayScreenController.
 */
using UnityEngine;

public class ApocalypseEffect : MonoBehaviour 
{
	public DoomsdayScreenController Controller { get; set; }

	public void SwapEnvironments()
	{
		Controller.SwapEnvironments();
	}

	public void OnAnimationComplete()
	{
		Controller.OnDoomsdayAnimationComplete();
	}
}
