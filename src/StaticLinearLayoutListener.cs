/*
 * Base for child components that Layout calls through PreLayout before placing them.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public abstract class StaticLinearLayoutListener : MonoBehaviour
{
	public abstract void PreLayout();
}
