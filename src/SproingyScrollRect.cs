using UnityEngine.UI;

/// <summary>
/// The scroll view of a sector's rooms; scrolls as a plain ScrollRect.
/// </summary>
public class SproingyScrollRect : ScrollRect
{
}
