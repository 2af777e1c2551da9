/*
 * Passes each changed key given to OnKeyValueChanged on to any handlers on the static
 * OnKeyValueChangedEvent; with no handlers nothing happens.
 */
using System;
using UnityEngine;

public class CloudNotifications : MonoBehaviour
{
    public static Action<string> OnKeyValueChangedEvent;

    public void OnKeyValueChanged(string key)
    {
        if (OnKeyValueChangedEvent != null)
        {
            OnKeyValueChangedEvent(key);
        }
    }
}
