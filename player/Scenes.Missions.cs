// The missions part of the "Game" scene: MissionManager, the missions popup that the missions
// button opens (a row for each place on offer), and the achievement data the AchievementManager
// checks (assets in the project, made here), each reporting to a GPGSIds id.
using Achievements;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>Adds the MissionManager object under root and its popup, and gives the achievements their data.</summary>
		public static void AddMissions(GameObject root, AchievementManager achievements, Transform popups, PopupManager manager)
		{
			var missions = new GameObject("MissionManager");
			missions.transform.SetParent(root.transform);
			missions.AddComponent<MissionManager>();

			var popup = AddPopup("MonkeyMissionsPopup", popups, manager);
			var missionPopup = popup.gameObject.AddComponent<MissionPopup>();
			missionPopup.Popup = popup;
			missionPopup.Rows = new MissionPopup.MissionRow[3];
			for (int i = 0; i < missionPopup.Rows.Length; i++)
			{
				var row = Obj("Mission" + i, popup.transform).transform;
				int index = i;
				missionPopup.Rows[i] = new MissionPopup.MissionRow
				{
					Container = row.gameObject,
					Title = Add<Text>("Title", row),
					Description = Add<Text>("Description", row),
					Progress = Add<Text>("Progress", row),
					Reward = Add<Text>("Reward", row),
					CollectButton = AddButton(row, "Collect", () => missionPopup.OnCollectClicked(index)),
				};
			}
			AddButton(popup.transform, "Close", missionPopup.OnCloseClicked);
			root.GetComponentInChildren<CasinoUISelector>(true).MonkeyMissionsButton.onClick.AddListener(popup.OpenPopup);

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
