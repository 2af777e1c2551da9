/*
 * Offers an UpgradeToRarityMission for a tier whose previous maximum room count reached 10,
 * choosing at random among Silver, Gold and Platinum. One random index picks both the reward and
 * the goal multiplier, which is applied to that tier's previous maximum and truncated. Returns
 * null when there is no game controller or no tier qualifies.
 */
using System.Collections.Generic;

public class UpgradeToRarityType : MissionType
{
	public UpgradeToRarityType(MissionManager manager, MissionCategory category) 
		: base(manager, category)
	{
	}
	
	public override Mission CanHave ()
	{
		ClickerGameController gameController = ClickerGameController.Instance;
		
		if (gameController == null)
			return null;

		int minRooms = 10;

		List<ClickerConstants.Rarity> validMissions = new List<ClickerConstants.Rarity>();

		if (gameController.MaxSilverRoomsPrevious >= minRooms)
			validMissions.Add(ClickerConstants.Rarity.Silver);

		if (gameController.MaxGoldRoomsPrevious >= minRooms)
			validMissions.Add(ClickerConstants.Rarity.Gold);

		if (gameController.MaxPlatinumRoomsPrevious >= minRooms)
			validMissions.Add(ClickerConstants.Rarity.Platinum);

		// No tier has reached 10 rooms, so there is nothing to offer.
		if (validMissions.Count < 1)
			return null;

		int[] rewards = {1, 1, 2};
		double[] goals = {1.0, 1.2,1.5};

		int diff = UnityEngine.Random.Range (0, rewards.Length);
		int reward = rewards [diff];
		int goal = 0;
		
		ClickerConstants.Rarity rarity = validMissions.GetRandom ();

		if(rarity == ClickerConstants.Rarity.Silver)
		{
			// For example, index 1 with 12 previous silver rooms gives 1.2 × 12 = 14.4, truncated
			// to 14, with reward 1.
			goal = (int)(goals [diff] * gameController.MaxSilverRoomsPrevious);
		}
		else if(rarity == ClickerConstants.Rarity.Gold)
		{
			goal = (int)(goals [diff] * gameController.MaxGoldRoomsPrevious);
		}
		else if(rarity == ClickerConstants.Rarity.Platinum)
		{
			goal = (int)(goals [diff] * gameController.MaxPlatinumRoomsPrevious);
		}

		if(goal > 0)
		{
			return new UpgradeToRarityMission(Category, goal, rarity, 0, reward, false);
		}
		
		return null;
	}
}
