using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The missions popup: a row for each mission on offer, with its title, description, progress and
/// gold reward, and a collect button on a completed one. It follows MissionManager.MissionsChanged
/// while open; the back button closes it like the other popups.
/// </summary>
public class MissionPopup : MonoBehaviour
{
	[System.Serializable]
	public struct MissionRow
	{
		public GameObject Container;
		public Text Title;
		public Text Description;
		public Text Progress;
		public Text Reward;
		public Button CollectButton;
	}

	public Popup Popup;

	/// <summary>
	/// One row for each place on offer.
	/// </summary>
	public MissionRow[] Rows;

	private void OnEnable()
	{
		MissionManager.Instance.MissionsChanged += Refresh;
		Refresh();
	}

	private void OnDisable()
	{
		if (MissionManager.Instance != null && MissionManager.Instance.MissionsChanged != null)
		{
			MissionManager.Instance.MissionsChanged -= Refresh;
		}
	}

	private void Refresh()
	{
		var missions = MissionManager.Instance.Missions;
		for (int i = 0; i < Rows.Length; i++)
		{
			Rows[i].Container.SetActive(i < missions.Count);
			if (i >= missions.Count)
			{
				continue;
			}

			// Some titles are keys, others are localized already and fall back to themselves.
			Mission mission = missions[i];
			Rows[i].Title.text = LocalizationManager.Instance.GetLocalizedText(mission.GetTitle(), mission.GetTitle());
			Rows[i].Description.text = mission.GetDescription();
			Rows[i].Progress.text = mission.GetProgress();
			Rows[i].Reward.text = mission.GoldReward.ToString();
			Rows[i].CollectButton.gameObject.SetActive(mission.Complete);
		}
	}

	/// <summary>
	/// The collect button of a row: the row's mission pays once it is complete.
	/// </summary>
	public void OnCollectClicked(int row)
	{
		var missions = MissionManager.Instance.Missions;
		if (row < missions.Count)
		{
			MissionManager.Instance.CollectMission(missions[row]);
		}
	}

	public void OnCloseClicked()
	{
		Popup.ClosePopup();
	}
}
