/*
 * Recolours this Image whenever the parent PressureGauge changes wheel type. The colour comes from
 * the first ZoneStyle whose Segment equals this Segment and whose WheelType is the new type; with
 * no match the colour is left unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Image))]
public class PressureGaugeSegmentColourable : MonoBehaviour
{
    public int Segment;

    void Start()
    {
        PressureGauge gauge = GetComponentInParent<PressureGauge>();
        // A wheel-type change broadcast before this Start runs is not received.
        gauge.OnWheelTypeChanged += OnWheelTypeChanged;
    }

    private void OnWheelTypeChanged(PressureGauge.ZoneStyle[] styles, PressureGauge.WheelType wheel)
    {
        PressureGauge.ZoneStyle style = GetZoneStyle(styles, wheel);
        if (style != null)
        {
            Image image = GetComponent<Image>();
            image.color = style.Colour;
        }
    }

    private PressureGauge.ZoneStyle GetZoneStyle(PressureGauge.ZoneStyle[] styles, PressureGauge.WheelType wheel)
    {
        for (int i = 0; i < styles.Length; ++i)
        {
            if (styles[i].Segment == Segment && styles[i].WheelType == wheel)
            {
                return styles[i];
            }
        }

        return null;
    }
}
