/*
 * Lets a canvas add a parent depth on top of a reference Graphic's depth, with each instance
 * registering itself with SortOrderOverrideCanvasManager in Awake. The realDepth extension folds
 * that canvas depth and a graphic's input priority into one ordering value.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Core;

public class SortOrderOverrideCanvas : MonoBehaviour
{
    public Graphic ReferenceGraphic;

    private int m_parentDepth = 0;
    public int depth { get { return m_parentDepth + ReferenceGraphic.depth; } }

    void Awake() 
    {
        Singleton<SortOrderOverrideCanvasManager>.Instance.RegisterCanvas(this);    
    }

    public void UpdateParentDepth(int parentDepth)
    {
        m_parentDepth = parentDepth;
        // Marking the reference graphic dirty makes the new depth take effect on its next rebuild.
        ReferenceGraphic.SetAllDirty();
    }
}

public static class SortOrderOverrideCanvasExtensions
{
    /// <summary>
    /// Returns 0 without a graphic or canvas. For a non-negative depth on an override canvas, the
    /// result is canvas depth plus own depth plus inputPriority, e.g. parent 10, reference 3,
    /// graphic 5, priority 1 gives 19. Every Graphic passed in must be a Touchable for the cast to
    /// succeed.
    /// </summary>
    public static int realDepth(this Graphic graphic)
    {
        if (graphic == null || graphic.canvas == null)
        {
            return 0;
        }

        var overrideCanvas = graphic.canvas.GetComponent<SortOrderOverrideCanvas>();
        if (graphic.depth >= 0 && overrideCanvas != null)
        {
            return overrideCanvas.depth + graphic.depth + ((Touchable)graphic).inputPriority;
        }

        return graphic.depth + ((Touchable)graphic).inputPriority;
    }
}
