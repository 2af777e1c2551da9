/*
 * Holds a shared alpha value and a set of graphics; enabling it does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiNufDarkenator : MonoBehaviour
{
    public static float s_alphaValue = 0.8f;

    public Graphic[] DarkenatorObjects;

    private void OnEnable()
    {
    }
}
