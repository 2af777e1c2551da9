// The missions part of the "Game" scene: MissionManager, and the achievement data the
// AchievementManager checks (assets in the project, made here), each reporting to a GPGSIds id.
using Achievements;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>Adds the MissionManager object under root and gives the achievements their data.</summary>
		public static void AddMissions(GameObject root, AchievementManager achievements)
		{
			var missions = new GameObject("MissionManager");
			missions.transform.SetParent(root.transform);
			missions.AddComponent<MissionManager>();

			var shareSeller = ScriptableObject.CreateInstance<AchievementLifetimeResets>();
			shareSeller.AchievementID = GPGSIds.achievement_share_seller;
			shareSeller.TargetLifetimeResets = 1;
			achievements.Data = new AchievementData[]
			{
				shareSeller,
				Earnings(GPGSIds.achievement_garage, 1e6),
				Earnings(GPGSIds.achievement_river_boat, 1e9),
				Earnings(GPGSIds.achievement_bingo_hall, 1e12),
				Earnings(GPGSIds.achievement_vegas, 1e15),
			};
		}

		static AchievementData Earnings(string id, double target)
		{
			var earnings = ScriptableObject.CreateInstance<AchievementLifetimeEarnings>();
			earnings.AchievementID = id;
			earnings.TargetLifetimeEarnings = target;
			return earnings;
		}
	}
}
