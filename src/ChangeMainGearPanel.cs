/*
 * Runs the panel for swapping the main gear of one deck, or its accessory, and tracks the unsaved
 * change until save or cancel. Init builds the candidate list through generateGearList and
 * snapshots the gear arrays of the deck and, for weapon slots, of the other weapon deck. Cell
 * clicks pass through delCellOnClick into doSwitchMainGear, which edits the deck in place and
 * swaps the old gear into the list; updateInfo then refreshes the gear, skill and deck-cost views.
 * Save keeps the new gear and cancel replays the original and restores the snapshots. Both end in
 * animationOnHide, which reports m_isChanged to the hide callback a frame later.
 */
using System;
using System.Collections.Generic;
using Sydaza;
using UnityEngine;

public class ChangeMainGearPanel : ChangeGearController {

    private const string CHANGE_SUB_GEAR_WARNING = "GEAR_EQUIP_CHANGE_MAIN_GEAR_TXT";
    private const string CHANGE_MAIN_GEAR_WARNING = "GEAR_EQUIP_CONFIRM_CANNOT_CHANGE_MAIN_GEAR_TXT";

    public UnityEngine.GameObject GOButtonSave;
    public UnityEngine.GameObject GOButtonSaveDisable;
    public UnityEngine.GameObject GOButtonCancel;
    public UIButton GOButtonSort;
    public UnityEngine.GameObject GOCostWarningObj;
    public UILabel sortOrderLabel;
    public UIPanel UIPanelGearList;

    public UnityEngine.GameObject GOButtonGroup;
    public EquipmentWeaponDetailGUI WeaponDetailGUI;
    public UIPanel UIPanelTableView;

    public EquipmentWeaponDetailGUI.SubgearUnEquipedEventHandler OnSubgearUnEquiped;

    private GameObject m_GOMainGearHolder;

    private UserDeckInfoUI m_userDeckInfo;
    private GearInfoUI m_gearInfo;
    private PassiveSkillInfoUI m_passiveSkillInfo;
    private ActiveSkillInfoUI m_activeSkillInfo;
    private GameObject m_GOGearSkill;
    private EquipmentState.stDeckProperties m_stDeckProperties;

    /// <summary>
    /// Main gear at Init or at the last save; cancel and RemoveGears switch back to it.
    /// </summary>
    private UserGear m_originalGear;
    private List<UserGear> m_originalGears;
    private List<UserGear> m_alternateOriginalGears;
    private UserGear m_selectedGear;
    private EquipmentIconGearCell m_selectedCell;
    private System.Action<bool> delOnPanelHide;

    /// <summary>
    /// Clicks on cells, save and cancel are ignored until a show or fade-in completion sets this.
    /// </summary>
    private bool m_isReady = false;
    private bool m_isEnableSort = true;

    /// <summary>
    /// Slot type at the last hide; OnEnable compares it with the current type to choose between a
    /// full reload and a refresh.
    /// </summary>
    private BackpackItem.EquipSlotType m_previousDeckType = BackpackItem.EquipSlotType.NONE;

    public void Init(UserDeck selectedDeck, System.Action<bool> onPanelHide) {
        UIEventListener.Get(GOButtonSave.gameObject).onClick = this.onUIButtonSaveClick;
        UIEventListener.Get(GOButtonCancel.gameObject).onClick = this.onUIButtonCancelClick;
        UIEventListener.Get(GOButtonSort.gameObject).onClick = this.onUIButtonSortClick;

        m_isReady = false;
        m_isChanged = false;
        enableButton(m_isChanged);

        delOnPanelHide = onPanelHide;

        m_selectedDeck = selectedDeck;
        m_selectedGear = selectedDeck.MainGear;
        m_originalGear = selectedDeck.MainGear;
        m_selectedDeckType = selectedDeck.SlotType;

        // Must run before the snapshots below because it assigns m_alternateDeck, which stays null
        // for non-weapon slots.
        generateGearList();
        // Cancel puts back the sub gears a swap takes from either weapon deck.
        m_originalGears = new List<UserGear>(selectedDeck.AllGears);
        m_alternateOriginalGears = m_alternateDeck != null ? new List<UserGear>(m_alternateDeck.AllGears) : null;

        m_isEnableSort = m_neededEquipList.Count > 0;

        UserGearDeck.DictGearPool = DictGearPool;
        UserGearDeck.DelegateCellOnClick = delCellOnClick;
        UserGearDeck.SetupGearList(true, m_neededEquipList, m_selectedDeck, m_alternateDeck);

        enableButton(false);
    }

    void OnEnable() {
        if (m_selectedGear != null) {
            updateInfo();
        }
        if (m_previousDeckType != BackpackItem.EquipSlotType.NONE && m_previousDeckType != m_selectedDeckType) {
            UserGearDeck.BeginLoadData();
        } else {
            UserGearDeck.RefreshUI();
        }

    }

    private void ReloadGearList() {
        UserGearDeck.SetupGearList(false, m_neededEquipList, m_selectedDeck, m_alternateDeck);
    } 

    public void RemoveGears(List<int> userGearIds) {
        foreach (int userGearId in userGearIds) {
            // If the removed gear is the one being tried as main, the original is switched back in
            // reverse mode so the list is not edited there. The original is then dropped from the
            // list so it is not offered again.
            if (m_selectedGear != null && userGearId == m_selectedGear.UserGearId) {
                doSwitchMainGear(m_originalGear, m_selectedDeck, m_selectedCell, false, true);
                m_neededEquipList.Remove(m_originalGear);
            }
            // Removes every candidate with this id, including duplicates; null placeholders are
            // kept.
            m_neededEquipList.RemoveAll(g => (g != null) && (g.UserGearId == userGearId));
        }
        ReloadGearList();
    }

    // update Info
    private void updateInfo() {
        updateMainGearInfo();
        updateUserStatusInfo();
        reloadDeckStatus();
        enableButton(m_isChanged);
    }

    private void updateMainGearInfo() {
        m_gearInfo.SetUserGear(m_selectedGear);
        if (m_selectedGear != null) {
            m_GOGearSkill.SetActive(true);
            // Only the first passive skill is shown. When no gear is selected the skill object is
            // left as it is.
            if (m_selectedGear.PassiveSkills.Count > 0) {
                PassiveSkillData passiveSkillData = m_selectedGear.PassiveSkills[0].Data;
                m_passiveSkillInfo.SetSkillData(passiveSkillData);
            } else {
                m_passiveSkillInfo.SetSkillData(null);
            }

            if (m_selectedGear.Data.SpecialSkill != null) {
                ActiveSkillData activeSkillData = m_selectedGear.Data.SpecialSkill;
                m_activeSkillInfo.SetActiveSkillData(activeSkillData);
            } else {
                m_activeSkillInfo.SetActiveSkillData(null);
            }
        }
    }

    private void updateUserStatusInfo() {
        m_userDeckInfo.SetUserDeck(m_selectedDeck, m_selectedDeckType, m_stDeckProperties);
    }

    public void animationShowFinish() {
        m_isReady = true;
    }

    private void fadePanelTableView(float value) {
        UIPanelTableView.alpha = value;
    }

    /// <summary>
    /// Refreshes the table before accepting clicks again.
    /// </summary>
    private void fadeInPanelComplete() {
        UserGearDeck.RefreshUI();
        m_isReady = true;
    }

    private void fadeOutPanelComplete() {
        if (delOnPanelHide != null) {
            delOnPanelHide(m_isChanged);
        }
    }

    protected override void animationOnShow() { }

    /// <summary>
    /// Records the slot type, empties the candidate list and shows the emptied table, then waits a
    /// frame before reporting m_isChanged to the hide callback.
    /// </summary>
    protected override void animationOnHide() {
        m_previousDeckType = m_selectedDeckType;

        m_neededEquipList.Clear();
        ReloadGearList();
        UserGearDeck.RefreshUI();
        CoroutineManager.instance.waitAFrameThenCallback(() => {
            m_previousDeckType = m_selectedDeckType;
            fadeOutPanelComplete();
        });
    }

    /**
     * Filter gear list based on gearType
     *  - MAIN / SECONDARY WEAPON: GearData.PROPERTY_TYPE == 1
     *  - ACCESSORY: GearData.PROPERTY_TYPE == 3
     *  - SUB GEAR: GearData.PROPERTY_TYPE == 2
     */
    protected override List<UserGear> generateGearList() {
        m_alternateDeck = null;
        m_neededEquipList.Clear();
        // Slots outside the weapon range that are not ACCESSORY search shield-type gear.
        int gearType = (int)GearData.Type.SHIELD;
        if (m_selectedDeckType >= BackpackItem.EquipSlotType.MAINSLOT && m_selectedDeckType < BackpackItem.EquipSlotType.SUBSLOT1) {
            gearType = (int)GearData.Type.WEAPON;
            // For the main slot the alternate deck is deck 1; for the secondary slot it is deck 0.
            // Gear already equipped in either deck is placed first in the list and is excluded
            // from the pool below.
            if (m_selectedDeckType == BackpackItem.EquipSlotType.MAINSLOT) {
                m_alternateDeck = UserData.Instance.CurrentAvatar.m_arrayDeck[1];
                m_neededEquipList.Add(m_alternateDeck.MainGear);
                m_neededEquipList.AddRange(m_selectedDeck.SubGears);
                m_neededEquipList.AddRange(m_alternateDeck.SubGears);
            }
            if (m_selectedDeckType == BackpackItem.EquipSlotType.SECONDARY_WEAPON) {
                m_alternateDeck = UserData.Instance.CurrentAvatar.m_arrayDeck[0];
                m_neededEquipList.Add(m_alternateDeck.MainGear);
                m_neededEquipList.AddRange(m_alternateDeck.SubGears);
                m_neededEquipList.AddRange(m_selectedDeck.SubGears);
            }
        } else if (m_selectedDeckType == BackpackItem.EquipSlotType.ACCESSORY) {
            gearType = (int)GearData.Type.ACCESSORY;
        } else {
            m_neededEquipList.AddRange(m_selectedDeck.SubGears);
        }

        // The pool is every owned gear of the slot's type that is not already listed and is not
        // the current selection. Only this pool is sorted and filtered; the equipped gear added
        // above is not.
        List<UserGear> gearList = UserData.Instance.Gears.FindAll(g => {
            bool result = true;
            // check weapon type
            result = g.GetProperty(GearData.PropertyType.TYPE) == gearType;
            // check gear equiped
            result &= !m_neededEquipList.Contains(g);
            result &= m_selectedGear == null || g.UserGearId != m_selectedGear.UserGearId;
            return result; 
        });

        gearList = sortGearList(gearList, m_sortType);
        gearList = filterGearList(gearList);
        m_neededEquipList.AddRange(gearList);

        // The leading null becomes the cell that unequips the accessory in delCellOnClick; it is
        // added only when there is something to show or remove.
        if (m_selectedDeckType == BackpackItem.EquipSlotType.ACCESSORY) {
            if (m_neededEquipList.Count > 0 || m_selectedGear != null) {
                m_neededEquipList.Insert(0, null);
            }
        }
        return m_neededEquipList;
    }

    /// <summary>
    /// Clears slot 0, returns the removed accessory to the candidates and hides its skills; does
    /// nothing when no accessory is selected.
    /// </summary>
    private void doRemoveAccessory() {
        if (m_selectedGear != null) {
            m_isChanged = true;
            m_selectedDeck.SetGear(0, null, true);
            m_selectedDeck.UpdateProperties();

            m_neededEquipList.Add(m_selectedGear);
            m_selectedGear = null;

            updateInfo();
            m_GOGearSkill.SetActive(false);
            UserGearDeck.TableGear.Reload();
        }
    }

    // EVENT
    private void delCellOnClick(GameObject go) {
        // A null cell removes the accessory, and the other deck's main gear only shows a notice. A
        // sub gear from either weapon deck needs confirmation first, and any other gear is
        // switched in at once.
        if (!m_isReady) {
            return;
        }
        WeaponDetailGUI.anim_hideGearDetailComplete();
        EquipmentIconGearCell selectedCell = go.GetComponent<EquipmentIconGearCell>();
        m_selectedCell = selectedCell;
        UserGear newGear = selectedCell.GearData;
        if (newGear == null) {
            doRemoveAccessory();
        } else if (m_alternateDeck != null && newGear == m_alternateDeck.MainGear) {
            confirmWhenChangeMainGear();
        } else if (m_selectedDeck.SubGears.Contains(newGear)) {
            confirmWhenChangeSubGear(() => {
                doSwitchMainGear(newGear, m_selectedDeck, selectedCell, true);
            });
        } else if (m_alternateDeck != null && m_alternateDeck.SubGears.Contains(newGear)) {
            confirmWhenChangeSubGear(() => {
                doSwitchMainGear(newGear, m_alternateDeck, selectedCell, true);
            });
        } else {
            doSwitchMainGear(newGear, m_selectedDeck, selectedCell);
        }
    }

    private void doSwitchMainGear(UserGear newSelectedGear, UserDeck belongedDeck, EquipmentIconGearCell currentCell, bool isSubGear = false, bool isReverse = false) {
        m_isChanged = true;
        // The outgoing main gear, swapped into the clicked gear's list position below.
        UserGear temp = m_selectedDeck.MainGear;
        m_selectedGear = newSelectedGear;

        // pad the gear array of the deck to five slots
        if (m_selectedDeck.AllGears.Count < UserDeck.GEAR_NUM) {
            int countEmptyAllGears = UserDeck.GEAR_NUM - m_selectedDeck.AllGears.Count;
            for (int i = 0; i < countEmptyAllGears; i++) {
                m_selectedDeck.AllGears.Add(null);
            }
        }

        // if change gear is subGear of itself
        if (isSubGear) {
            // The gear's old slot is emptied in whichever deck holds it. For its own deck the
            // handler gets the index minus one, the sub-gear position after the main slot at 0;
            // e.g. AllGears[2] reports 1.
            if (m_selectedDeck.AllGears.Contains(newSelectedGear)) {
                int newSelectedGearIndex = m_selectedDeck.AllGears.IndexOf(newSelectedGear);
                m_selectedDeck.AllGears[newSelectedGearIndex] = null;  // update gear array of deck
                if (OnSubgearUnEquiped != null) {
                    OnSubgearUnEquiped(newSelectedGearIndex - 1);
                }
            } else if (m_alternateDeck.AllGears.Contains(newSelectedGear)) {
                int newSelectedGearIndex = m_alternateDeck.AllGears.IndexOf(newSelectedGear);
                m_alternateDeck.AllGears[newSelectedGearIndex] = null; // update gear array of deck
                m_alternateDeck.UpdateProperties();
            }
        }

        m_selectedDeck.SetGear(0, newSelectedGear, false);

        // With no previous main, the gear is dropped instead of swapped. Unless it was listed
        // twice, IndexOf below then returns -1, so the cell update that reads temp.GetId() is not
        // reached with a null temp.
        if (temp == null) {
            m_neededEquipList.Remove(newSelectedGear);
        }

        // Reverse mode, used by cancel and RemoveGears, edits the deck only and leaves the
        // candidate list and cells alone.
        if (!isReverse) {
            int newGearIndex = m_neededEquipList.IndexOf(newSelectedGear);
            if (newGearIndex != -1) {
                m_neededEquipList[newGearIndex] = temp;
                if (currentCell != null) {
                    currentCell.Setup(temp, m_selectedDeckType, DictGearPool[temp.GetId()], false, false);
                }
            } else {
                UserGearDeck.UpdateGearList(m_neededEquipList, m_alternateDeck);
                UserGearDeck.TableGear.Reload();
            }
        }

        updateInfo();
    }

    /// <summary>
    /// Over the cost limit the change flag is forced false, so updateInfo keeps the save button
    /// disabled and the warning shows; e.g. a cost of 55 with a limit of 50.
    /// </summary>
    private void reloadDeckStatus(bool isOnStart = false) {
        int deckCost = m_selectedDeck.Cost;
        bool isEnableButtonSave = deckCost <= m_selectedDeck.CostLimit;
        m_isChanged = isEnableButtonSave ? m_isChanged : false;
        GOCostWarningObj.SetActive(!isEnableButtonSave);
    }

    /// <summary>
    /// Rebuilds the candidates with the new flags and passes no alternate deck to the table.
    /// </summary>
    protected override void onSortConfirm(bool fire, bool water, bool tree, bool dark, bool light, bool slash, bool bash, bool stab, bool shield, bool accessory, SortGearType sortType) {
        base.onSortConfirm(fire, water, tree, dark, light, slash, bash, stab, shield, accessory, sortType);
        generateGearList();
        UserGearDeck.UpdateGearList(m_neededEquipList, null);
        UserGearDeck.TableGear.Reload();
    }

    protected override void SetSortType(SortGearType sortType) {
        base.SetSortType(sortType);
        if (sortOrderLabel != null) {
            sortOrderLabel.text = GUIHelper.GetTextForSortType(m_sortType);
        }
    }

    private void onUIButtonSaveClick(UnityEngine.GameObject button) {
        if (!m_isReady) {
            return;
        }
        // When the main gear changed, it becomes the new original and the save button is disabled
        // before hiding.
        if (m_originalGear != m_selectedDeck.MainGear) {
            m_originalGear = m_selectedDeck.MainGear;
            m_selectedGear = null;
            enableButton(false);
        }
        WeaponDetailGUI.exportDeckProperties(m_selectedDeck);
        onSave();
    }

    public void onUIButtonCancelClick(UnityEngine.GameObject button) {
        if (!m_isReady) {
            return;
        }
        // With no original main gear, as for an empty accessory slot, cancel removes whatever was
        // tried instead.
        if (m_originalGear != null) {
            doSwitchMainGear(m_originalGear, m_selectedDeck, m_selectedCell, false, true);
        } else {
            doRemoveAccessory();
        }
        // Restoring both snapshots also undoes the sub-gear slots emptied by doSwitchMainGear and
        // the padding added there.
        m_selectedDeck.AllGears = new List<UserGear>(m_originalGears);
        if (m_alternateOriginalGears != null) {
            m_alternateDeck.AllGears = new List<UserGear>(m_alternateOriginalGears);
        }
        WeaponDetailGUI.RefreshUI();
        m_selectedGear = null;
        m_originalGear = null;

        m_isChanged = false;
        enableButton(m_isChanged);

        GOCostWarningObj.SetActive(false);

        // onCancel clears m_isChanged again and hides, so the hide callback reports no change.
        onCancel();
    }

    public void showMainGearDetail(GameObject go) {
        WeaponDetailGUI.openGearPopupDetail(go);
    }

    void onUIButtonSortClick(GameObject button) {
        if (m_isEnableSort) {
            showSortPanel();
        }
    }

    private void confirmWhenChangeSubGear(System.Action onClosePopupAction) {
        MessageBoxUI messageBox = MessageBoxUI.ShowMessage(Localization.instance.Get(CHANGE_SUB_GEAR_WARNING), MessageBoxUI.Style.OkCancel);
        // The action runs only for an OK result; cancel leaves the deck untouched.
        messageBox.onClose = () => {
            if (messageBox.dialogResult == MessageBoxUI.DialogResult.Ok) {
                onClosePopupAction();
            }
        };
    }

    private void confirmWhenChangeMainGear() {
        MessageBoxUI.ShowMessage(Localization.instance.Get(CHANGE_MAIN_GEAR_WARNING), MessageBoxUI.Style.OkOnly);
    }

    // Enable & Disable save button
    protected void enableButton(bool isEnable) {
        // The active and disabled save objects are always shown in opposite states.
        GOButtonSave.gameObject.SetActive(isEnable);
        GOButtonSaveDisable.SetActive(!isEnable);
    }


    /*
     * 
     * PROPERTIES
     * 
    **/
    public GameObject MainGearHolder {
        set {
            m_GOMainGearHolder = value;
        }
    }
    /// <summary>
    /// These write-only setters supply the views that updateInfo and doRemoveAccessory dereference,
    /// so they must be set before a selection is shown.
    /// </summary>
    public UserDeckInfoUI UserDeckInfo {
        set {
            m_userDeckInfo = value;
        }
    }
    public GearInfoUI GearInfo {
        set {
            m_gearInfo = value;
        }
    }
    public PassiveSkillInfoUI PassiveSkillInfo {
        set {
            m_passiveSkillInfo = value;
        }
    }
    public ActiveSkillInfoUI ActiveSkillInfo {
        set {
            m_activeSkillInfo = value;
        }
    }
    public GameObject GOGearSkill {
        set {
            m_GOGearSkill = value;
        }
    }
    public EquipmentState.stDeckProperties StDeckProperties {
        set {
            m_stDeckProperties = value;
        }
    }

}
