using System.Collections.Generic;
using System.Linq;
using Edge.Functions.Sugoroku;
using Sydaza;
using UnityEngine;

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
	public GameObject exchangeButton;
	public GameObject battleButton;
	public int fieldId = 1;
	public GameObject gamePadButton;
	public GoogleButton googleButton;
	public GameObject giftButton;
	public GameObject missionButton;
	public GameObject loginBonusButton;
	public MissionListUI missionList;
	public GameObject equipmentButton;
	public GameObject creditsButton;
	public GameObject pageTableButton;
	public GameObject carouselButton;

	void Start()
	{
		UIEventListener.Get(exchangeButton).onClick = OnExchangeClick;
		UIEventListener.Get(battleButton).onClick = OnBattleClick;
		UIEventListener.Get(gamePadButton).onClick = OnGamePadClick;
		googleButton.Show();
		UIEventListener.Get(giftButton).onClick = go => GameFlowManager.Instance.ChangeGameState(Constants.GAME_STATE.GIFTBOX);
		UIEventListener.Get(missionButton).onClick = go => OnMissions();
		UIEventListener.Get(loginBonusButton).onClick = go => OnLoginBonus();
		UIEventListener.Get(sugorokuButton).onClick = go => OnSugoroku();
		UIEventListener.Get(ticketButton).onClick = go => OnTickets();
		UIEventListener.Get(avatarPointButton).onClick = go => OnAvatarPoints();
		UIEventListener.Get(equipmentButton).onClick = go => GameFlowManager.Instance.ChangeGameState(Constants.GAME_STATE.EQUIPMENT);
		UIEventListener.Get(creditsButton).onClick = go => OnCredits();
		UIEventListener.Get(pageTableButton).onClick = go => OnPageTable();
		UIEventListener.Get(carouselButton).onClick = go => OnCarousel();
	}

	/// <summary>Opens the missions panel with the player's missions, or closes it.</summary>
	void OnMissions()
	{
		bool show = !missionList.gameObject.activeSelf;
		missionList.gameObject.SetActive(show);
		if (show) { missionList.SetData(UserData.Instance.Model.Missions ?? new List<MissionRemote.Mission>()); }
		else { RefreshUI(); }
	}

	void OnLoginBonus()
	{
		RookieLoginBonusGUI gui = GUIManager.Instance.LoadPopup<RookieLoginBonusGUI, RookieLoginBonusGUI.RookieLoginBonusGUILoader>(RookieLoginBonusGUI.GUI_NAME);
		gui.SetData(UserData.Instance.Model.HomeInfo.RookieLoginBonus);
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

	public GameObject eventCompleteButton;
	public GameObject dropDownButton;
	public UILabel dropDownLabel;
	public UIDropDownPanel dropDownPanel;

	protected override void Awake()
	{
		base.Awake();
		UIEventListener.Get(eventCompleteButton).onClick = OnEventCompleteClick;
		UIEventListener.Get(dropDownButton).onClick = OnDropDownClick;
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
		var sugoroku = new SugorokuHomeIconViewModel(user.Model.SugorokuCycle, (long)Utility.CurrentTimeStamp());
		sugorokuButton.SetActive(sugoroku.IsViewable);
		sugorokuFreeNumLabel.text = sugoroku.RemainFreeNumText;
		sugorokuResetTimeLabel.text = sugoroku.NextFreeResetTimeText;
		sugorokuFreeMark.SetActive(sugoroku.IsFree);
	}

	private void OnExchangeClick(GameObject button)
	{
		navigationController.Push<ItemExchangeGUI, ItemExchangeGUILoader>(ItemExchangeGUI.GUI_NAME, (int)ScreenId.ITEM_EXCHANGE);
	}

	/// <summary>Plays the "COMPLETED" animation of the first event area; it goes when its clip ends.</summary>
	void OnEventCompleteClick(GameObject button)
	{
		DataEntry row = Database.Instance.database.Entries("tbl_quest_event_area").FirstOrDefault();
		if (row == null) { return; }
		QuestEventArea area = new QuestEventArea(row);
		QuestEventCompleteAnim anim = GUIManager.Instance.LoadPopup<QuestEventCompleteAnim, QuestEventCompleteAnimLoader>(QuestEventCompleteAnim.GUIName);
		anim.Setup(row.getText("Name"), area, row.getNumber("Package"));
		anim.trigger.endAnimationCallback = () => GUIManager.Instance.Hide(anim);
	}

	/// <summary>Opens the drop-down picker with five items; the picked key goes on the button.</summary>
	void OnDropDownClick(GameObject button)
	{
		dropDownPanel.gameObject.SetActive(true);
		dropDownPanel.dropDownPanelConfirmClick = item => dropDownLabel.text = item.Key;
		dropDownPanel.Setup(5);
	}

	public GameObject sugorokuButton;
	public UILabel sugorokuFreeNumLabel;
	public UILabel sugorokuResetTimeLabel;
	public GameObject sugorokuFreeMark;
	public GameObject ticketButton;
	public GameObject avatarPointButton;

	/// <summary>Opens the board of the event's current cycle; when it closes, the player is asked again and home shown anew.</summary>
	void OnSugoroku()
	{
		UserInfoRemote.Sugoroku.CycleModel cycle = UserData.Instance.Model.SugorokuCycle;
		GUIManager.Instance.LoadPopup<SugorokuPopup, SugorokuPopupLoader>("SugorokuPopup").Show(cycle, played =>
			RemoteWrapper.PerformRequest(new UserInfoRemote.GetUserInfoRequest(), null, (status, info) => {
				if (status.success) { UserData.Instance.Load(info); }
				RefreshUI();
			}));
	}

	/// <summary>Asks the server for the summon tickets held and lists them.</summary>
	void OnTickets()
	{
		RemoteWrapper.PerformRequest(new GearSummonRemote.TicketListRequest(), null, (status, answer) => {
			if (status.success)
				GUIManager.Instance.LoadPopup<GearSummonTicketNumPopup, GearSummonTicketNumPopupLoader>(GearSummonTicketNumPopup.POPUP_NAME).SetData(answer.Tickets);
		});
	}

	/// <summary>Asks the server for the player's avatar points and lists the avatars that gear series give points to.</summary>
	void OnAvatarPoints()
	{
		RemoteWrapper.PerformRequest(new OthersRemote.EncyclopediaRequest(), null, (status, answer) => {
			if (status.success)
				GUIManager.Instance.LoadPopup<GearSummonAvatarPointListPopup, GearSummonAvatarPointListPopupLoader>(GearSummonAvatarPointListPopup.POPUP_NAME).userStatus = answer;
		});
	}

	GameObject m_widgetPanel;

	/// <summary>Opens a widget's panel prefab over the home screen, in place of the one open; its own button closes it.</summary>
	GameObject OpenWidgetPanel(string path)
	{
		string name = path.Substring(path.LastIndexOf('/') + 1);
		bool same = m_widgetPanel != null && m_widgetPanel.name == name;
		if (m_widgetPanel != null) { Destroy(m_widgetPanel); }
		m_widgetPanel = same ? null : NGUITools.AddChild(transform.Find("DepthTransform/RootTransform").gameObject, ExtraResourcesLoader.Load(path) as GameObject);
		if (m_widgetPanel != null) { m_widgetPanel.name = name; NGUITools.SetLayer(m_widgetPanel, gameObject.layer); }
		return m_widgetPanel;
	}

	/// <summary>The staff list: a row a section of the downloaded credits (a title line, then its names).</summary>
	void OnCredits()
	{
		GameObject panel = OpenWidgetPanel("UI/Others/StaffPanel");
		if (panel == null) { return; }
		Transform rows = panel.transform.Find("Rows");
		GameObject template = panel.transform.Find("Row").gameObject;
		StaffDetail row = null;
		using (var reader = new System.IO.StreamReader(ExtraResourcesLoader.GetResourceStream("Texts/Credits")))
		{
			for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
			{
				if (line.Trim().Length == 0) { row = null; }
				else if (row != null) { row.AddLabelName(line); }
				else
				{
					row = NGUITools.AddChild(rows.gameObject, template).GetComponent<StaffDetail>();
					row.gameObject.SetActive(true);
					row.SetLabelTitle(line);
				}
			}
		}
		rows.GetComponent<UITable>().repositionNow = true;
	}

	/// <summary>The player's gears, a cell each (icon and name), from the panel's template under parent.</summary>
	static void AddGearCells(GameObject panel, Transform parent)
	{
		GameObject template = panel.transform.Find("Cell").gameObject;
		List<UserGear> gears = UserData.Instance.Gears;
		for (int i = 0; i < gears.Count; i++)
		{
			GameObject cell = NGUITools.AddChild(parent.gameObject, template);
			cell.name = i.ToString("D2");
			cell.SetActive(true);
			cell.transform.Find("Icon").GetComponent<UISprite>().spriteName = gears[i].Data.IconSpriteName;
			cell.transform.Find("Name").GetComponent<UILabel>().text = gears[i].Data.Name;
		}
	}

	/// <summary>The paged grid of the player's gears.</summary>
	void OnPageTable()
	{
		GameObject panel = OpenWidgetPanel("UI/Others/PageTablePanel");
		if (panel == null) { return; }
		UIPageTable table = panel.GetComponent<UIPageTable>();
		AddGearCells(panel, table.itemContainer.transform);
		table.repositionNow = true;
	}

	/// <summary>The carousel of the player's gears, laid in a row; the centred gear's name goes on the panel's label.</summary>
	void OnCarousel()
	{
		GameObject panel = OpenWidgetPanel("UI/Others/CarouselPanel");
		if (panel == null) { return; }
		UIGachaDraggablePanel carousel = panel.GetComponentInChildren<UIGachaDraggablePanel>();
		UILabel centred = panel.transform.Find("Centred").GetComponent<UILabel>();
		carousel.onFinishedSnaping = item => centred.text = item.transform.Find("Name").GetComponent<UILabel>().text;
		AddGearCells(panel, carousel.transform);
		foreach (Transform cell in carousel.transform)
		{
			cell.localPosition = new Vector3(cell.GetSiblingIndex() * (carousel.itemWidth + carousel.itemAlign), 0f, 0f);
		}
		carousel.Init();
	}
}
