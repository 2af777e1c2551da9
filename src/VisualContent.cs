/*
 * VisualContent shows or hides its Node object. The GameObject extensions forward to it when the
 * component is present. Without it, SetVisible does nothing and IsVisible reports true.
 */
using UnityEngine;

public class VisualContent : MonoBehaviour
{
	public GameObject Node;

	public void SetVisible(bool visible)
	{
		Node.SetActive(visible);
	}
}

public static class VisualContentExtensions
{
	public static void SetVisible(this GameObject obj, bool visible)
	{
		var p = obj.GetComponent<VisualContent>();
		if(p != null)
			p.SetVisible(visible);
	}

	public static bool IsVisible(this GameObject obj)
	{
		var p = obj.GetComponent<VisualContent>();
		if (p != null)
			return p.Node.activeSelf;

		return true;
	}
}
