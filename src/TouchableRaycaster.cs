/*
 * Replaces GraphicRaycaster's graphic search with a search over TouchableRegistry. Raycast first
 * maps the pointer into viewport space and drops points outside it. For non-overlay canvases it
 * then finds the nearest 3D or 2D blocker along the camera ray. Next it gathers the registered
 * graphics under the pointer, sorted front to back. Each one is appended only if it faces the
 * right way and lies ahead of the ray origin and short of the blocker. Both graphic lists are
 * reused across calls and cleared around each fill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TouchableRaycaster : GraphicRaycaster
{
    /// <summary>
    /// Per-instance buffer for the static search, cleared before each call fills it.
    /// </summary>
    private readonly List<Graphic> m_RaycastResults = new List<Graphic>();

    /// <summary>
    /// Scratch list shared by every instance. The static Raycast empties it after copying into
    /// results.
    /// </summary>
    private static readonly List<Graphic> s_SortedGraphics = new List<Graphic>();

    private Canvas m_myCanvas;

    /// <summary>
    /// Caches the Canvas on this object and retries the lookup while none is found. With no canvas,
    /// Raycast returns nothing.
    /// </summary>
    private Canvas canvas
    {
        get
        {
            if (m_myCanvas != null)
            {
                return m_myCanvas;
            }

            m_myCanvas = GetComponent<Canvas>();
            return m_myCanvas;
        }
    }

    public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
    {
        if (canvas == null)
        {
            return;
        }
        Vector2 position;
        if (eventCamera == null)
        {
            // Without a camera, position is divided by screen size: (960, 540) on a 1920x1080
            // screen gives (0.5, 0.5).
            position = new Vector2(eventData.position.x / Screen.width, eventData.position.y / Screen.height);
        }
        else
        {
            position = eventCamera.ScreenToViewportPoint(eventData.position);
        }
        // Anything outside 0 to 1 is off the screen or off this camera's viewport, so nothing can
        // be hit.
        if (position.x < 0.0 || position.x > 1.0 || position.y < 0.0 || position.y > 1.0)
        {
            return;
        }
        // MaxValue means no blocker. Graphics are culled by distance only if a blocker hit below
        // lowers this.
        float hitDistance = float.MaxValue;
        var ray = new Ray();
        if (eventCamera != null)
        {
            ray = eventCamera.ScreenPointToRay(eventData.position);
        }
        if (canvas.renderMode != RenderMode.ScreenSpaceOverlay && blockingObjects != BlockingObjects.None)
        {
            // Blockers are searched up to 100 units without a camera, or across the depth between
            // the clip planes with one.
            float maxDistance = 100f;
            if (eventCamera != null)
            {
                maxDistance = eventCamera.farClipPlane - eventCamera.nearClipPlane;
            }
            if (blockingObjects == BlockingObjects.ThreeD || blockingObjects == BlockingObjects.All)
            {
                RaycastHit hitInfo;
                if (Physics.Raycast(ray, out hitInfo, maxDistance, m_BlockingMask))
                {
                    hitDistance = hitInfo.distance;
                }
            }
            // When both kinds are checked, a 2D hit replaces the 3D distance even if the 2D hit is
            // farther away.
            if (blockingObjects == BlockingObjects.TwoD || blockingObjects == BlockingObjects.All)
            {
                var rayIntersection = Physics2D.Raycast(ray.origin, ray.direction, maxDistance, m_BlockingMask);
                if (rayIntersection.collider != null)
                {
                    // fraction is the hit's share of the cast length, so 0.25 over 100 units gives
                    // a distance of 25.
                    hitDistance = rayIntersection.fraction * maxDistance;
                }
            }
        }
        m_RaycastResults.Clear();
        Raycast(canvas, eventCamera, eventData.position, m_RaycastResults);
        for (int i = 0; i < m_RaycastResults.Count; i++)
        {
            var gameObject = m_RaycastResults[i].gameObject;
            bool appendGraphic = true;
            // A graphic is dropped when its forward and the camera's forward (world forward
            // without a camera) have a dot product of 0 or less. That covers graphics facing away
            // and edge-on graphics.
            if (ignoreReversedGraphics)
            {
                if (eventCamera == null)
                {
                    Vector3 graphicForward = gameObject.transform.rotation * Vector3.forward;
                    appendGraphic = Vector3.Dot(Vector3.forward, graphicForward) > 0.0;
                }
                else
                {
                    Vector3 cameraForward = eventCamera.transform.rotation * Vector3.forward;
                    Vector3 graphicForward = gameObject.transform.rotation * Vector3.forward;
                    appendGraphic = Vector3.Dot(cameraForward, graphicForward) > 0.0;
                }
            }
            if (appendGraphic)
            {
                float t = 0.0f;
                // Overlay canvases and camera-less casts put every graphic at distance 0. Blockers
                // are never measured for overlay canvases, so those graphics are not culled.
                if (eventCamera == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                {
                    t = 0.0f;
                }
                else
                {
                    Transform transform = gameObject.transform;
                    Vector3 forward = transform.forward;
                    // Intersects the ray with the graphic's plane: the plane's normal is forward
                    // and it passes through the graphic's position. A negative t means the plane
                    // is behind the ray origin.
                    t = Vector3.Dot(forward, transform.position - ray.origin) / Vector3.Dot(forward, ray.direction);
                    if (t < 0.0)
                    {
                        continue;
                    }
                }
                // A graphic at or beyond the nearest blocker counts as hidden behind it.
                if (t >= hitDistance)
                {
                    continue;
                }
                // index is the result's position in the shared append list, which may already hold
                // results from other raycasters.
                var raycastResult = new RaycastResult
                {
                    gameObject = gameObject,
                    module = this,
                    distance = t,
                    screenPosition = eventData.position,
                    index = resultAppendList.Count,
                    depth = m_RaycastResults[i].realDepth(),  // reference the depth from the graphic's sort order override
                    sortingLayer = canvas.sortingLayerID,
                    sortingOrder = canvas.sortingOrder
                };
                resultAppendList.Add(raycastResult);
            }
        }
    }

    /// <summary>
    /// Scans the whole registry and keeps touchables that have a draw depth, are raycast targets,
    /// contain the pointer and pass their own Raycast. They go into results with the highest depth
    /// first.
    /// </summary>
    private static void Raycast(Canvas canvas, Camera eventCamera, Vector2 pointerPosition, List<Graphic> results)
    {
        var registry = TouchableRegistry.Instance;
        var touchables = registry.Touchables;

        for (int i = 0; i < touchables.Count; ++i)
        {
            Graphic graphic = touchables[i];

            // A depth of -1 means the canvas has assigned no draw order, so such graphics are
            // skipped along with non-targets.
            if (graphic.realDepth() == -1 || !graphic.raycastTarget)
            {
                continue;
            }

            if (!RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, pointerPosition, eventCamera))
            {
                continue;
            }

            // For a ForceTouchable, this call is where pressure is checked and events fire. It
            // returns false, so no result is added.
            if (graphic.Raycast(pointerPosition, eventCamera))
            {
                s_SortedGraphics.Add(graphic);
            }
        }

        // front to back depth
        s_SortedGraphics.Sort((g1, g2) => g2.realDepth().CompareTo(g1.realDepth()));

        // Copies the sorted hits out, then empties the shared buffer for the next call.
        for (int i = 0; i < s_SortedGraphics.Count; ++i)
        {
            results.Add(s_SortedGraphics[i]);
        }
        s_SortedGraphics.Clear();
    }
}
