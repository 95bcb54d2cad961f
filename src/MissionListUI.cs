/*
 * Shows a mission list in a table view and lets the player claim rewards one at a time or all at
 * once. SetData stores the list and marks it dirty, and the next Update reloads the table. A local
 * clock is advanced by frame time and raises onTick once per whole second; unfinished rows
 * subscribe to it. A claim sends the mission IDs in one bulk request. On success the rewards are
 * synced into UserData, claimed missions are flagged and moved to the end of the list, and a
 * message box is shown, followed by a popup for newly gained avatars.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class MissionListUI : MonoBehaviour
{
	private const int OFF_X_VALUE = 50;
	public Sydaza.UITableView tableView;
	public UINotificationLabel[] notificationLabels;
	public GameObject noItemRootObj;
	public GameObject listRootObj;
	public UIButton claimAllMission;
	public GameObject undonePrefab;
	public GameObject doneRowPrefab;
	public GameObject claimedRowPrefab;

	private List<MissionRemote.Mission> m_missionList;
	/// <summary>
	/// Seconds value reset from Utility.CurrentTimeStamp in Start, OnEnable and on resume, then
	/// advanced by Time.deltaTime every frame.
	/// </summary>
	private double m_Now;
	public byte m_timeDisplayFormat;
	private bool m_isDirty = false;
	private bool m_isDirtyNotificationUI = false;

	public System.Action<double> onTick;

	void Start()
	{
		m_Now = Utility.CurrentTimeStamp();

		// The table pulls count, height, new cells and cell updates through these callbacks, so
		// they must be set before any Reload.
		tableView.tableViewNumberOfCells = NumOfMissions;
		tableView.tableViewGetCellHeightAtIndex = MissionRowHeight;
		tableView.tableViewCellAtIndex = MissionRowView;
		tableView.tableViewUpdateCellAtIndex = MissionRowViewUpdate;

		UIEventListener.Get(claimAllMission.gameObject).onClick = ClaimAllRewards;
	}

	public void SetData(List<MissionRemote.Mission> missionList)
	{
		// A null list becomes empty, so counts and FindAll calls need no null check.
		m_missionList = missionList ?? new List<MissionRemote.Mission>();
		// The rebuild is deferred to the next Update rather than done here.
		m_isDirty = true;
		UI_UpdateNotificationIcons();
	}

	void OnEnable()
	{
		m_Now = Utility.CurrentTimeStamp();
	}

	void Update()
	{
		// Example: m_Now 100.9 plus 0.2 gives 101.1, so the integer part moves from 100 to 101 and
		// onTick fires once; a frame longer than a second still fires only once.
		var tBeforeTime = (int) m_Now;
		m_Now += Time.deltaTime;
		if (tBeforeTime != (int) m_Now && onTick != null) onTick(m_Now);

		if (m_isDirty == true)
		{
			UI_RefreshMissions();
		}
	}
	
	void OnApplicationPause(bool paused)
	{
		// On resume the clock is taken again from the timestamp instead of from the accumulated
		// frame deltas.
		if (paused == false) m_Now = Utility.CurrentTimeStamp();
	}
	
	private void UI_RefreshMissions()
	{
		if (m_missionList == null) m_missionList = new List<MissionRemote.Mission>();
		noItemRootObj.SetActive(m_missionList.Count == 0);
		listRootObj.SetActive(m_missionList.Count > 0);

		// Claimable means cleared but not yet rewarded, and Claim All is enabled only when at
		// least one exists.
		List<MissionRemote.Mission> completeMissionList = m_missionList.FindAll(item => (item.IsClear == true && item.IsGetReward == false));
		claimAllMission.isEnabled = completeMissionList.Count > 0;
		if (gameObject.activeInHierarchy == false) claimAllMission.UpdateColor(claimAllMission.isEnabled, true);

		tableView.Reload();

		UI_UpdateNotificationIcons();

		// Cleared last so that Update does not reload again until the next SetData or claim.
		m_isDirty = false;
	}

	public void UI_UpdateNotificationIcons()
	{
		if (transform != null )
		{
			// Every label shows the claimable count and is hidden when that count is zero.
			List<MissionRemote.Mission> completeMissionList = m_missionList.FindAll(item => (item.IsClear == true && item.IsGetReward == false));
			int completeMissionNum = completeMissionList.Count;

			if (notificationLabels != null)
			{
				for (int i = 0, len = notificationLabels.Length ; i < len ; i++)
				{
					UINotificationLabel cur = notificationLabels[i];
					if( cur != null )
					{
						notificationLabels[i].gameObject.SetActive( completeMissionNum > 0 );
						notificationLabels[i].SetText(completeMissionNum.ToString());
					}
				}
			}
		}	
	}

	private void ClaimAllRewards(GameObject obj)
	{
		ClaimAll(m_missionList);
	}

	private void ClaimAll(List<MissionRemote.Mission> missionList)
	{
		List<MissionRemote.Mission> claimList = new List<MissionRemote.Mission>();

		foreach (MissionRemote.Mission mission in missionList)
		{
			// Only claimable missions are sent, and no request is made when there are none.
			if (mission.IsClear == true && mission.IsGetReward == false)
			{
				claimList.Add(mission);
			}
		}

		if (claimList.Count > 0)
		{
			ClaimBulkReward(claimList, true);
		}
	}

	private void ClaimReward(MissionRemote.Mission mission)
	{
		List<MissionRemote.Mission> claimList = new List<MissionRemote.Mission>{mission};
		// Single claim from a done row; false selects the single-item message in the handler.
		ClaimBulkReward(claimList, false);
	}

	private void ClaimBulkReward(List<MissionRemote.Mission> missions, bool bulkClaim)
	{
		MissionRemote.MissionBulkRewardSend data = new MissionRemote.MissionBulkRewardSend();
		List<int> missionIds = new List<int>();
		foreach (MissionRemote.Mission mission in missions)
		{
		    missionIds.Add(mission.MissionId);
		}
		data.MissionIds = missionIds;

		MissionRemote.MissionBulkRewardRequest request = new MissionRemote.MissionBulkRewardRequest();
		// The handler runs only on success, and a failed response changes nothing here.
		RemoteWrapper.PerformRequest<MissionRemote.MissionBulkRewardSend, MissionRemote.MissionBulkRewardResponse>(request, data, (responseStatus, answer ) =>
		{
			if (responseStatus.success)
			{
				MissionClaimHandler(missions, answer, bulkClaim);
			};
		});
	}
	
	private void MissionClaimHandler(List<MissionRemote.Mission> missions, MissionRemote.MissionBulkRewardResponse response, bool bulkClaim)
	{
		MissionRemote.MissionRewards rewards = response.MissionReward;
		
		UserData.Instance.SyncUserItem(rewards.UserItems);
		UserData.Instance.SyncGears(rewards.UserGears);
		UserData.Instance.SyncMonsters(rewards.UserMonsters);
		UserData.Instance.SyncExchangeMaterials(rewards.CollectExchangeItem);
		UserData.Instance.SyncMasterBonus(rewards.AvatarMasterBonus);
		UserData.Instance.SyncEvolutionItems(rewards.UserEvolutionItems);

		// Gem, gold and friend points are applied only when positive; friend points replace the
		// stored value.
		if (rewards.Gem > 0)
		{
			UserData.Instance.SyncGem(rewards.Gem);
		}
		if (rewards.Gold > 0)
		{
			UserData.Instance.SyncGold(rewards.Gold);
		}
		if (rewards.FriendPoint > 0)
		{
			UserData.Instance.FriendPoint = rewards.FriendPoint;
		}

		var avatarList = new List<int>();
		if (rewards.AvatarPoints != null && rewards.AvatarPoints.Count > 0)
		{
			var resultAvatarList = new List<AvatarModel>();
			foreach (GearSummonRemote.ResultAvatar resultAvatar in rewards.AvatarPoints)
			{
				// Example: AvatarPoint 30 with NeedAvatarPoint 30 qualifies; the ID is listed only
				// if the user has no such avatar yet, and only once.
				if (resultAvatar.AvatarPoint >= resultAvatar.NeedAvatarPoint)
				{
					var index = UserData.Instance.Model.Avatar.FindIndex(x => x.AvatarId == resultAvatar.AvatarId);
					if (index < 0 && !avatarList.Contains(resultAvatar.AvatarId)) avatarList.Add(resultAvatar.AvatarId);

					var avatar = new AvatarModel(resultAvatar);
					resultAvatarList.Add(avatar);
				}
			}
			UserData.Instance.SyncAvatars(resultAvatarList, UserData.SyncDataType.KeepInstance);
		}
		// Synced after the ownership lookup above, so an avatar that arrives here is still reported as new.
		UserData.Instance.SyncAvatars(rewards.UserAvatars, UserData.SyncDataType.Overwrite);

		// Only missions whose IDs come back in the response are flagged; each is removed and
		// re-added, so claimed rows sink to the bottom. Because the loop runs backwards, claimed A
		// and B end up in the order B, A.
		for (var idx = missions.Count - 1; idx >= 0; --idx)
		{
			if (rewards.MissionIds.Contains(missions[idx].MissionId))
			{
				missions[idx].IsGetReward = true;
				m_missionList.Remove(missions[idx]);
				m_missionList.Add(missions[idx]);
			}
		}
		// The table is reloaded on the next Update.
		m_isDirty = true;

		// 메시지 문자열 생성
		string message;
		if (bulkClaim)
		{
			// 다수 수령 시
			string firstFormat = Sydaza.Localizer.Instance.Get("MISSION_POPUP_REWARD_RECEIVED_TXT");
			// Counts the IDs the server returned, not the number requested.
			int missionNum = rewards.MissionIds.Count;
			message = string.Format(firstFormat, StringHelper.FormatWithColor(missionNum, "dc0000"));
		}
		else
		{
			// 하나 수령 시
			MissionRemote.Mission mission = missions[0];
			// Uses the reward configured on the single mission, not the synced reward data.
			DropCategory category = (DropCategory)mission.Reward.EquipCategory;
			string rewardNum = StringHelper.FormatWithColor(StringHelper.FormatItem(mission.Reward.EquipNum, category), "dc0000");
			string secondFormat = Sydaza.Localizer.Instance.Get("MISSION_POPUP_ITEM_RECEIVED_TXT");
			message = string.Format(secondFormat, rewardNum);
		}

		// 메시지 생성
		var messageBox = MessageBoxUI.ShowDialog<MessageBoxUI.MessageBoxUI2Loader>(message, MessageBoxUI.Style.OkOnly,null, EdgeGUINode.ScreenId.UNKNOWN, true);
		// The avatar popup waits until this dialog is closed.
		messageBox.onClose = () =>
		{
			CheckShowAvatarList(avatarList);
		};
	}
	
	private void CheckShowAvatarList(List<int> avatarList)
	{
		if (avatarList.Count > 0)
		{
			var popup = Sydaza.GUIManager.Instance.LoadPopup<GearSummonGotAvatarPopup, GearSummonGotAvatarPopupLoader>(
				"GearSummonGotAvatarPopup");
			popup.SetAvatar(avatarList);
		}
	}

	public int NumOfMissions(Sydaza.UITableView tableView)
	{
		// Reports zero rows before SetData has run.
		return m_missionList == null ? 0 : m_missionList.Count;
	}

	
	public float MissionRowHeight( Sydaza.UITableView tableView, int index )
	{
		return 140f;
	}
	
	public GameObject MissionRowView( Sydaza.UITableView tableView, int index )
	{
		var mission = m_missionList[index];

		// This key selects the reuse pool and matches the prefab chosen below, so a reused cell
		// always has the right layout.
		var cellType = mission.IsGetReward ? "Got" : mission.IsClear ? "Clear" : "New";

		GameObject cellObj = tableView.dequeReusableTableViewCell(cellType);
		if ( cellObj == null )
		{
			if (mission.IsGetReward)
				cellObj = Instantiate(claimedRowPrefab) as GameObject;
			else if (mission.IsClear)
				cellObj = Instantiate(doneRowPrefab) as GameObject;
			else
				cellObj = Instantiate(undonePrefab) as GameObject;

			// Only freshly created unfinished rows subscribe, since reused cells already did;
			// removing the handler before adding it keeps it to one subscription.
			if (mission.IsClear == false)
			{
				var cell = cellObj.GetComponent<MissionRow>();
				
				onTick -= cell.OnTick;
				onTick += cell.OnTick;
			}
		}
		return cellObj;
	}
	
	public GameObject MissionRowViewUpdate( Sydaza.UITableView tableView, int index, GameObject cellObj )
	{
		MissionRemote.Mission info = m_missionList[index];
		
		// Claimable missions use MissionDoneRow with ClaimReward as the callback, and every other
		// state uses MissionRow.
		if (info.IsClear == true && info.IsGetReward == false)
		{
			var cell = cellObj.GetComponent<MissionDoneRow>();
			cell.ShowMission(info, this, ClaimReward);
		}
		else
		{
			var cell = cellObj.GetComponent<MissionRow>();
			cell.ShowMission(info, this);
		}
		
		return cellObj;
	}
}
