using System.Collections.Generic;
using Sydaza;

/// <summary>
/// The home screen, at the bottom of the HUD's stack: the current avatar and the player's gold and
/// gems; buttons to the gift box, the missions panel and the rookie login bonus.
/// </summary>
public class HomeGUI : StackControllerGenerics
{
	public const string GUI_NAME = "HomeGUI";

	public UILabel avatarLabel;
	public UILabel goldLabel;
	public UILabel gemLabel;
	public UnityEngine.GameObject giftButton;
	public UnityEngine.GameObject missionButton;
	public UnityEngine.GameObject loginBonusButton;
	public MissionListUI missionList;

	void Start()
	{
		UIEventListener.Get(giftButton).onClick = go => GameFlowManager.Instance.ChangeGameState(Constants.GAME_STATE.GIFTBOX);
		UIEventListener.Get(missionButton).onClick = go => OnMissions();
		UIEventListener.Get(loginBonusButton).onClick = go => OnLoginBonus();
	}

	/// <summary>Opens the missions panel with the player's missions, or closes it.</summary>
	void OnMissions()
	{
		bool show = !missionList.gameObject.activeSelf;
		missionList.gameObject.SetActive(show);
		if (show) { missionList.SetData(UserData.Instance.Model.Missions ?? new List<MissionRemote.Mission>()); }
	}

	void OnLoginBonus()
	{
		RookieLoginBonusGUI gui = GUIManager.Instance.LoadPopup<RookieLoginBonusGUI, RookieLoginBonusGUI.RookieLoginBonusGUILoader>(RookieLoginBonusGUI.GUI_NAME);
		gui.SetData(UserData.Instance.Model.HomeInfo.RookieLoginBonus);
	}

	protected override void OnNodeEnable()
	{
		base.OnNodeEnable();
		RefreshUI();
	}

	public override void RefreshUI()
	{
		UserData user = UserData.Instance;
		AvatarData avatar = user.CurrentAvatar != null ? user.CurrentAvatar.Data : null;
		avatarLabel.text = avatar != null ? avatar.Name : string.Empty;
		goldLabel.text = user.Gold.ToString();
		gemLabel.text = user.Gems.ToString();
	}
}
