/*
 * Shows this GameObject only when the parent PressureGauge finishes a spin on this Segment and
 * hides it for any other segment; the subscription remains while inactive.
 */
using UnityEngine;
using UnityEngine.UI;

public class PressureGaugeSegmentToggle : MonoBehaviour
{
    public int Segment;

    void Start()
    {
        PressureGauge gauge = GetComponentInParent<PressureGauge>();
        gauge.OnSegmentActivated += OnSegmentActivated;
    }

    private void OnSegmentActivated(int segment)
    {
        bool enable = segment == Segment;
        gameObject.SetActive(enable);
    }
}
