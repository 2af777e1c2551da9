/*
 * Turns a press-and-release drag, from the first touch or else the left mouse button, into a left
 * or right shift of casinoSelector. The press-to-release vector must be at least minSwipeLength
 * pixels long and more horizontal than vertical. Short or vertical drags shift nothing; a drag
 * that is too short only sets the static swipeDirection to None.
 */
using UnityEngine;

public class SwipeManager : MonoBehaviour {

	private Vector2 firstPressPos;
	private Vector2 secondPressPos;
	private Vector2 currentSwipe;

	public float minSwipeLength = 50f;

	public CasinoUISelector casinoSelector;

	public static Swipe swipeDirection;

	private static SwipeManager _instance;
	public static SwipeManager Instance {
		get {
			if(_instance == null) {
				_instance = FindObjectOfType<SwipeManager>();
			}
			return _instance;
		}
	}

	// Update is called once per frame
	void Update () {
		DetectSwipe();
		// Unity reports touches as mouse input by default, so the mouse path runs only while no
		// touch is present; this keeps one gesture from shifting twice.
		if (Input.touchCount == 0) {
			DetectButtonSwipe();
		}
	}

	public void DetectSwipe() {
		if (Input.touches.Length > 0) {
			Touch t = Input.GetTouch (0);
			if (t.phase == TouchPhase.Began) {
				firstPressPos = new Vector2 (t.position.x, t.position.y);
			}
			if (t.phase == TouchPhase.Ended) {
				secondPressPos = new Vector2 (t.position.x, t.position.y);

				currentSwipe = new Vector3 (secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);

                // Example: a press at (100,200) and release at (40,210) give (-60,10), about 60.8
                // long, which passes the default of 50. Since |x| > |y| and x < 0, ShiftLeft runs.
                if(currentSwipe.magnitude < minSwipeLength) {
					swipeDirection = Swipe.None;
					return;
				}

				currentSwipe.Normalize ();

				if (secondPressPos != firstPressPos) {
					if (Mathf.Abs (currentSwipe.x) > Mathf.Abs (currentSwipe.y)) {
						if(currentSwipe.x < 0) {
							casinoSelector.ShiftLeft();
						}
						else { 
							casinoSelector.ShiftRight();
						}
					}
					else if (currentSwipe.y < 0f) {
					}
				}
			}
		} else {
			swipeDirection = Swipe.None;
		}

	}

	public void DetectButtonSwipe() {
		if (Input.GetMouseButtonDown (0)) {
			firstPressPos = new Vector2 (Input.mousePosition.x, Input.mousePosition.y);
		}
		if (Input.GetMouseButtonUp (0)) {
			secondPressPos = new Vector2 (Input.mousePosition.x, Input.mousePosition.y);
			currentSwipe = new Vector2 (secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);
			if (currentSwipe.magnitude < minSwipeLength) {
				swipeDirection = Swipe.None;
				return;
			}

			currentSwipe.Normalize ();

			if (secondPressPos != firstPressPos) {
				if (Mathf.Abs (currentSwipe.x) > Mathf.Abs (currentSwipe.y)) {
					if(currentSwipe.x < 0) {
						casinoSelector.ShiftLeft();
					}
					else { 
						casinoSelector.ShiftRight();
					}
				}
				else if (currentSwipe.y < 0f) {
				}
			}
			else {
				swipeDirection = Swipe.None;
			}
		}
	}
}
