/*
 * Counters a canvas's scaling so this object keeps a constant size. It recomputes on enable and
 * whenever the canvas transform is flagged as changed, in edit mode too. With a CanvasScaler it
 * uses the scaler's blend of width and height; without one it inverts the canvas's local scale on
 * each axis. The scale is registered as driven, so the editor shows it as controlled by this
 * component.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class InverseScaleTransform : MonoBehaviour
{
    public RectTransform Canvas;

    private DrivenRectTransformTracker DrivenRectTransformTracker;

    private void OnEnable()
    {
        UpdateScale();
    }

    private void OnDisable()
    {
        // Releases the driven scale properties so they can be edited again while disabled.
        DrivenRectTransformTracker.Clear();
    }

    private void Update()
    {
        // Recomputes only when the canvas transform has been flagged as changed.
        if (Canvas != null && Canvas.hasChanged)
        {
            UpdateScale();
        }
    }

    private void UpdateScale()
    {
        // Clearing before recomputing keeps the driven set matched to this pass.
        DrivenRectTransformTracker.Clear();

        if (Canvas != null)
        {
            CanvasScaler scaler = Canvas.gameObject.GetComponent<CanvasScaler>();
            if (scaler != null)
            {
                // Weight given to width: matchWidthOrHeight 0 uses only width, 1 uses only height.
                float ScaleLogFactor = 1.0f - scaler.matchWidthOrHeight;
                float Ref = ScaleLogFactor * scaler.referenceResolution.x + scaler.matchWidthOrHeight * scaler.referenceResolution.y;
                float Real = ScaleLogFactor * Screen.width + scaler.matchWidthOrHeight * Screen.height;
                // Ratio of reference size to real size along the blended axis; e.g. a reference
                // width of 1080 on a 2160-pixel-wide screen with match 0 gives 0.5.
                float CanvasFactor = Ref / Real;
                Vector3 CanvasScale = new Vector3(CanvasFactor, CanvasFactor, CanvasFactor);
                transform.localScale = CanvasScale;
            }
            else
            {
                Vector3 CanvasScale = Canvas.localScale;
                // A zero axis stays zero instead of being divided; otherwise each axis is
                // inverted, e.g. a canvas scale of 2 becomes 0.5.
                CanvasScale.x = (CanvasScale.x == 0.0f) ? 0.0f : 1.0f / CanvasScale.x;
                CanvasScale.y = (CanvasScale.y == 0.0f) ? 0.0f : 1.0f / CanvasScale.y;
                CanvasScale.z = (CanvasScale.z == 0.0f) ? 0.0f : 1.0f / CanvasScale.z;
                transform.localScale = CanvasScale;
            }

            RectTransform rectTransform = transform as RectTransform;
            if (rectTransform != null)
            {
                // Scale axes are marked as driven only when this object has a RectTransform.
                DrivenRectTransformTracker.Add(gameObject, rectTransform,
                    DrivenTransformProperties.ScaleX | DrivenTransformProperties.ScaleY | DrivenTransformProperties.ScaleZ);
            }
        }
    }
}
