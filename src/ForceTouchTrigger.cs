/*
 * Turns pointer presses into two inspector-assigned UnityEvents, OnMouseDown and OnMouseUp. They
 * fire either from the event system's pointer callbacks or from the parameterless overloads that
 * ForceTouchable calls directly.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ForceTouchTrigger : MonoBehaviour, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler
{
    public UnityEvent OnMouseDown;
    public UnityEvent OnMouseUp;

    public void OnPointerDown(PointerEventData eventData)
    {
        OnMouseDown.Invoke();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        OnMouseUp.Invoke();
    }

    public void OnPointerDown()
    {
        OnMouseDown.Invoke();
    }

    public void OnPointerUp()
    {
        OnMouseUp.Invoke();
    }
}
