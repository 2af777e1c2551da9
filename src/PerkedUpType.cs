/// <summary>
/// Builds a PerkedUpMission from one random row that pairs a reward with a multiplier of
/// MaxUpgradesPrevious. For example, row 3 with 10 previous upgrades gives goal 17 and reward 2; a
/// goal of zero returns null.
/// </summary>
public class PerkedUpType : MissionType
{
	public PerkedUpType(MissionManager manager, MissionCategory category) 
		: base(manager, category)
	{
	}
	
	public override Mission CanHave ()
	{
		int[] rewards = {1, 1, 1, 2, 2};
		double[] goals = {1.0, 1.2,1.5,1.7,2.0};

		int diff = UnityEngine.Random.Range (0, rewards.Length);
		int goal = (int)(goals [diff] * UpgradesManager.Instance.MaxUpgradesPrevious);

		if(goal > 0)
		{
			return new PerkedUpMission(Category, rewards[diff], false, goal, 0);
		}
		
		return null;
	}
}
