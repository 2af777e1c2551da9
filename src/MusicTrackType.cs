/// <summary>
/// Track ids with explicit values: None is -1, regular tracks run from 0 to 19, and the Halloween
/// themes sit apart at 5000 to 5002. The values are not contiguous, so don't treat them as array
/// indices.
/// </summary>
public enum MusicTrackType
{
    None = -1,
    Main0 = 0,
    Main1 = 1,
    Main2 = 2,
    Button = 3,
    ButtonPost = 4,
    Wheel = 5,
    WheelPost = 6,
    SpaceBaseNoFriends = 7,
    SpaceBaseNoFriendsInstrumental = 8,
    SpaceBaseHaveFriends = 9,
    SpaceBaseHaveFriendsInstrumental = 10,
    XMasTheme0 = 11,
    XMasTheme1 = 12,
    XMasTheme2 = 13,
    Elves = 14,
    Spider = 15,
    Fire = 16,
    Jungle = 17,
    Zombies = 18,
    Fireworks = 19,
    HalloweenTheme0 = 5000,
    HalloweenTheme1 = 5001,
    HalloweenTheme2 = 5002,
}
