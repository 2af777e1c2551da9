/// <summary>
/// Sets the mutant target at twice the current total, so 50 gives 100, and offers nothing when that
/// is zero or less.
/// </summary>
public class HighConversionType : MissionType
{
    public HighConversionType(MissionManager manager, MissionType.MissionCategory category)
        : base(manager, category)
    {
    }

    public override Mission CanHave()
    {
        double mutantsToGet = 2.0 * InvestorManager.Instance.CurrentInvestorTotal;
        if (mutantsToGet <= 0.0)
        {
            return null;
        }
        return new HighConversionMission(base.Category, mutantsToGet, false);
    }
}
