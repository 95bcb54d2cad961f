using UnityEngine;

/// <summary>
/// The home screen, at the bottom of the HUD's stack: the current avatar and the player's gold and
/// gems.
/// </summary>
public class HomeGUI : StackControllerGenerics
{
	public const string GUI_NAME = "HomeGUI";

	public UILabel avatarLabel;
	public UILabel goldLabel;
	public UILabel gemLabel;
	public GameObject exchangeButton;
	public GameObject battleButton;
	public int fieldId = 1;
	public GameObject gamePadButton;
	public GoogleButton googleButton;

	void Start()
	{
		UIEventListener.Get(exchangeButton).onClick = OnExchangeClick;
		UIEventListener.Get(battleButton).onClick = OnBattleClick;
		UIEventListener.Get(gamePadButton).onClick = OnGamePadClick;
		googleButton.Show();
	}

	private void OnGamePadClick(GameObject button)
	{
		navigationController.Push<GamePadSettingController, GamePadSettingController.GamePadSettingControllerPrefabLoader>(GamePadSettingController.GUI_NAME, (int)EdgeGUINode.ScreenId.UNKNOWN);
	}

	private void OnBattleClick(GameObject button)
	{
		PlaySceneNode.battle = new BattleData(Database.Instance.GetFieldData(fieldId));
		GameFlowManager.Instance.ChangeGameState(Constants.GAME_STATE.PLAY);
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

	private void OnExchangeClick(GameObject button)
	{
		navigationController.Push<ItemExchangeGUI, ItemExchangeGUILoader>(ItemExchangeGUI.GUI_NAME, (int)ScreenId.ITEM_EXCHANGE);
	}
}
