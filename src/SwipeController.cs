using UnityEngine;

using System;

/// <summary>
/// Swipe gesture.
/// This class takes care of the swiping gesture which allows the user to shift sectors
/// </summary>
public class SwipeController : MelriLor.Core.Singleton<SwipeController>
{
	public static bool GlobalSwipeEnabled = true;

	Vector2 initialTouchPos;
	float initialTime;
	float swipePixels;
	bool doSwipe;
	
	public Action ShiftLeft;
	public Action ShiftRight;
	
	void Awake()
	{
		// The swipe threshold is a fifth of the screen width but at least 32 pixels; a 1080-wide
		// screen needs 216.
		this.swipePixels = Mathf.Max(32.0f, Screen.width * 0.2f);
		this.doSwipe = false;
	}
	
	// Update is called once per frame
	void Update()
	{
		// Both handlers must be attached before any swipe is read, because PerformSwipe invokes
		// them without a check.
		if (this.ShiftLeft == null || this.ShiftRight == null) return;
		if(!GlobalSwipeEnabled) return;
		
	    if (Input.touchCount > 0)
	    {
	        Touch touch = Input.GetTouch (0);
	        switch (touch.phase)
	        {
	            // Start of the touch
	            case TouchPhase.Began:
	                this.initialTouchPos = touch.position;
					this.initialTime = Time.realtimeSinceStartup;
	                this.doSwipe = true;
	                break;

	            default:
	                // doSwipe stays false after one shift, so a single touch yields at most one
	                // shift.
	                if (this.doSwipe && touch.phase == TouchPhase.Moved)
	                    this.PerformSwipe(touch.position);
	                break;
	        }
	    }	
	}
		
	// Performs the swipe checks to see if we let the user shift sector left or right
	void PerformSwipe(Vector2 pos)
	{
		// We want to reset the initial touch position if no swipe is performed
		if (Time.realtimeSinceStartup - this.initialTime > 3f) // 3 second threshold
		{
			this.initialTouchPos = pos;
			this.initialTime = Time.realtimeSinceStartup;
			return;
		}
		
		// Get the delta
		Vector2 delta = pos - this.initialTouchPos;
		
		float xMag = Mathf.Abs(delta.x);
		if(xMag > this.swipePixels)
		{
			// Make sure this is a horizontal swipe
			if(Mathf.Abs(delta.y) > xMag * 0.75f)
			{
				this.initialTouchPos = pos;
				this.initialTime = Time.realtimeSinceStartup;
				return;
			}
			
			this.doSwipe = false;
			
			// Swipe right - shift to left sector
			if(delta.x > 0.0f) this.ShiftLeft();
			
			// Swipe left - shift to right sector
			else this.ShiftRight();
		}
	}
}
