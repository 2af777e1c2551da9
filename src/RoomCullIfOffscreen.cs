/*
 * Toggles a room's nodes on and off depending on whether its rectangle overlaps the parent canvas.
 * Each LateUpdate compares the two world-space bounding rectangles, and the canvas rectangle is
 * measured once and cached. Nodes and OnActiveStateChanged change only when the overlap result
 * differs from the stored one. The first check always applies its result because nothing is stored
 * yet.
 */
using System;
using UnityEngine;

public class RoomCullIfOffscreen : MonoBehaviour
{
    public GameObject[] Nodes;

    public Action<bool> OnActiveStateChanged;

    private Vector3[] m_corners = new Vector3[4];
    
    public Rect? Canvas { get; private set; }

    public RectTransform Transform { get; private set; }

    /// <summary>
    /// Null until the first check, which forces that first result to be applied.
    /// </summary>
    private bool? Active { get; set; }

    void Awake()
    {
        Transform = transform as RectTransform;
    }

    void LateUpdate()
    {
        if (!Canvas.HasValue)
        {
            Canvas c = GetComponentInParent<Canvas>();
            // Kept for the component's lifetime, so later changes to the canvas size are not
            // picked up.
            Canvas =  CornersToRect(c.transform as RectTransform);
        }

        if (Canvas.HasValue)
        {
            Rect screen = Canvas.Value;
            Rect thisRect = CornersToRect(Transform);

            bool active = screen.Overlaps(thisRect);

            // No change - leave here.
            if (Active.HasValue && Active == active)
            {
                return;
            }

            Active = active;

            // All nodes are on or off.
            for (int i = 0; i < Nodes.Length; i++)
            {
                Nodes[i].SetActive(active);
            }

            if (OnActiveStateChanged != null)
            {
                OnActiveStateChanged(active);
            }
        }
    }

    private Rect CornersToRect(RectTransform rt)
    {
        // Min and max over all four corners give an axis-aligned box that also covers rotated
        // rects; m_corners is a buffer reused on every call.
        rt.GetWorldCorners(m_corners);
        return new Rect
        {
            xMin = Mathf.Min(m_corners[0].x, m_corners[1].x, m_corners[2].x, m_corners[3].x),
            yMin = Mathf.Min(m_corners[0].y, m_corners[1].y, m_corners[2].y, m_corners[3].y),
            xMax = Mathf.Max(m_corners[0].x, m_corners[1].x, m_corners[2].x, m_corners[3].x),
            yMax = Mathf.Max(m_corners[0].y, m_corners[1].y, m_corners[2].y, m_corners[3].y)
        };
    }
}
