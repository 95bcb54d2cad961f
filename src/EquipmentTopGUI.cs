/*
 * Keeps the avatar bar, the character display and the slot labels in step with UserData's current
 * avatar. Start wires the clicks and fills the bar with every filter on, ordered by level. A pick
 * copies the avatar's decks into the backpack, makes it current, refreshes the screen, then tells
 * the server the new main avatar before the decks sync. The filter fields are remembered so the
 * sort popup can be handed the ones in force.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EquipmentTopGUILoader : Sydaza.PrefabLoader
{
	protected override Object Load()
	{
		return ExtraResourcesLoader.Load("UI/Equipment/Rework/EquipmentTopGUI", false);
	}
}

/// <summary>
/// The equipment top screen: the bar of avatars (a pick makes one current), its sort popup, and a
/// button per deck slot (named "Slot" and the slot's number) labelled with the deck's main gear, which
/// opens that deck's details.
/// </summary>
public class EquipmentTopGUI : StackControllerGenerics
{
	public const string GUI_NAME = "EquipmentTopGUI";
	public const string MENU_INFO_PATH = "Prefabs/PlayerMenuSpecificInfo/";

	public AvatarBarContainer AvatarBar;
	public UIDraggablePanelExtend2 AvatarPanel;
	public GameObject GOSortButton;
	public GameObject[] SlotButtons;
	public UILabel UILabelAvatarName;
	public GameObject GOCharacter;
	public GameObject GOPanelArrow;
	public Deprecated.ChangeAvatarPanel ChangeAvatarPanel;
	public Deprecated.ChangeGearPanel ChangeGearPanel;

	[HideInInspector] public EquipmentSceneController scene;

	private AvatarBarCell m_selectedCell;
	private bool m_filterMale = true;
	private bool m_filterFemale = true;
	private bool m_filterSlash = true;
	private bool m_filterBash = true;
	private bool m_filterStab = true;
	private UserAvatar.EAvatarOrderSort m_sortOrder = UserAvatar.EAvatarOrderSort.LEVEL;

	void Start()
	{
		UIEventListener.Get(GOSortButton).onClick = onSortClick;
		UIEventListener.Get(GOPanelArrow).onClick = button => ToggleDisplayPanel();
		// Both panels get back references to this screen and to the HUD's navigation controller
		// before any click can reach them.
		ChangeAvatarPanel.topGUI = ChangeGearPanel.topGUI = this;
		ChangeAvatarPanel.hudGUI = ChangeGearPanel.hudGUI = navigationController;
		foreach (GameObject button in SlotButtons)
		{
			UIEventListener.Get(button).onClick = onSlotClick;
		}
		DoSortAvatarList(m_filterMale, m_filterFemale, m_filterSlash, m_filterBash, m_filterStab, m_sortOrder);
		RefreshUIStatus();
	}

	private static int slotOf(GameObject button)
	{
		// "Slot3" gives "3", then 3; a button named otherwise makes int.Parse throw, which
		// RefreshUIStatus in Start would already hit.
		return int.Parse(button.name.Substring("Slot".Length));
	}

	/// <summary>The avatars of the checked sexes and types, in the order, refill the emptied bar.</summary>
	public void DoSortAvatarList(bool male, bool female, bool slash, bool bash, bool stab, UserAvatar.EAvatarOrderSort order)
	{
		m_filterMale = male;
		m_filterFemale = female;
		m_filterSlash = slash;
		m_filterBash = bash;
		m_filterStab = stab;
		m_sortOrder = order;
		// Any sex other than MALE counts as female, and any type that is neither SLASH nor BASH
		// counts as stab; a female BASH avatar passes only when female and bash are both checked.
		IEnumerable<UserAvatar> avatars = UserData.Instance.GetAvatars().Where(a =>
			(a.Data.Sex == AvatarData.AvatarSex.MALE ? male : female)
			&& (a.Data.GroupData.Type == AvatarData.AvatarType.SLASH ? slash : a.Data.GroupData.Type == AvatarData.AvatarType.BASH ? bash : stab));
		switch (order)
		{
			case UserAvatar.EAvatarOrderSort.LEVEL:
				// Equal levels are ordered by ascending id, so each refill gives the same order.
				avatars = avatars.OrderByDescending(a => a.Level).ThenBy(a => a.GetId());
				break;
			case UserAvatar.EAvatarOrderSort.RANK:
				avatars = avatars.OrderByDescending(a => a.Data.GroupData.Rank).ThenBy(a => a.GetId());
				break;
			default:
				avatars = avatars.OrderBy(a => a.GetId());
				break;
		}
		Transform grid = AvatarBar.UIGridAvatars.transform;
		// Runs backwards because DestroyImmediate removes the child at once; a forward loop would
		// shift the indices and skip every other cell.
		for (int i = grid.childCount - 1; i >= 0; i--)
		{
			DestroyImmediate(grid.GetChild(i).gameObject);
		}
		// Setup is given the current avatar, and the cell it returns is kept as the selected one.
		m_selectedCell = AvatarBar.Setup(avatars.ToList(), UserData.Instance.GetAvatar(), AvatarPanel, onAvatarClick);
	}

	private void onSortClick(GameObject button)
	{
		EquipmentSortAvatarPopup popup = Sydaza.GUIManager.Instance.LoadPopup<EquipmentSortAvatarPopup, EquipmentSortAvatarPopupLoader>(EquipmentSortAvatarPopup.POPUP_NAME);
		popup.AvatarTopGUI = this;
		// The popup receives this screen, along with the filters and the order now in force.
		popup.ReturnValue(m_filterMale, m_filterFemale, m_filterSlash, m_filterBash, m_filterStab, m_sortOrder);
	}

	/// <summary>The picked avatar becomes current, with its decks in the backpack; the server is told.</summary>
	private void onAvatarClick(GameObject go)
	{
		AvatarBarCell cell = go.GetComponent<AvatarBarCell>();
		// Clicking the cell that is already selected leaves its highlight alone.
		if (m_selectedCell != null && m_selectedCell != cell)
		{
			m_selectedCell.setSelected(false);
		}
		m_selectedCell = cell;
		UserAvatar avatar = cell.Avatar;
		// An avatar with no decks, or with every deck null, gets the default avatar's decks cloned
		// first. An empty list also passes TrueForAll.
		if (avatar.m_arrayDeck.TrueForAll(deck => deck == null))
		{
			ChangeAvatarPanel.CloneDeckFromDefaultAvatar(avatar.GetId());
		}
		// ToArray gives the backpack a new array, though the deck objects in it are shared. The
		// active weapon then goes back to index 0.
		UserData.Instance.BackPack.m_equippedItems = avatar.m_arrayDeck.ToArray();
		UserData.Instance.BackPack.SetActiveWeaponIndex(0);
		UserData.Instance.SetAvatar(avatar);
		RefreshUIStatus();
		if (navigationController != null)
		{
			navigationController.RefreshUI();
		}
		AvatarModel avatarModel = new AvatarModel()
		{
			AvatarId = avatar.Data.AvatarId,
			IsMain = true
		};
		// The status is not checked: once the server answers, success or not, the decks sync with
		// no callbacks.
		RemoteWrapper.PerformRequest<AvatarModel, object>(new UserInfoRemote.UpdateMainAvatarRequest(), avatarModel, (status, answer) =>
		{
			GameFlowManager.Instance.SyncUpdateDecks(null, null);
		});
	}

	private void onSlotClick(GameObject button)
	{
		int slot = slotOf(button);
		EquipmentWeaponDetailGUI detail = navigationController.Push<EquipmentWeaponDetailGUI, EquipmentWeaponDetailGUILoader>(EquipmentWeaponDetailGUI.GUI_NAME, (int)EdgeGUINode.ScreenId.UNKNOWN);
		detail.scene = scene;
		detail.topGUI = this;
		detail.hudGUI = navigationController;
		// The slot's number is both the deck index and the slot type; the deck handed on may be
		// null.
		detail.SetDeckInfo(UserData.Instance.CurrentAvatar.m_arrayDeck[slot], (BackpackItem.EquipSlotType)slot);
	}

	/// <summary>Labels the slot's button with its deck's main gear.</summary>
	public void UpdateGearSlot(BackpackItem.EquipSlotType slotType)
	{
		// When no button carries that number, FirstOrDefault gives null and nothing is labelled.
		GameObject button = SlotButtons.FirstOrDefault(b => slotOf(b) == (int)slotType);
		if (button == null)
		{
			return;
		}
		UserDeck deck = UserData.Instance.CurrentAvatar.m_arrayDeck[(int)slotType];
		// The true argument also finds a label on an inactive child. A missing deck or main gear
		// shows the localized "not set" text.
		button.GetComponentInChildren<UILabel>(true).text = deck != null && deck.MainGear != null
			? deck.MainGear.Data.Name : Localization.instance.Get("GEAR_EQUIP_NOT_SET_TXT");
	}

	public void RefreshUIStatus()
	{
		ReloadCharacterDisplay(UserData.Instance.GetAvatar());
		foreach (GameObject button in SlotButtons)
		{
			UpdateGearSlot((BackpackItem.EquipSlotType)slotOf(button));
		}
		// The highlight follows UserData's avatar, not m_selectedCell.
		foreach (AvatarBarCell barCell in AvatarBar.UIGridAvatars.GetComponentsInChildren<AvatarBarCell>())
		{
			barCell.setSelected(barCell.Avatar == UserData.Instance.GetAvatar());
		}
	}

	/// <summary>Shown again (back from the details), the character stands anew: hiding it cleared its gears and pose.</summary>
	protected override void OnNodeReady()
	{
		base.OnNodeReady();
		ReloadCharacterDisplay(UserData.Instance.GetAvatar());
	}

	/// <summary>The avatar's name, and its character in its menu idle pose (the avatar's PlayerMenuSpecificInfo) wearing its gears.</summary>
	public void ReloadCharacterDisplay(UserAvatar avatar)
	{
		// A null avatar blanks the name and leaves the character as it is.
		UILabelAvatarName.text = avatar != null ? avatar.Data.Name : string.Empty;
		if (avatar == null)
		{
			return;
		}
		PlayerMenuSpecificInfo info = (PlayerMenuSpecificInfo)ExtraResourcesLoader.Load(MENU_INFO_PATH + avatar.GetId(), typeof(PlayerMenuSpecificInfo));
		GOCharacter.GetComponent<Animator>().Play(info.idleAnimName);
		// The character wears the main slot's deck only.
		Player.WearGears(GOCharacter, avatar, avatar.m_arrayDeck[(int)BackpackItem.EquipSlotType.MAINSLOT]);
	}

	/// <summary>Shows the avatar panel, or when it is shown, hides it and shows the deck panel.</summary>
	public void ToggleDisplayPanel()
	{
		// Read before both panels are hidden; exactly one of them is then shown.
		bool showAvatars = !ChangeAvatarPanel.gameObject.activeSelf;
		ChangeAvatarPanel.Show(false);
		ChangeGearPanel.Show(false);
		if (showAvatars)
		{
			ChangeAvatarPanel.Show(true);
		}
		else
		{
			ChangeGearPanel.Show(true);
		}
	}
}
