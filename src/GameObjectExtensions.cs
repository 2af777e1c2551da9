/*
 * Moves an object under a locator and resets its local position, rotation and scale so it sits
 * exactly at the locator.
 */
using UnityEngine;

public static class GameObjectExtensions
{
    public static void Reparent(this GameObject obj, Transform locator)
    {
        obj.transform.SetParent(locator, false);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.transform.localRotation = Quaternion.identity;
    }
}
