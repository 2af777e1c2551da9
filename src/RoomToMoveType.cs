/// <summary>
/// Builds a RoomToMoveMission whose goal is a random multiplier of MaxUnlockedRoomsPrevious,
/// truncated. For example, 1.2 times 4 rooms gives 4, with reward 1; a zero goal returns null.
/// </summary>
public class RoomToMoveType : MissionType
{
	public RoomToMoveType(MissionManager manager, MissionCategory category) 
		: base(manager, category)
	{
	}
	
	public override Mission CanHave ()
	{
		int[] rewards = {1, 1, 1, 2, 2};
		double[] goals = {1.0, 1.2,1.5,1.7,2.0};

		int diff = UnityEngine.Random.Range (0, rewards.Length);
		int goal = (int)(goals [diff] * ClickerGameController.Instance.MaxUnlockedRoomsPrevious);

		if(goal > 0)
		{
			return new RoomToMoveMission(Category, rewards[diff], false, goal, 0);
		}
		
		return null;
	}
}
