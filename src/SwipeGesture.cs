/*
 * Forwards the swipe controller's left and right shifts to the game's arrow selector. It does so
 * only while this component is enabled and the static SwipeEnabled flag, false by default, is set.
 */
using UnityEngine;

public class SwipeGesture : MonoBehaviour
{
	public static bool SwipeEnabled = false;
	
	bool InternalSwipeEnabled = false;
	
	#region GUI stuff

	void Start(){
		MelriLor.Core.Singleton<SwipeController>.Instance.ShiftLeft += this.ShiftLeft;
		MelriLor.Core.Singleton<SwipeController>.Instance.ShiftRight += this.ShiftRight;
	}
	
	void OnEnable()
	{
		this.InternalSwipeEnabled = true;
	}
	
	void OnDisable()
	{
		this.InternalSwipeEnabled = false;
	}
	
	void ShiftLeft()
	{
		if(this.InternalSwipeEnabled && SwipeEnabled) ClickerGameController.Instance.arrowSelector.ShiftLeft();
	}
	
	void ShiftRight()
	{
		if(this.InternalSwipeEnabled && SwipeEnabled) ClickerGameController.Instance.arrowSelector.ShiftRight();
	}
	
	#endregion
}
