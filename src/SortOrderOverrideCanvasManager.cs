/*
 * Collects SortOrderOverrideCanvas components as they register and waits until the GameLoader
 * reaches GameReady. It then pushes depths down each canvas hierarchy. For each registered canvas
 * with no override canvas above it, every directly nested override canvas receives the root's
 * depth through UpdateParentDepth. The walk then recurses, so each level gets the depth of its
 * nearest enclosing override canvas.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MelriLor.Core;

public class SortOrderOverrideCanvasManager : Singleton<SortOrderOverrideCanvasManager>
{
    /// <summary>
    /// Created lazily on the first registration; it stays null when nothing registers, which
    /// SortCanvasDepth checks.
    /// </summary>
    private List<SortOrderOverrideCanvas> canvasList;

    public void RegisterCanvas(SortOrderOverrideCanvas  canvas)
    {
        if (canvasList == null) canvasList = new List<SortOrderOverrideCanvas>();
        canvasList.Add(canvas);
    }

    void Start()
    {
        StartCoroutine(SortCanvasDepth());
    }
    
    IEnumerator SortCanvasDepth()
    {
        // Checks each frame until loading reaches GameReady, so canvases that register during
        // loading are included.
        yield return new WaitUntil(() => Singleton<GameLoader>.Instance.LoadPhase == GameLoader.GameLoadPhase.GameReady);

        if (canvasList != null)
        {
            foreach (var item in canvasList)
            {
                var parentCanvasList = item.transform.GetComponentsInParent<SortOrderOverrideCanvas>();
                // GetComponentsInParent includes the component itself, so a length of one marks a
                // root. Nested registered canvases are skipped here and reached later through
                // their root.
                if (parentCanvasList.Length == 1)
                {
                    int parentDepth = parentCanvasList[0].depth;
                    var children = parentCanvasList[0].GetComponentsInChildren<SortOrderOverrideCanvas>();
                    if (children.Length > 1)
                    {
                        foreach (var child  in children)
                        {
                            // The test on the transform's parent keeps only canvases whose nearest
                            // enclosing override canvas is this root. Deeper canvases are left to
                            // the recursion.
                            if (child != parentCanvasList[0] && child.transform.parent.GetComponentInParent<SortOrderOverrideCanvas>() == parentCanvasList[0]) SetChildrenDepth(parentDepth, child);
                        }
                    }
                }
            }
        }
    }
    
    void SetChildrenDepth(int parentDepth, SortOrderOverrideCanvas item)
    {
        item.UpdateParentDepth(parentDepth);
        var children = item.GetComponentsInChildren<SortOrderOverrideCanvas>();
        if (children.Length > 1)
        {
            foreach (var child in children)
            {
                // Passes item.depth as read after the UpdateParentDepth call above, so each level
                // builds on its parent's updated state.
                if (child != item && child.transform.parent.GetComponentInParent<SortOrderOverrideCanvas>() == item) SetChildrenDepth(item.depth, child);
            }
        }
    }
}
