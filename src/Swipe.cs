public enum Swipe
{
    /// <summary>
    /// None is 0, the default value of an unset Swipe.
    /// </summary>
    None,
    Up,
    Down,
    Left,
    Right,
}
