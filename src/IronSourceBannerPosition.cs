/// <summary>
/// Banner placements numbered from 1, so a zero value matches no defined position.
/// </summary>
public enum IronSourceBannerPosition
{
    TOP = 1,
    BOTTOM = 2,
}
