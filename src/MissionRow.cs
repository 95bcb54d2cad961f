using System;
using UnityEngine;
using Sydaza;

/// <summary>
/// A mission row of the list (new or claimed): its category, title, progress against the goal and
/// reward; a timed mission shows the time left, a second at a time.
/// </summary>
public class MissionRow : UITableViewCell
{
	public UILabel categoryLabel;
	public UILabel titleLabel;
	public UILabel progressLabel;
	public UILabel rewardLabel;
	public UILabel timeLabel;

	protected MissionRemote.Mission m_mission;

	public virtual void ShowMission(MissionRemote.Mission mission, MissionListUI list)
	{
		m_mission = mission;
		MissionData data = Database.Instance.getMissionData(mission.MissionId);
		MissionTypeData type = data != null ? Database.Instance.getMissionTypeData(data.MissionType) : null;
		categoryLabel.text = type != null ? type.MissionCategoryText : (data != null ? data.GetTypeText() : string.Empty);
		titleLabel.text = data != null ? data.MissionTitle : string.Empty;
		int required = data != null ? data.RequiredNum : 0;
		progressLabel.text = type != null && !string.IsNullOrEmpty(type.DisplayCounterFormat)
			? string.Format(type.DisplayCounterFormat, Math.Min(mission.CurrentNum, required), required)
			: Math.Min(mission.CurrentNum, required) + "/" + required;
		rewardLabel.text = StringHelper.FormatItem(mission.Reward.EquipNum, (DropCategory)mission.Reward.EquipCategory);
		OnTick(Utility.CurrentTimeStamp());
	}

	/// <summary>The time left until the mission ends (EndTime, seconds), for a timed mission still open.</summary>
	public void OnTick(double now)
	{
		if (timeLabel == null || m_mission == null) return;
		bool timed = m_mission.EndTime > 0 && !m_mission.IsClear;
		timeLabel.gameObject.SetActive(timed);
		if (timed) timeLabel.text = TimeSpan.FromSeconds(Math.Max(0, (long)(m_mission.EndTime - now))).ToString();
	}
}

/// <summary>A cleared mission's row: the same texts and a button that claims its reward.</summary>
public class MissionDoneRow : MissionRow
{
	public GameObject claimButton;

	private Action<MissionRemote.Mission> m_onClaim;

	public void ShowMission(MissionRemote.Mission mission, MissionListUI list, Action<MissionRemote.Mission> onClaim)
	{
		ShowMission(mission, list);
		m_onClaim = onClaim;
	}

	void Start()
	{
		UIEventListener.Get(claimButton).onClick = go => { if (m_onClaim != null) m_onClaim(m_mission); };
	}
}
