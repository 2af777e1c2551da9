/*
 * Sizes this RectTransform to a per-axis fraction of Parent's rect, e.g. Proportion (0.5, 0.25) on
 * a 400 by 200 parent gives 200 by 50. The size is applied once Parent has a non-zero width or
 * height, and again on every PreLayout call from the layout listener base.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(RectTransform))]
public class ProportionalDimensions : StaticLinearLayoutListener
{
	public RectTransform Parent;
	public Vector2 Proportion;

	void Awake()
	{
		StartCoroutine(WaitForParentInitialisation());
	}

    // Listener overrides
    public override void PreLayout()
    {
        SetDimensions();
    }

    // Functionality
    private IEnumerator WaitForParentInitialisation()
    {
        // Waits until the parent has been laid out, because sizing against a zero rect would
        // collapse this one.
        yield return new WaitUntil(() => (Parent != null && (Parent.rect.height != 0.0f || Parent.rect.width != 0.0f )));
        SetDimensions();
    }

    private void SetDimensions()
    {
        if (Parent != null)
        {
            RectTransform rect = transform as RectTransform;

            float width, height;
            width = Parent.rect.width * Proportion.x;
            height = Parent.rect.height * Proportion.y;

            // Sizes are set relative to the current anchors, so anchor placement is kept.
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }
    }
}
