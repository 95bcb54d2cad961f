/*
 * Lets the player change one sub gear slot of a deck. Init snapshots the slots, builds the
 * candidate list with generateGearList and hands it to UserGearDeck, whose cell clicks come back
 * through delCellOnClick. Picks edit the deck's AllGears and the slot cells directly through
 * doSwitchSubGear and doRemoveSubGear, and m_gearList is kept in step so the table shows what was
 * swapped out. Cancel restores both decks from the snapshots, save exports the deck properties,
 * and m_isChanged drives the save button and is passed to the hide callback. Clicks are ignored
 * until animationShowFinish or fadeInPanelComplete sets m_isReady.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ChangeSubGearPanel : ChangeGearController 
{
	/// <summary>
	/// The first key is formatted with the target slot, source slot and deck number in
	/// confirmWhenChangeSubGear.
	/// </summary>
	private const string CHANGE_SUB_GEAR_WARNING = "GEAR_EQUIP_CHANGE_SUB_GEAR_TXT";
    private const string CHANGE_MAIN_GEAR_WARNING = "GEAR_EQUIP_CONFIRM_CANNOT_CHANGE_SUB_GEAR_TXT";

	public UIPanel UIPanelGearList;

	public GameObject GOButtonGroup;
	public GameObject GOSubgearGroup;
	public GameObject GOSelectFrame;
	public GameObject GOCostWarningObj;
	public List<EquipmentSubGearGridCell> ListSubGear;
	public UILabel sortOrderLabel;
    	public GameObject GOButtonSave;
    public GameObject GOButtonSaveDisable;
	public GameObject GOButtonCancel;
	public GameObject GOButtonSort;

	public EquipmentWeaponDetailGUI WeaponDetailGUI;
	public UIPanel UIPanelTableView;

	private UserDeckInfoUI m_userDeckInfo;
	/// <summary>
	/// Candidate gears shown in the table; when not empty it begins with a null entry that stands
	/// for removing the slot's gear.
	/// </summary>
	private List<UserGear> m_gearList = new List<UserGear>();
	/// <summary>
	/// Gear of each slot at Init time, indexed like ListSubGear; read by revertAllChange and
	/// RemoveGears.
	/// </summary>
	private List<UserGear> m_originalList = new List<UserGear>();
	/// <summary>
	/// Copy of the other weapon deck's AllGears taken at Init, or null when there is no such deck;
	/// revertAllChange puts it back.
	/// </summary>
	private List<UserGear> m_alternateOriginalList;
	private EquipmentIconGearCell m_selectedCell;
	private EquipmentSubGearGridCell m_selectedSlot;
	private EquipmentSubGearGridCell m_previousSlot;
	private UserGear m_previousGear;
	/// <summary>
	/// Index into ListSubGear; the matching deck entry is AllGears[m_selectedSlotIdx + 1], e.g.
	/// slot 2 writes AllGears[3].
	/// </summary>
	private int m_selectedSlotIdx;
	private Vector3[] m_arrSubGearPosition = new Vector3[4];
	private Vector3[] m_arrSubGearOriginalPosition = new Vector3[4];
	private EquipmentState.stDeckProperties m_stDeckProperties;
	private System.Action<bool> delOnPanelHide;
	/// <summary>
	/// Gate for the click handlers; false from Init until the show or fade-in completes.
	/// </summary>
	private bool m_isReady;
	/// <summary>
	/// Deck type at the last hide; OnEnable compares it with the current type. NONE means the panel
	/// has not been hidden yet.
	/// </summary>
	private BackpackItem.EquipSlotType m_previousDeckType = BackpackItem.EquipSlotType.NONE;

	/// <summary>
	/// Sets the panel up for one slot. prepareDataList must run before generateGearList, and the
	/// alternate snapshot after it, because generateGearList is what sets m_alternateDeck.
	/// </summary>
	public void Init(EquipmentSubGearGridCell selectedSlot, UserDeck selectedDeck, System.Action<bool> onPanelHide)
	{
		UIEventListener.Get (GOButtonSave.gameObject).onClick = onUIButtonSaveClick;
		UIEventListener.Get (GOButtonCancel.gameObject).onClick = onUIButtonCancelClick;
		UIEventListener.Get (GOButtonSort.gameObject).onClick = onUIButtonSortClick;	
		m_isReady = false;
		m_isChanged = false;
		enableButton (m_isChanged);
	
		delOnPanelHide = onPanelHide;
		m_selectedDeck = selectedDeck;
		m_selectedSlot = selectedSlot;
		m_selectedDeckType = selectedDeck.SlotType;
		m_selectedSlotIdx = ListSubGear.IndexOf (selectedSlot);

		m_arrSubGearPosition[0] = new Vector3 (-385, 150, -110);
		m_arrSubGearPosition[1] = new Vector3 (-385, 40, -110);
		m_arrSubGearPosition[2] = new Vector3 (-385, -70, -110);
		m_arrSubGearPosition[3] = new Vector3 (-385, -180, -110);

		m_arrSubGearOriginalPosition[0] = new Vector3 (0, 0, -1);
		m_arrSubGearOriginalPosition[1] = new Vector3 (240, 0, -1);
		m_arrSubGearOriginalPosition[2] = new Vector3 (0, -120, -1);
		m_arrSubGearOriginalPosition[3] = new Vector3 (240, -120, -1);

		// The index comes from ListSubGear, so the slot must be one of its cells.
		GOSelectFrame.transform.localPosition = m_arrSubGearPosition [m_selectedSlotIdx];

		prepareDataList ();
		generateGearList ();
		m_alternateOriginalList = m_alternateDeck != null ? new List<UserGear>(m_alternateDeck.AllGears) : null;
		
		// The pool and click delegate are handed over before SetupGearList builds the cells.
		UserGearDeck.DictGearPool = DictGearPool;
		UserGearDeck.DelegateCellOnClick = delCellOnClick;
		
		UserGearDeck.SetupGearList (true, m_gearList, m_selectedDeck, m_alternateDeck);
	}

	void OnEnable()
	{
		// m_selectedSlot is null before Init and after save or cancel, so a re-enable refreshes
		// only while a slot is selected.
		if (m_selectedSlot != null)
		{
			updateInfo ();
			// A different deck type since the last hide means different list content, so the table
			// reloads its data instead of only redrawing.
			if (m_previousDeckType != BackpackItem.EquipSlotType.NONE && m_previousDeckType != m_selectedDeckType)
			{
				UserGearDeck.BeginLoadData ();	
			}
			else
			{
				UserGearDeck.RefreshUI ();
			}
		}
	}
	
	void ReloadGearList ()
	{
		UserGearDeck.SetupGearList (false, m_gearList, m_selectedDeck, m_alternateDeck);
	}

	public void RemoveGears (List<int> userGearIds)
	{
		UserGear tmpGear;
		foreach (var userGearId in userGearIds)
		{
			// Removing the gear that sits in the selected slot first puts back the slot's original
			// gear, or empties the slot when it had none or that is the gear removed.
			if (m_selectedSlot.UserGear != null && userGearId == m_selectedSlot.UserGear.UserGearId)
			{
				if (m_originalList[m_selectedSlotIdx] == null || m_originalList[m_selectedSlotIdx].UserGearId == userGearId)
				{
					doRemoveSubGear ();
				}
				else
				{
					doSwitchSubGear (m_originalList[m_selectedSlotIdx], m_selectedDeck, null);
					m_gearList.Remove (m_originalList[m_selectedSlotIdx]);
				}
			}

			// Only the first matching list entry is removed; the loop stops because the list has
			// just shrunk.
			for (var i = 0; i < m_gearList.Count; i++)
			{
				tmpGear = m_gearList[i];
				if (tmpGear != null && tmpGear.UserGearId == userGearId)
				{
					m_gearList.Remove(tmpGear);
					break;
				}
			}
		}

		ReloadGearList ();
	}

	/// <summary>
	/// Snapshots each slot's gear into m_originalList in ListSubGear order and routes every slot
	/// click to onGearSlotClick.
	/// </summary>
	private void prepareDataList ()
	{
		m_originalList.Clear();
		EquipmentSubGearGridCell tmpCell;
		for (int i = 0; i < ListSubGear.Count; i++)
		{
			tmpCell = ListSubGear[i];
			m_originalList.Add(tmpCell.UserGear);

			UIEventListener
                .Get(tmpCell.gameObject)
                .onClick = onGearSlotClick;
		}
	}

	private void updateUserStatusInfo ()
	{
		// Relies on UserDeckInfo and StDeckProperties having been set from outside.
		m_userDeckInfo.SetUserDeck(m_selectedDeck, m_selectedDeckType, m_stDeckProperties);
	}

	public void animationShowFinish()
	{
		m_isReady = true;
        m_selectedSlot.transform.localScale = Vector3.one;
		GOSelectFrame.SetActive (true);
	}

	private void fadePanelTableView(float value)
	{
		UIPanelTableView.alpha = value;
    }

	private void fadeInPanelComplete()
    {
        UserGearDeck.RefreshUI();
		m_isReady = true;
	}

	private void fadeOutPanelComplete()
	{
		GOSelectFrame.SetActive (false);

		if (delOnPanelHide != null)
        {
			delOnPanelHide (m_isChanged);
		}
	}

	protected override void animationOnShow ()
	{

	}

	/// <summary>
	/// Stores the deck type for the next OnEnable, empties the list and pushes it to the table so
	/// no cells remain, then finishes a frame later in fadeOutPanelComplete.
	/// </summary>
	protected override void animationOnHide ()
	{
		m_previousDeckType = m_selectedDeckType;

		m_gearList.Clear ();
		ReloadGearList ();
		UserGearDeck.RefreshUI ();
		Sydaza.CoroutineManager.instance.waitAFrameThenCallback(() =>
		{
			fadeOutPanelComplete();	
		});
	}

	private void anim_gearListFadeUpdate(float value)
	{
		UIPanelGearList.alpha = value;
	}
	
	/// <summary>
	/// Moves the deck info to z -21, re-enables the scale effect on every slot, deactivates the
	/// panel and reports the change flag.
	/// </summary>
	private void anim_gearListFadeComplete()
	{
		Vector3 pos = m_userDeckInfo.transform.localPosition;
		pos.z = -21;
		m_userDeckInfo.transform.localPosition = pos;

		for (int i = 0; i < ListSubGear.Count; i++) 
		{
			EquipmentSubGearGridCell cell = ListSubGear[i];
			UIButtonScale scaler = cell.GetComponent<UIButtonScale>();
			scaler.enabled = true;
		}

		gameObject.SetActive (false);
		
		if (delOnPanelHide != null)
		{
			delOnPanelHide (m_isChanged);
		}
	}

	//按下裝備格子
	private void onGearSlotClick(GameObject button)
	{
		// Clicking the slot that is already selected does nothing.
		if (! m_isReady)
		{
			return;
		}

	    var cell = button.GetComponent<EquipmentSubGearGridCell>();
		
	    if (m_selectedSlot != cell)
		{
			m_previousSlot = m_selectedSlot;
			m_selectedSlot = cell;
			m_selectedSlotIdx = ListSubGear.IndexOf (m_selectedSlot);
			slotUnSelectedAnim ();

			generateGearList ();
            // generateGearList depends on the slot only through its gear, so when both slots are
            // empty the list is unchanged and no reload is needed.
            if (m_previousSlot.UserGear != null || m_selectedSlot.UserGear != null)
            {
                UserGearDeck.BeginLoadData();
            }
		}
	}
	
	private void slotUnSelectedAnim ()
	{
		// The frame moves to the new slot over half a second; after 0.1 s the new slot grows to
		// full size and the previous one shrinks to 0.85.
		Vector3 targetPos = m_arrSubGearPosition [m_selectedSlotIdx];
		targetPos.z = -110;

		iTween.MoveTo (GOSelectFrame, iTween.Hash ("position", targetPos, 
		                                           "isLocal", true,
		                                           "time", .5f));

		iTween.ScaleTo (m_selectedSlot.gameObject, iTween.Hash ("scale", Vector3.one ,
		                                                        "time", .5f,
		                                                        "delay", .1f));

		iTween.ScaleTo (m_previousSlot.gameObject, iTween.Hash ("scale", new Vector3(.85f, .85f, 1) ,
		                                                        "time", .5f,
		                                                        "delay", .1f));
	}

	/// <summary>
	/// Rebuilds m_gearList: gears already in the relevant deck or decks come first, then the
	/// player's other gears of the slot's type, sorted and filtered, with a null put at index 0 if
	/// anything was listed. It also picks m_alternateDeck, which stays null outside the two weapon
	/// deck types; with no main gear the list stays empty.
	/// </summary>
	protected override List<UserGear> generateGearList()
	{
		m_alternateDeck = null;
		// Shield is the type used when the deck is neither a weapon nor an accessory deck.
		int gearType = (int)GearData.Type.SHIELD;
		m_gearList.Clear ();

		if (m_selectedDeck.MainGear == null)
		{
			return m_gearList;
		}

		if (m_selectedDeckType >= BackpackItem.EquipSlotType.WEAPON_START && m_selectedDeckType < BackpackItem.EquipSlotType.WEAPON_END)
		{
			// find alternative deck
			gearType = (int)GearData.Type.WEAPON;
			// For the first weapon deck the other deck is m_arrayDeck[1]; both main gears go
			// first, then its own sub gears without the slot's gear, then the other deck's.
			if (m_selectedDeckType == BackpackItem.EquipSlotType.MAINSLOT)
			{
				m_alternateDeck = UserData.Instance.CurrentAvatar.m_arrayDeck[1];				
				m_gearList.Add(m_selectedDeck.MainGear);
				m_gearList.Add(m_alternateDeck.MainGear);
					
				if (m_selectedSlot.UserGear != null)
				{
					m_gearList.AddRange(m_selectedDeck.SubGears.FindAll(g => g != m_selectedSlot.UserGear));
				}
				else
				{
					m_gearList.AddRange(m_selectedDeck.SubGears);
				}
				m_gearList.AddRange(m_alternateDeck.SubGears);
			}
			// The second weapon deck mirrors this with m_arrayDeck[0], listing the other deck's
			// gears ahead of its own.
			if (m_selectedDeckType == BackpackItem.EquipSlotType.SECONDARY_WEAPON)
			{
				m_alternateDeck = UserData.Instance.CurrentAvatar.m_arrayDeck[0];
					
				m_gearList.Add(m_alternateDeck.MainGear);
				m_gearList.Add(m_selectedDeck.MainGear);
				m_gearList.AddRange(m_alternateDeck.SubGears);
				if (m_selectedSlot.UserGear != null)
				{
					m_gearList.AddRange(m_selectedDeck.SubGears.FindAll(g => g != m_selectedSlot.UserGear));
				}
				else
				{
					m_gearList.AddRange(m_selectedDeck.SubGears);
				}
			}
		}
		else if (m_selectedDeckType == BackpackItem.EquipSlotType.ACCESSORY)
		{
			gearType = (int)GearData.Type.ACCESSORY;
		}
		else
		{
			m_gearList.AddRange(m_selectedDeck.Gears);
		}


		if (m_selectedSlot.UserGear != null)
		{
			m_gearList.Remove(m_selectedSlot.UserGear);	
		}
		// Adds every owned gear of the type that is not already listed and whose id differs from
		// the slot's gear.
		var gearList = UserData.Instance.Gears.FindAll(g => 
		{
			var result = true;
			result = g.GetProperty(GearData.PropertyType.TYPE) == gearType;
			result &= !m_gearList.Contains(g);
			result &= m_selectedSlot.UserGear == null || g.UserGearId != m_selectedSlot.UserGear.UserGearId;
			return result;
		});

		gearList = sortGearList(gearList , m_sortType);
		gearList = filterGearList(gearList);
		m_gearList.AddRange(gearList);
		
		// The leading null is the remove cell, since delCellOnClick treats a cell without gear as
		// removal; e.g. [a, b] becomes [null, a, b].
		if (m_gearList.Count > 0)
		{
			m_gearList.Insert(0, null);
		}

		return m_gearList;
	}

	/// <summary>
	/// Acts only when the slot holds a gear: the gear goes back to the end of the list, its deck
	/// entry is cleared, and properties and table refresh before the cell is cleared.
	/// </summary>
	private void doRemoveSubGear ()
	{
		if (m_selectedSlot.UserGear != null)
		{
			m_isChanged = true;
			enableButton(m_isChanged);
			m_gearList.Add (m_selectedSlot.UserGear);

			m_selectedDeck.AllGears[m_selectedSlotIdx+1] = null;
			m_selectedDeck.UpdateProperties ();
			updateInfo ();
			UserGearDeck.UpdateGearList (m_gearList, m_alternateDeck);
			UserGearDeck.TableGear.Reload();
			
			m_selectedSlot.SetUserGear (null);
		}
	}

	/// <summary>
	/// Puts newSelectedGear in the selected slot. isSubGear marks a gear taken from a sub slot of
	/// belongedDeck, which is cleared first. The gear that leaves the slot takes the picked gear's
	/// list entry and cell when it can; otherwise the table reloads.
	/// </summary>
	private void doSwitchSubGear (UserGear newSelectedGear, UserDeck belongedDeck, EquipmentIconGearCell currentCell, 
                                    bool isSubGear = false)
	{
		m_isChanged = true;
		enableButton(m_isChanged);
		UserGear currentGear = m_selectedSlot.UserGear;

		if (newSelectedGear != null)
		{
			// Pads AllGears with nulls up to GEAR_NUM so the slot's index + 1 can be written; a
			// list two short gets two nulls.
			if (m_selectedDeck.AllGears.Count < UserDeck.GEAR_NUM)
			{
				int fillCount = UserDeck.GEAR_NUM - m_selectedDeck.AllGears.Count;
				for (int i = 0 ; i < fillCount ; i++)
				{
					m_selectedDeck.AllGears.Add(null);
				}
			}
			if (isSubGear)
			{
				// in order to manipulation of a deck, then descend to under the member level.
				if (belongedDeck == m_selectedDeck)
				{
					// AllGears index i belongs to slot cell i - 1, so the old slot is cleared in
					// both places.
					int index = m_selectedDeck.AllGears.IndexOf (newSelectedGear);
					m_selectedDeck.AllGears[index] = null;
                    ListSubGear[index-1].SetUserGear(null);
				}
				else if (belongedDeck == m_alternateDeck)
				{
					int index = m_alternateDeck.AllGears.IndexOf (newSelectedGear);
					m_alternateDeck.AllGears[index] = null;
					m_alternateDeck.UpdateProperties();
				}
				m_selectedDeck.AllGears[m_selectedSlotIdx+1] = newSelectedGear;

				
			}
			else
			{
				m_selectedDeck.AllGears[m_selectedSlotIdx+1] = newSelectedGear;
			}
			// An empty slot has nothing to swap in, so the gear is just dropped from the list and
			// the table reloads below.
			if (currentGear == null)
			{
				m_gearList.Remove (newSelectedGear);
			}
			int listIndex = m_gearList.IndexOf(newSelectedGear);
			if( listIndex != -1)
			{
				// The gear leaving the slot takes the picked gear's entry, and the clicked cell is
				// redrawn with it without a main or sub badge.
				m_gearList[listIndex] = currentGear;
				if (currentCell != null)
				{
					currentCell.Setup( currentGear, m_selectedDeckType, DictGearPool[currentGear.GetId()], false, false, -1, -1, false);
				}
			}else{
				UserGearDeck.UpdateGearList(m_gearList, m_alternateDeck);
				UserGearDeck.TableGear.Reload();
			}
		}

		m_previousGear = currentGear;
		m_selectedDeck.UpdateProperties ();
		m_selectedSlot.SetUserGear (newSelectedGear);
		updateInfo ();
	}

	/// <summary>
	/// Writes each snapshot gear back into its slot cell and into AllGears[i + 1], so every slot
	/// returns to its Init state.
	/// </summary>
	private void revertAllChange()
	{
		EquipmentSubGearGridCell tmpCell;
		UserGear tmpGear;
		for (int i = 0; i < ListSubGear.Count; ++i)
		{
			tmpCell = ListSubGear[i];
			tmpGear = m_originalList[i];
			tmpCell.SetUserGear (tmpGear);
			m_selectedDeck.AllGears[i+1] = tmpGear;
		}
		// A sub gear taken from the other weapon deck goes back to it too.
		if (m_alternateOriginalList != null)
		{
			m_alternateDeck.AllGears = new List<UserGear>(m_alternateOriginalList);
		}

		m_selectedDeck.UpdateProperties ();
	}

	protected override void onSortConfirm(bool fire, bool water, bool tree, bool dark, bool light, bool slash, bool bash, bool stab, bool shield, bool accessory, 
	                                      SortGearType sortType)
	{
		if (! m_isReady)
		{
			return;
		}


		base.onSortConfirm (fire, water, tree, dark, light, slash, bash, stab, shield, accessory, sortType);
		generateGearList ();
		// The table receives a null alternate deck here.
		UserGearDeck.UpdateGearList (m_gearList, null);
		UserGearDeck.TableGear.Reload();
		
	}
	
	protected override void SetSortType(SortGearType sortType)
	{
		base.SetSortType(sortType);

		if (sortOrderLabel != null)
		{
			sortOrderLabel.text = GUIHelper.GetTextForSortType(m_sortType);
		}
	}
	#region Button Action Of UI
	/// <summary>
	/// enableButton runs after reloadDeckStatus so the save button follows a flag that may just
	/// have been cleared.
	/// </summary>
	private void updateInfo ()
	{
		updateUserStatusInfo ();
		reloadDeckStatus(false);
		enableButton(m_isChanged);
	}

	/// <summary>
	/// Over the cost limit the change flag is cleared, which hides Save and reports no change on
	/// hide; e.g. cost 55 with limit 50 shows the warning, and the next switch sets the flag again.
	/// </summary>
	private void reloadDeckStatus (bool isOnStart = false)
	{
		int costCurrent = m_selectedDeck.Cost;
		bool isCostWarning = costCurrent > m_selectedDeck.CostLimit;
		m_isChanged = isCostWarning ? false : m_isChanged;
		GOCostWarningObj.SetActive (isCostWarning);
	}

	/// <summary>
	/// afterSlot and beforeSlot are AllGears indices and beforeDeck is 1 or 2; the action runs only
	/// when the player presses OK.
	/// </summary>
	private void confirmWhenChangeSubGear(int afterSlot, int beforeSlot, int beforeDeck, Action onClosePopupAction)
    {
		var messageBox = MessageBoxUI.ShowMessage(
			string.Format(Localization.instance.Get(CHANGE_SUB_GEAR_WARNING), afterSlot, beforeSlot, beforeDeck),
			MessageBoxUI.Style.OkCancel);
        messageBox.onClose = () =>
        {
            if (messageBox.dialogResult == MessageBoxUI.DialogResult.Ok)
            {
                onClosePopupAction();
            }
        };
    }

     /// <summary>
     /// Main gears cannot go into a sub slot, so this only informs the player and changes nothing.
     /// </summary>
     private void confirmWhenChangeMainGear()
    {
        MessageBoxUI.ShowMessage(
             Localization.instance.Get(CHANGE_MAIN_GEAR_WARNING),
             MessageBoxUI.Style.OkOnly);
    }
    protected void enableButton(bool isEnable)
    {
        GOButtonSave.gameObject.SetActive(isEnable);
        GOButtonSaveDisable.SetActive(!isEnable);
    }
	#endregion

	#region Button Event Of UI
	/// <summary>
	/// Checks in order: no gear removes the slot's gear, a main gear of either deck is refused, a
	/// sub gear of this or the other weapon deck moves after confirmation, any other gear is
	/// equipped at once. E.g. slot 0 of the first weapon deck picking AllGears[3] of its own deck
	/// asks with (1, 3, 1).
	/// </summary>
	void delCellOnClick (GameObject go)
	{
		if (! m_isReady)
		{
			return;
		}

		var selectedCell = go.GetComponent<EquipmentIconGearCell>();
        m_selectedCell = selectedCell;
		var newGear = selectedCell.GearData;
		
        if (newGear == null)
		{
			// remove sub gear
            doRemoveSubGear();
		}
		else if ((m_alternateDeck != null && newGear == m_alternateDeck.MainGear) || newGear == m_selectedDeck.MainGear)
        {
			// change main to sub
			confirmWhenChangeMainGear();
		}
		else if (m_selectedDeck.SubGears.Contains(newGear))
		{
			// switch to sub
			confirmWhenChangeSubGear(m_selectedSlotIdx+1, m_selectedDeck.AllGears.IndexOf(newGear), m_selectedDeckType == BackpackItem.EquipSlotType.MAINSLOT ? 1 : 2 , 
                                        ()=>{doSwitchSubGear(newGear, m_selectedDeck, selectedCell, true);});
		}
		else if (m_alternateDeck != null && m_alternateDeck.SubGears.Contains(newGear))
		{
			// switch to sub of alternative deck
            confirmWhenChangeSubGear(m_selectedSlotIdx+1, m_alternateDeck.AllGears.IndexOf(newGear), m_selectedDeckType == BackpackItem.EquipSlotType.MAINSLOT ? 2 : 1, 
                            ()=>{doSwitchSubGear(newGear, m_alternateDeck, selectedCell, true);});
		}
		else
        {
			// normal
            doSwitchSubGear(newGear, m_selectedDeck, selectedCell);
		}
	}

	void onUIButtonSaveClick(GameObject button)
	{
		if (! m_isReady)
		{
			return;
		}

		// Clearing the slot makes OnEnable skip until the next Init.
		m_selectedSlot = null;
        WeaponDetailGUI.exportDeckProperties (m_selectedDeck);
        onSave();
	}

	public void onUIButtonCancelClick(GameObject button)
	{
		if (! m_isReady)
		{
			return;
		}

	 	m_selectedSlot = null;
		revertAllChange();
        m_isChanged = false;
        enableButton(m_isChanged);
		GOCostWarningObj.SetActive (false); // never to be true after cancel.
        onCancel();
	}
	
	private void onUIButtonSortClick(GameObject button)
	{
		
		// Index 0 is the null remove entry, so sorting opens only when a real gear is listed, e.g.
		// [null, a] has Count 2.
		if (m_gearList.Count > 1)
		{
			showSortPanel();
		}
	}
	#endregion
	
	#region Properties
	/// <summary>
	/// Needed by updateInfo, which runs on enable and after each change.
	/// </summary>
	public UserDeckInfoUI UserDeckInfo 
	{
		set {m_userDeckInfo = value;}
	}
	
	public EquipmentState.stDeckProperties StDeckProperties
	{
		set {m_stDeckProperties = value;}
	}
	#endregion
}
