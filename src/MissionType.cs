/// <summary>
/// Base of the mission kinds: each subclass decides in CanHave whether it can offer a mission now
/// and builds it with the category it was created with.
/// </summary>
public abstract class MissionType
{
    /// <summary>
    /// One per mission type. Stored in saves as its int value (see Mission.AddCommonDictionary),
    /// so the values must not be renumbered.
    /// </summary>
    public enum MissionCategory
    {
        BleepBorpBoom,
        ChargeItUp,
        ClearThemOut,
        GoldenPest,
        HighConversion,
        Humanitarian,
        Incidental,
        MovingIn,
        PerkedUp,
        PestProblem,
        Redecorating,
        RoomToMove,
        UpgradeToRarity,
    }

    protected MissionManager m_manager;
    protected MissionCategory m_category;

    public MissionType(MissionManager manager, MissionCategory category)
    {
        m_manager = manager;
        m_category = category;
    }

    public MissionCategory Category
    {
        get { return m_category; }
    }

    /// <summary>
    /// Returns a new mission of this kind, or null when none can be offered right now.
    /// </summary>
    public abstract Mission CanHave();
}
