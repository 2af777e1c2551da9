/*
 * Invokes OnClick when a mouse-down lands on this object's required collider.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider))]
public class Touchable3D : MonoBehaviour
{
    public UnityEvent OnClick;

    private void Awake()
    {
        // This is a global physics setting: it lets queries hit trigger colliders, so trigger
        // colliders can receive clicks too.
        Physics.queriesHitTriggers = true;
    }

    private void OnMouseDown()
    {
        if (OnClick != null)
        {
            OnClick.Invoke();
        }
    }
}
