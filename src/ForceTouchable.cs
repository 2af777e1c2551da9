/*
 * Turns hard presses into press and release events. Each time a raycast tests this graphic, it
 * compares every touch's pressure, divided by that touch's maximum, against the
 * ForceTouchableManager threshold. For example, 3 of 6 gives 0.5, which passes the default 0.5. A
 * passing touch fires ForceTouchTrigger's down event once per press. Release fires when a later
 * raycast finds no passing touch, or when Update sees no touches at all.
 */
using UnityEngine;

[RequireComponent(typeof(ForceTouchTrigger))]
public class ForceTouchable : Touchable
{
    private bool Touched { get; set; }

    public override bool Raycast(Vector2 sp, Camera eventCamera)
    {
        if (gameObject.activeInHierarchy && isActiveAndEnabled && Input.touchPressureSupported && Input.touchCount > 0)
        {
            Touch[] touches = Input.touches;
            foreach (Touch touch in touches)
            {
                float normalized = touch.pressure / touch.maximumPossiblePressure;
                if (normalized >= SingletonInstance<ForceTouchableManager>.Instance.Threshold)
                {
                    if (!Touched)
                    {
                        var trigger = GetComponent<ForceTouchTrigger>();
                        trigger.OnPointerDown();
                        Touched = true;
                    }
                    // A hard press still returns false, so the raycaster never adds this graphic
                    // as a hit; only the trigger's events react.
                    return false;
                }
            }
        }

        if (Touched)
        {
            FinishTouches();
        }

        return false;
    }

    private void Update()
    {
        if (Touched && Input.touches.Length <= 0)
        {
            FinishTouches();
        }
    }

    private void FinishTouches()
    {
        var trigger = GetComponent<ForceTouchTrigger>();
        trigger.OnPointerUp();
        Touched = false;
    }
}
