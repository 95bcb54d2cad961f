/*
 * Shows and edits one equipment deck of the current avatar: a main gear with its skills, four sub
 * gear cells, the deck's stats and a title picked by slot type. SetDeckInfo keeps two copies of
 * the deck, a working copy that edits change and an original copy that revertChange restores.
 * Edits happen in ChangeMainGearPanel and ChangeSubGearPanel, which report back through
 * onMainGearPanelHide and onSubGearPanelHide. The isSaved flag drives the save and cancel buttons
 * and the HUD back and home callbacks. Deck switching by button or flick goes through
 * checkMoveNextDeck, which asks before discarding unsaved edits.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TouchScript.Events;

/// <summary>
/// A stacked GUI node. Redraws happen in OnNodeReady and RefreshUI, and OnNodeEnable and
/// OnNodeDisable hand the HUD buttons over and back.
/// </summary>
public class EquipmentWeaponDetailGUI : StackControllerGenerics
{
    public const string GUI_NAME = "EquipmentWeaponDetailGUI";

    public GameObject GORootWindow;
    public GameObject GORootTitle;
    public UILabel UILabelMainGearTitle;
    public UILabel UILabelSubGearTitle;
    public GameObject GOButtonCancelAll;
    public GameObject GOButtonSaveAll;
    public GameObject GOButtonSaveAllDisable;
    public GameObject GOButtonCancelAllDisable;
    public GameObject GOMainGear;
    public GameObject GOButtonLeft;
    public GameObject GOButtonRight;
    public UIButtonExtended UIButtonAutoFormation;

    public GameObject[] titleObjs;
    public string[] MainGearTitleTexts;
    public string[] SubGearTitleTexts;
    public PageIndicatorController PageController;
    public PassiveSkillInfoUI PassiveSkillComp;
    public ActiveSkillInfoUI ActiveSkillComp;
    public UserDeckInfoUI UserDeckInfo;

    public GameObject GOMainGearHolder;
    public ChangeMainGearPanel GOChangeMainGear;
    public ChangeSubGearPanel GOChangeSubGear;

    /// <summary>
    /// When set, nextDeck passes this screen, the current slot index and the offset to this handler
    /// instead of walking the avatar's decks itself.
    /// </summary>
    public Action<EquipmentWeaponDetailGUI, int, int> eventDeckChanged;

    /// <summary>
    /// These three are not assigned in this class. topGUI must be non-null before a save succeeds
    /// or a revert runs, since both call UpdateGearSlot on it. hudGUI may be null, and
    /// setHUDButtons then does nothing.
    /// </summary>
    [HideInInspector] public EquipmentSceneController scene;
    [HideInInspector] public EquipmentTopGUI topGUI;
    [HideInInspector] public LabyrinthHUD hudGUI;
    UserData m_userData;

    /// <summary>
    /// Snapshot taken in SetDeckInfo and after each successful save. revertChange writes it back
    /// into the avatar's deck array. It stays null when SetDeckInfo receives a null deck.
    /// </summary>
    private UserDeck m_originalDeck = new UserDeck();
    /// <summary>
    /// Working copy that the edit panels and AutoFormation change in place. It only reaches the
    /// avatar's decks on save.
    /// </summary>
    private UserDeck m_selectedDeck;
    /// <summary>
    /// Stats computed by exportDeckProperties. They are handed to both edit panels and to
    /// UserDeckInfo.
    /// </summary>
    private EquipmentState.stDeckProperties m_stDeckProperties;
    private GearInfoUI m_selectedGearUI;

    private BackpackItem.EquipSlotType m_selectedSlotType;
    private Animator m_animController;
    /// <summary>
    /// Sub gears as last loaded or saved. Auto formation compares its result against this list to
    /// decide whether the deck still counts as saved.
    /// </summary>
    private ArrayList m_arrChangedGear;

    /// <summary>
    /// isMainEdit and isSubEdit keep a second edit panel from opening while one is open. Saving
    /// sets both while the sync is pending.
    /// </summary>
    private bool isMainEdit;
    private bool isSubEdit;
    /// <summary>
    /// True while the working deck matches the last loaded or saved deck. Once it is false, only a
    /// save or a revert sets it back.
    /// </summary>
    private bool isSaved = true;
    /// <summary>
    /// Card textures keyed by gear id. SetDeckInfo fills it through asynchronous callbacks, and
    /// both edit panels share it.
    /// </summary>
    private Dictionary<int, Texture> m_dictGearPool = new Dictionary<int, Texture>();

    public GearInfoUI MainGearInfoUI;
    public EquipmentSubGearGridCell[] SubGearInfoUIs;
    public List<GameObject> notEquipSlotObjs;
    public GameObject GOAllNotEquipNotification;
    public UILabel UILabelNotEquip;
    public GameObject GOGearSkill;

    private GameObject GOSelectedSlot;
    public TouchScript.Gestures.FlickGesture flickGesture;

    public static UserGear gearAfterChange;

    private void Destroy()
    {
        // Called from OnDestroy so the flick gesture no longer calls back into a destroyed screen.
        flickGesture.StateChanged -= Gesture_ChangeStateChange;
    }

    // Use this for initialization
    void Start()
    {
        m_ignoreBackKey = true;
        m_userData = UserData.Instance;
        flickGesture.StateChanged += Gesture_ChangeStateChange;
        flickGesture.gameObject.layer = LayerMask.NameToLayer("Touch");

        m_animController = gameObject.GetComponent<Animator>();

        UIEventListener.Get(GOButtonLeft.gameObject).onClick = onPreviousDeck;
        UIEventListener.Get(GOButtonRight.gameObject).onClick = onNextDeck;
        UIEventListener.Get(UIButtonAutoFormation.gameObject).onClick = onAutoFormationClick;
        UIEventListener.Get(GOButtonSaveAll.gameObject).onClick = onGOButtonSaveAllClick;
        UIEventListener.Get(GOButtonCancelAll.gameObject).onClick = onGOButtonCancelAllClick;

        // Every sub gear cell opens the sub gear editor. onSubGearClick removes these handlers
        // while the editor is open, and onSubGearPanelHide puts them back.
        foreach (var subgearInfoUI in SubGearInfoUIs)
        {
            UIEventListener.Get(subgearInfoUI.gameObject).onClick = onSubGearClick;
        }

        // Removals are forwarded to whichever edit panel is open. OnDestroy unsubscribes again.
        UserData.Instance.GearsRemoved += OnGearsRemoved;

        // At this point m_selectedDeck may still be null. In that case refreshDeckInfoUI passes
        // ACCESSORY as the slot type.
        refreshDeckInfoUI();
    }

    private bool isOpenMainDescription = false;
    public UIPanel PanelExplaination;
    public UILabel UILabelGearDescription;
    /// <summary>
    /// Seconds the description panel has stayed fully opaque. hideGearDetail and
    /// anim_hideGearDetailComplete reset it.
    /// </summary>
    float closeDecriptionTime;

    void Update()
    {
        // Exact equality means the timer only runs once the open tween has reached 1. During the
        // 0.5 second fade-out the alpha is below 1, so the hide does not fire again.
        if (PanelExplaination.alpha == 1f) // close when full alpha
        {
            closeDecriptionTime += Time.deltaTime;
            if (closeDecriptionTime >= 5f)
            {
                hideGearDetail(null);
            }
        }
    }

    protected override void OnNodeReady()
    {
        base.OnNodeReady();

        RefreshUI();
    }

    protected override void OnNodeEnable()
    {
        base.OnNodeEnable();

        // With unsaved edits this disables HUD back and home and routes them to onBack and onHome.
        // With none it enables them and clears the callbacks.
        setHUDButtons(isSaved, isSaved);
    }

    protected override void OnNodeDisable()
    {
        base.OnNodeDisable();

        // Leaves the HUD with both keys enabled and no callbacks from this screen.
        setHUDButtons(true, true);
    }

    private void OnDestroy()
    {
        Destroy();
        UserData.Instance.GearsRemoved -= OnGearsRemoved;
    }

    private void Gesture_ChangeStateChange(object sender, GestureStateChangeEventArgs e)
    {
        // Only a finished flick counts, and only while this node is on top of the stack. A flick
        // with zero horizontal movement does nothing.
        if (e.State == TouchScript.Gestures.Gesture.GestureState.Ended)
        {
            if (StackControllerGenerics.PeekTop() == this)
            {
                if (flickGesture.ScreenFlickVector.x > 0)
                {
                    checkMoveNextDeck(1);
                }
                else if (flickGesture.ScreenFlickVector.x < 0)
                {
                    checkMoveNextDeck(-1);
                }
            }
        }
    }

    private void onNextDeck(GameObject go)
    {
        checkMoveNextDeck(1);
    }

    private void onPreviousDeck(GameObject go)
    {
        checkMoveNextDeck(-1);
    }

    private void checkMoveNextDeck(int offset)
    {
        // No deck switch while either edit panel is open, because the panels hold references to
        // the current working deck.
        if (GOChangeMainGear.gameObject.activeSelf == false
            && GOChangeSubGear.gameObject.activeSelf == false)
        {
            // With unsaved edits the user must confirm. OK reverts the working deck and then
            // moves, Cancel stays on the current deck with its edits.
            if (!isSaved)
            {
                string str = Sydaza.Localizer.Instance.Get("GEAR_EQUIP_POPUP_SAVE_LEAVE_TXT");
                MessageBoxUI msgbox = MessageBoxUI.ShowMessage(str, MessageBoxUI.Style.OkCancel, null, EdgeGUINode.ScreenId.UNKNOWN, true);
                msgbox.onClose = () =>
                {
                    if (msgbox.dialogResult == MessageBoxUI.DialogResult.Ok)
                    {
                        revertChange();
                        nextDeck(offset);
                    }
                };
            }
            else
            {
                nextDeck(offset);
            }
        }
    }

    /// <summary>
    /// Both stored decks are new copies of the argument, so edits never touch the passed deck until
    /// a save. A null deck yields an empty working deck whose slot type and deck id come from
    /// slotType.
    /// </summary>
    public void SetDeckInfo(UserDeck deck, BackpackItem.EquipSlotType slotType, bool isNeedToRefresh = true)
    {
        // Requests card textures only for gear ids not yet cached. The lambda fills the pool
        // later, possibly after this method returns.
        foreach (UserGear gear in UserData.Instance.Gears)
        {
            if (!m_dictGearPool.ContainsKey(gear.GetId()))
            {
                gear.Data.GetGearCard(delegate(Texture text)
                {
                    m_dictGearPool[gear.GetId()] = text;
                });
            }
        }
        m_selectedDeck = deck != null ? new UserDeck(deck) : null;
        m_originalDeck = deck == null ? null : new UserDeck(deck);
        m_selectedSlotType = slotType;
        // Check for null value
        if (m_selectedDeck == null)
        {
            m_selectedDeck = new UserDeck();
            m_selectedDeck.SlotType = slotType;
            m_selectedDeck.DeckId = UserDeck.GetDeckIdFromSlotType(slotType);
        }

        // The list is created on first use and cleared on later calls, so it only holds the new
        // deck's sub gears.
        if (m_arrChangedGear == null)
        {
            m_arrChangedGear = new ArrayList();
        }
        else
        {
            m_arrChangedGear.Clear();
        }
        if (m_selectedDeck.Gears != null)
            m_arrChangedGear.AddRange(m_selectedDeck.SubGears.ToArray());

        // Stats must be recomputed before RefreshUI, since refreshDeckInfoUI shows them.
        exportDeckProperties(m_selectedDeck);
        RefreshUI();
    }

    public void UpdateAvatarGearSlot()
    {
    }

    private void nextDeck(int offset)
    {
        // Closes the description panel at once, without its fade, before the deck changes under
        // it.
        anim_hideGearDetailComplete();

        displayMainGearObject(false);

        if (PageController != null)
        {
            // The page indicator moves by offset on both paths below, whether or not the external
            // handler is set.
            PageController.CurrentPageIndex += offset;
        }
        // Falls back to the stored slot type when there is no working deck.
        BackpackItem.EquipSlotType currentSlot = m_selectedDeck != null ? m_selectedDeck.SlotType : m_selectedSlotType;
        UserDeck newDeck = null;
        int newSlot = (int)currentSlot;
        // The wrap length comes from the backpack's equipped items and is used to index the
        // avatar's deck array.
        int length = m_userData.BackPack.m_equippedItems.Length;

        // Walks slots in the direction of offset, wrapping at both ends, and skips slots whose
        // deck is null. With a length of 5 and a current slot of 4, an offset of 1 gives slot 0
        // and an offset of -1 from slot 0 gives slot 4. Slot 4 stops the loop even when its deck
        // is null, so the loop ends after at most one full wrap as long as slot 4 is in range.
        // A deck panel that opened this screen walks the decks itself.
        if (eventDeckChanged != null)
        {
            eventDeckChanged(this, newSlot, offset);
        }
        else
        {
            do
            {
                newSlot += offset;
                if (newSlot >= length)
                {
                    newSlot = 0;
                }
                else if (newSlot < 0)
                {
                    newSlot = length - 1;
                }
                newDeck = UserData.Instance.CurrentAvatar.m_arrayDeck[newSlot];
                if (newSlot == 4)
                {
                    break;
                }
            } while (newDeck == null);
            // When the walk stops at slot 4 with a null deck, SetDeckInfo builds an empty deck for
            // that slot.
            SetDeckInfo(newDeck, (BackpackItem.EquipSlotType)newSlot, true);
        }

        // create tweens
        TweenHelper.Play(GORootTitle.transform, true, EdgeGUINode.TweenEffect.FallDown, null);
        // Slides the window in from the side matching the direction and names AfterDeckTransition
        // on this object as the completion message.
        TweenHelper.Play(GORootWindow.transform, true, offset > 0 ? EdgeGUINode.TweenEffect.LeftToRight : EdgeGUINode.TweenEffect.RightToLeft, gameObject, "AfterDeckTransition");
    }

    /// <summary>
    /// Resets the edit flags, marks the deck as saved and clears the HUD callbacks. It then puts
    /// the original deck back into the avatar's deck array and rebuilds the working copy from it.
    /// Redrawing the screen is left to the caller.
    /// </summary>
    private void revertChange(bool subGearOnly = false)
    {
        isMainEdit = false;
        isSubEdit = false;

        setHUDButtons(true, true);

        isSaved = true;
        enableButton(isSaved);

        UserData.Instance.CurrentAvatar.m_arrayDeck[(int)m_selectedSlotType] = m_originalDeck;
        m_selectedDeck = new UserDeck(m_originalDeck);
        exportDeckProperties(m_selectedDeck);

        topGUI.UpdateGearSlot(m_selectedSlotType);
    }

    /// <summary>
    /// Reads attack, defense, attribute rate and score rate from the deck into m_stDeckProperties.
    /// Callers redraw afterwards.
    /// </summary>
    public void exportDeckProperties(UserDeck deck)
    {
        m_stDeckProperties.Attack = deck.GetProperty(GearData.PropertyType.ATTACK);
        m_stDeckProperties.Defense = deck.GetProperty(GearData.PropertyType.DEFENSE);
        m_stDeckProperties.AttributeEffect = deck.GetAttributeAddRate();
        m_stDeckProperties.ScoreBonus = deck.GetScoreAddRate();
    }

    /// <summary>
    /// Maps a slot type to an index for titleObjs and both title text arrays. ACCESSORY maps to 3,
    /// so each array needs at least four entries, and any unlisted slot type shares index 0.
    /// </summary>
    private int getTitleIndex(BackpackItem.EquipSlotType slotType)
    {
        switch (slotType)
        {
            case BackpackItem.EquipSlotType.WEAPON_START:
            default:
                return 0;

            case BackpackItem.EquipSlotType.SECONDARY_WEAPON:
                return 1;

            case BackpackItem.EquipSlotType.WEAPON_END:
                return 2;

            case BackpackItem.EquipSlotType.ACCESSORY:
                return 3;
        }
    }

    /// <summary>
    /// Exactly the title object at index is shown and all others are hidden. The labels take
    /// localized texts from the same index.
    /// </summary>
    private void setDeckTitle(int index)
    {
        for (int i = 0, iMax = titleObjs.Length; i < iMax; i++)
        {
            titleObjs[i].SetActive(i == index);
        }
        UILabelMainGearTitle.text = Sydaza.Localizer.Instance.Get(MainGearTitleTexts[index]);
        UILabelSubGearTitle.text = Sydaza.Localizer.Instance.Get(SubGearTitleTexts[index]);
    }

    /// <summary>
    /// Only the first passive skill is shown. A null gear leaves both skill views as they were, and
    /// refreshMainGearUI then hides the skill block.
    /// </summary>
    private void setMainGearDetail(UserGear gear)
    {
        if (gear != null)
        {
            GOGearSkill.SetActive(true);
            if (gear.PassiveSkills.Count > 0)
            {
                PassiveSkillData passive = gear.PassiveSkills[0].Data;
                PassiveSkillComp.SetSkillData(passive, 0);
            }
            else
            {
                PassiveSkillComp.SetSkillData(null, 0);
            }
            if (gear.Data.SpecialSkill != null)
            {
                ActiveSkillData activeSkill = gear.Data.SpecialSkill;
                ActiveSkillComp.SetActiveSkillData(activeSkill, 0f);
            }
            else
            {
                ActiveSkillComp.SetActiveSkillData(null, 0f);
            }
        }
        MainGearInfoUI.SetUserGear(gear);
    }

    /// <summary>
    /// Toggles the description. Opening fades from the current alpha to 1 over one second and needs
    /// a main gear on the working deck to read its description.
    /// </summary>
    private void openGearDetail(GameObject go)
    {
        if (isOpenMainDescription)
        {
            hideGearDetail(go);
        }
        //open
        else
        {
            isOpenMainDescription = true;
            float current = PanelExplaination.alpha;
            UILabelGearDescription.text = m_selectedDeck.MainGear.Data.Description;

            PanelExplaination.gameObject.SetActive(true);
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", current,
                "to", 1.0f,
                "time", 1f,
                "onupdate", "anim_openGearDetailUpdate",
                "oncomplete", "anim_openGearDetailComplete"));
        }
    }


    /// <summary>
    /// Fades to 0 over half a second, starting from whatever alpha an unfinished open tween left.
    /// The timer is reset so the Update check starts over.
    /// </summary>
    private void hideGearDetail(GameObject go)
    {
        isOpenMainDescription = false;
        float current = PanelExplaination.alpha;
        closeDecriptionTime = 0f;
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", current,
            "to", 0.0f,
            "time", 0.5f,
            "onupdate", "anim_openGearDetailUpdate",
            "oncomplete", "anim_hideGearDetailComplete"));
    }

    private void anim_openGearDetailUpdate(float value)
    {
        PanelExplaination.alpha = value;
    }

    /// <summary>
    /// Clicking the panel only closes it once it is fully open.
    /// </summary>
    private void anim_openGearDetailComplete()
    {
        UIEventListener.Get(PanelExplaination.gameObject).onClick = hideGearDetail;
    }

    /// <summary>
    /// Hides the panel at once. nextDeck and both edit entry points also call it directly.
    /// </summary>
    public void anim_hideGearDetailComplete()
    {
        isOpenMainDescription = false;
        closeDecriptionTime = 0f;
        PanelExplaination.alpha = 0f;
        PanelExplaination.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns early while the tutorial status is below 8000. Otherwise it expects a GearInfoUI at
    /// child index 2 and a GearCard below it. It opens the gear details popup with the evolution
    /// and fusion flags taken from the gear and the sell flag set to false.
    /// </summary>
    public void openGearPopupDetail(GameObject go)
    {
        if (UserData.Instance.Model.TutorialStatus < 8000)
        {
            return;
        }
        GameObject itemGo = go.transform.GetChild(2).gameObject;
        GearInfoUI selectedItem = itemGo.GetComponent<GearInfoUI>();
        if (!selectedItem.contentObj.activeInHierarchy)
        {
            return;
        }
        GearCard card = itemGo.GetComponentInChildren<GearCard>();
        if (card == null)
        {
            return;
        }
        UserGear userGear = card.GetUserGear();

        List<GearDetailsPopup.stGearDetailPopup> disableList = new List<GearDetailsPopup.stGearDetailPopup>();
        disableList.Add(new GearDetailsPopup.stGearDetailPopup(GearDetailsPopup.eGearDetailButton.EVOLUTION, userGear.IsPossibleEvolve()));
        disableList.Add(new GearDetailsPopup.stGearDetailPopup(GearDetailsPopup.eGearDetailButton.FUSION, userGear.IsPossibleEnhance()));
        disableList.Add(new GearDetailsPopup.stGearDetailPopup(GearDetailsPopup.eGearDetailButton.SELL, false));

        GearDetailsPopup popup = Sydaza.GUIManager.Instance.LoadPopup<GearDetailsPopup, GearDetailsPopupLoader>("GearDetailsPopup");
        popup.SetGear(userGear, disableList);
    }

    /// <summary>
    /// Same popup as openGearPopupDetail, but the info sits at child 0 and the card below that
    /// object's child 1. It returns silently when the content is hidden or no card is found.
    /// </summary>
    private void openGearPopupDetailFromSlot(GameObject go)
    {
        GameObject itemGo = go.transform.GetChild(0).gameObject;
        GearInfoUI selectedItem = itemGo.GetComponent<GearInfoUI>();
        if (!selectedItem.contentObj.activeInHierarchy)
        {
            return;
        }

        GameObject cardGo = itemGo.transform.GetChild(1).gameObject;
        if (cardGo == null)
        {
            return;
        }

        GearCard card = cardGo.GetComponentInChildren<GearCard>();
        if (card == null)
        {
            return;
        }
        UserGear userGear = card.GetUserGear();

        List<GearDetailsPopup.stGearDetailPopup> disableList = new List<GearDetailsPopup.stGearDetailPopup>();
        disableList.Add(new GearDetailsPopup.stGearDetailPopup(GearDetailsPopup.eGearDetailButton.EVOLUTION, userGear.IsPossibleEvolve()));
        disableList.Add(new GearDetailsPopup.stGearDetailPopup(GearDetailsPopup.eGearDetailButton.FUSION, userGear.IsPossibleEnhance()));
        disableList.Add(new GearDetailsPopup.stGearDetailPopup(GearDetailsPopup.eGearDetailButton.SELL, false));

        GearDetailsPopup popup = Sydaza.GUIManager.Instance.LoadPopup<GearDetailsPopup, GearDetailsPopupLoader>("GearDetailsPopup");
        popup.SetGear(userGear, disableList);
    }

    /// <summary>
    /// Only open panels receive the removed ids, because closed panels rebuild their lists when
    /// opened.
    /// </summary>
    private void OnGearsRemoved(List<int> userGearIds)
    {
        if (GOChangeMainGear.gameObject.activeSelf == true)
        {
            GOChangeMainGear.RemoveGears(userGearIds);
        }
        if (GOChangeSubGear.gameObject.activeSelf == true)
        {
            GOChangeSubGear.RemoveGears(userGearIds);
        }
    }

    /// <summary>
    /// Opens the main gear editor only when neither editor is open.
    /// </summary>
    private void onMainGearClick(GameObject go)
    {
        if (GOChangeMainGear.gameObject.activeSelf == false 
            && GOChangeSubGear.gameObject.activeSelf == false)
        {
            showMainGearEdit();
        }
    }

    /// <summary>
    /// The skill block is shown exactly when the working deck has a main gear, matching the content
    /// and not-equipped objects.
    /// </summary>
    private void refreshMainGearUI()
    {
        setMainGearDetail(m_selectedDeck.MainGear);
        if (m_selectedDeck.MainGear == null)
        {
            MainGearInfoUI.contentObj.gameObject.SetActive(false);
            MainGearInfoUI.notEquippedObj.gameObject.SetActive(true);
            GOGearSkill.SetActive(false);
        }
        else
        {
            MainGearInfoUI.contentObj.gameObject.SetActive(true);
            MainGearInfoUI.notEquippedObj.gameObject.SetActive(false);
            GOGearSkill.SetActive(true);
        }
    }

    /// <summary>
    /// The question asked differs for WEAPON_END decks. On OK, the saved sub gear list is copied
    /// before AutoFormation changes the working deck in place, so the two can be compared.
    /// </summary>
    private void onAutoFormationClick(GameObject go)
    {
        string message = string.Empty;
        if (m_selectedSlotType == BackpackItem.EquipSlotType.WEAPON_END)
        {
            message = Sydaza.Localizer.Instance.Get("GEAR_EQUIP_POPUP_AUTO_SET_SHIELD_Q_TXT");
        }
        else
        {
            message = Sydaza.Localizer.Instance.Get("GEAR_EQUIP_POPUP_AUTO_SET_Q_TXT");
        }
        MessageBoxUI msgBox = MessageBoxUI.ShowMessage(message, MessageBoxUI.Style.OkCancel, null, EdgeGUINode.ScreenId.GEAR_EQUIP_AUTO_SET_POPUP);

        msgBox.onClose = () =>
        {
            if (msgBox.dialogResult == MessageBoxUI.DialogResult.Ok)
            {
				List<UserGear> oldGears = new List<UserGear>();
				foreach (UserGear userGear in m_arrChangedGear)
				{
					oldGears.Add(userGear);
				}

                m_selectedDeck.AutoFormation();

				List<UserGear> newGears = m_selectedDeck.SubGears;
				bool wasSaved = isSaved;
				isSaved = false;
				// Auto formation counts as unsaved unless it produced the same sub gears in the
				// same order. For example, with old ids [3, 7] and new ids [3, 7], sameCount is 2,
				// so isSaved becomes true again, unless an earlier edit was still unsaved. Lists of
				// different length always stay unsaved.
				if (newGears != null && oldGears.Count == newGears.Count)
				{
				int sameCount = 0;
				// The loop walks from the last index down and stops at the first id that differs,
				// so sameCount reaches the full count only when every position matches.
				for (int i = oldGears.Count - 1 ; i >= 0; i--)
				{
					if (oldGears[i].UserGearId != newGears[i].UserGearId)
					{
						break;
					}
					else
					{
						sameCount++;
					}
				}

                isSaved = wasSaved && sameCount == oldGears.Count;
        }
                // Buttons, HUD and screen follow the new isSaved value, whichever way the
                // comparison went.
                enableButton(isSaved);
                setHUDButtons(isSaved, isSaved);

                RefreshUI();
            }
        };
    }

    /// <summary>
    /// Fills the four cells from AllGears entries 1 through 4, skipping entry 0, so AllGears must
    /// hold at least five entries.
    /// </summary>
    private void refreshSubGearUI()
    {
        List<UserGear> gears = m_selectedDeck.AllGears;

        for (int i = 0; i < 4; i++)
        {
            UserGear gear = gears[i + 1];

            SubGearInfoUIs[i].SetUserGear(gear);
        }
        refreshSubGearUIEmptyObj(false);
    }

    /// <summary>
    /// Applies only when the deck has no sub gears. With false the overall not-equipped notice
    /// shows and the per-slot markers hide. With true, as while the sub editor is open, the reverse
    /// applies. When sub gears exist only the overall notice is hidden.
    /// </summary>
    private void refreshSubGearUIEmptyObj(bool showSlotNotEquip)
    {
        if (m_selectedDeck.SubGears == null || m_selectedDeck.SubGears.Count <= 0)
        {
            GOAllNotEquipNotification.SetActive(!showSlotNotEquip);
            foreach (var obj in notEquipSlotObjs)
            {
                obj.SetActive(showSlotNotEquip);
            }
        }        
        else
        {
            GOAllNotEquipNotification.SetActive(false);
        }
    }


    /// <summary>
    /// Gives the panel the shared cache, this screen, the UI it draws into and the current stats,
    /// then starts it on the working deck. The animator runs only for the show and hide clips, and
    /// FinishShowAnim and FinishHideAnim turn it off again.
    /// </summary>
    private void showMainGearEdit()
    {
        if (isMainEdit == false && isSubEdit == false)
        {
            isMainEdit = true;

            anim_hideGearDetailComplete();

            GOChangeMainGear.DictGearPool = m_dictGearPool;
            GOChangeMainGear.WeaponDetailGUI = this;
            GOChangeMainGear.MainGearHolder = GOMainGearHolder;
            GOChangeMainGear.UserDeckInfo = UserDeckInfo;
            GOChangeMainGear.GearInfo = MainGearInfoUI;
            GOChangeMainGear.GOGearSkill = GOGearSkill;
            GOChangeMainGear.ActiveSkillInfo = ActiveSkillComp;
            GOChangeMainGear.PassiveSkillInfo = PassiveSkillComp;
            GOChangeMainGear.StDeckProperties = m_stDeckProperties;
            GOChangeMainGear.Init(m_selectedDeck, onMainGearPanelHide);
            GOChangeMainGear.OnSubgearUnEquiped = onChangeSub;

            // Start animation
            m_animController.enabled = true;
            m_animController.Play("equipment_main_gear_show");
        }
    }

    public delegate void SubgearUnEquipedEventHandler(int slotIdx);

    /// <summary>
    /// Called by the main gear panel with the index of a sub gear cell, which is cleared.
    /// </summary>
    private void onChangeSub(int slotIdx)
    {
        SubGearInfoUIs[slotIdx].SetUserGear(null);
    }


    /// <summary>
    /// isSaved can only go from true to false here. For example, a first edit that changed the deck
    /// sets it to false, and a later edit reporting no change leaves it false.
    /// </summary>
    private void onMainGearPanelHide(bool isChanged)
    {
        anim_hideGearDetailComplete();

        m_animController.enabled = true;
        m_animController.Play("equipment_main_gear_hide");

        refreshDeckInfoUI();
        refreshSubGearUIEmptyObj(false);
        isMainEdit = false;

        if (isSaved)
        {
            isSaved = !isChanged;
        }
        enableButton(isSaved);

        if (!isSaved)
        {
            setHUDButtons(false, false);
        }
    }

    /// <summary>
    /// Accessory decks have no sub gear editing. Removing the cell handlers before opening keeps
    /// another click from starting a second editor.
    /// </summary>
    private void onSubGearClick(GameObject go)
    {
        if (isMainEdit == false && isSubEdit == false)
        {
            if (m_selectedDeck.SlotType != BackpackItem.EquipSlotType.ACCESSORY)
            {
                anim_hideGearDetailComplete();

                foreach (var subgearInfoUI in SubGearInfoUIs)
                {
                    UIEventListener.Get(subgearInfoUI.gameObject).onClick -= onSubGearClick;
                }
                isSubEdit = true;

                GOChangeSubGear.DictGearPool = m_dictGearPool;
                GOChangeSubGear.WeaponDetailGUI = this;
                GOChangeSubGear.UserDeckInfo = UserDeckInfo;
                GOChangeSubGear.StDeckProperties = m_stDeckProperties;
                GOChangeSubGear.Init(
                    go.GetComponent<EquipmentSubGearGridCell>(),
                    m_selectedDeck,
                    onSubGearPanelHide);

                GOSelectedSlot = go;

                // Start animation
                m_animController.enabled = true;
                m_animController.Play("equipment_sub_gear_show");
                // While the editor is open, an empty deck shows per-slot markers instead of the
                // overall notice.
                refreshSubGearUIEmptyObj(true);
            }
        }
    }

    /// <summary>
    /// Follows the same isSaved rule as onMainGearPanelHide. The cell handlers are reassigned
    /// rather than added, so each cell ends with exactly one.
    /// </summary>
    public void onSubGearPanelHide(bool isChanged)
    {
        m_animController.enabled = true;
        m_animController.Play("equipment_sub_gear_hide");

        refreshDeckInfoUI();
        refreshSubGearUIEmptyObj(false);
        isSubEdit = false;

        if (isSaved)
        {
            isSaved = !isChanged;
        }
        enableButton(isSaved);

        foreach (var subgearInfoUI in SubGearInfoUIs)
        {
            UIEventListener.Get(subgearInfoUI.gameObject).onClick = onSubGearClick;
        }

        if (!isSaved)
        {
            setHUDButtons(false, false);
        }
    }

    /// <summary>
    /// Stops the animator and tells whichever editor is open that its show clip has finished.
    /// </summary>
    public void FinishShowAnim()
    {
        m_animController.enabled = false;

        if (GOChangeMainGear.gameObject.activeSelf == true)
        {
            GOChangeMainGear.animationShowFinish();
        }

        if (GOChangeSubGear.gameObject.activeSelf == true)
        {
            GOChangeSubGear.animationShowFinish();
        }
    }

    public void FinishHideAnim()
    {
        m_animController.enabled = false;

    }

    /// <summary>
    /// The argument is the saved state. When saved, only the disabled look-alikes of save and
    /// cancel are shown, and the working buttons appear only while edits are pending.
    /// </summary>
    private void enableButton(bool isEnable)
    {
        GOButtonSaveAll.gameObject.SetActive(!isEnable);
        GOButtonCancelAll.gameObject.SetActive(!isEnable);
        GOButtonSaveAllDisable.SetActive(isEnable);
        GOButtonCancelAllDisable.SetActive(isEnable);
    }

    /// <summary>
    /// Auto formation is unavailable for accessory decks. Title, main gear, sub gears and deck info
    /// are all redrawn from the working deck and stored stats.
    /// </summary>
    public override void RefreshUI()
    {
        setDeckTitle(getTitleIndex(m_selectedSlotType));
        UIButtonAutoFormation.isEnabled = m_selectedSlotType != BackpackItem.EquipSlotType.ACCESSORY;
        refreshMainGearUI();
        refreshSubGearUI();
        refreshDeckInfoUI();
    }

    /// <summary>
    /// Runs only with pending edits. The working deck object itself goes into the avatar's decks,
    /// and both edit flags block the editors until the sync answers. Success snapshots the saved
    /// deck as the new original and resets the comparison list. Failure returns to the unsaved
    /// state.
    /// </summary>
    private void onGOButtonSaveAllClick(GameObject button)
    {
        if (isSaved == false)
        {
            // Save decks to UserData
            isSaved = true;

            setHUDButtons(true, true);
            enableButton(true);

            UserData.Instance.CurrentAvatar.AvatarDecks[(int)m_selectedSlotType] = m_selectedDeck;

            this.isMainEdit = true;
            this.isSubEdit = true;

            UpdateDeck(
            () =>
            {
                m_originalDeck = new UserDeck(m_selectedDeck);
                exportDeckProperties(m_selectedDeck);
                RefreshUI();

                topGUI.UpdateGearSlot(m_selectedSlotType);
                m_arrChangedGear.Clear();
                m_arrChangedGear.AddRange(m_selectedDeck.SubGears.ToArray());

                this.isMainEdit = false;
                this.isSubEdit = false;
            },
            // failCallback
            () =>
            {
                this.isMainEdit = false;
                this.isSubEdit = false;

                isSaved = false;
                enableButton(false);
                setHUDButtons(false, false);
            });
        }
    }

    private void onGOButtonCancelAllClick(GameObject button)
    {
        cancelChange();
    }

    /// <summary>
    /// Does nothing when there is nothing unsaved. On OK it reverts and then goes home, pops the
    /// HUD, or just redraws, depending on the flags. Cancel keeps the edits.
    /// </summary>
    private void cancelChange(bool isHome = false, bool isBack = false)
    {
        if (isSaved == false)
        {
            MessageBoxUI messageBox = MessageBoxUI.ShowMessage(Localization.instance.Get ("GEAR_EQUIP_POPUP_SAVE_LEAVE_TXT"), MessageBoxUI.Style.OkCancel);
            messageBox.onClose = () =>
            {
                if (messageBox.dialogResult == MessageBoxUI.DialogResult.Ok)
                {
                    //Revert temporary change to UserData for avatar deck object
                    revertChange();
                    
                    if (isHome == true)
                    {
						GameFlowManager.Instance.ChangeGameState(Constants.GAME_STATE.HOME);
                    }
                    else if (isBack == true)
                    {
                        hudGUI.Pop(true);
                    }
                    else
                    {
                        RefreshUI();
                    }
                }
            };
        }
    }

    /// <summary>
    /// Ignored until the tutorial has ended. An open editor is cancelled first, and only with no
    /// editor open does the HUD receive the back click.
    /// </summary>
    protected override void OnBackKey()
    {
        if (TutorialManager.Instance != null && TutorialManager.Instance.GetTutorialEndState() == false)
        {
            return;
        }

        if (GOChangeMainGear.gameObject.activeSelf == true)
        {
            GOChangeMainGear.onUIButtonCancelClick(null);
        }
        else if (GOChangeSubGear.gameObject.activeSelf == true)
        {
            GOChangeSubGear.onUIButtonCancelClick(null);
        }
        else
        {
            hudGUI.BackClick(null);
        }
    }

    /// <summary>
    /// Installed as the HUD home callback while edits are unsaved, so leaving goes through the
    /// confirmation in cancelChange.
    /// </summary>
    private void onHome()
    {
        cancelChange(true);
    }

    /// <summary>
    /// Installed as the HUD back callback for the same reason as onHome.
    /// </summary>
    private void onBack()
    {
        cancelChange(false, true);
    }

    /// <summary>
    /// Clears the gear UI only when hiding, and only if one is selected.
    /// </summary>
    private void displayMainGearObject(bool visible)
    {
        if (visible == false && m_selectedGearUI != null)
        {
            m_selectedGearUI.SetUserGear(null);
        }
    }

    /// <summary>
    /// The sync itself is left to the scene, which calls exactly the callback that matches the
    /// result.
    /// </summary>
    public void UpdateDeck(System.Action successCallback, System.Action failCallback)
    {
        scene.SyncCurrentAvatarDeck(successCallback, failCallback);
    }

    /// <summary>
    /// When the first flag is true the HUD callbacks are cleared. When it is false they are pointed
    /// at onBack and onHome. The second flag enables or disables both back and home keys, as in
    /// setHUDButtons(false, false) for unsaved edits.
    /// </summary>
    private void setHUDButtons(bool bNeedClearCallBackFunction = false, bool enableBack = true)
    {
        if (hudGUI != null)
        {
            hudGUI.EnableBackKey = enableBack;
            hudGUI.EnableHomeKey = enableBack;

            if (bNeedClearCallBackFunction)
            {
                hudGUI.eventOnHomeButtonClick = null;
                hudGUI.eventBackButtonOnClick = null;
            }
            else
            {
                hudGUI.eventBackButtonOnClick = onBack;
                hudGUI.eventOnHomeButtonClick = onHome;
            }
        }
    }

    /// <summary>
    /// The not-equipped label reads as unavailable for accessory decks. A null working deck is
    /// passed with ACCESSORY as its slot type.
    /// </summary>
    private void refreshDeckInfoUI()
    {
        UILabelNotEquip.text = Localization.instance.Get(m_selectedSlotType == BackpackItem.EquipSlotType.ACCESSORY ? "GEAR_EQUIP_UNAVAILABLE_TO_SET_TXT" : "GEAR_EQUIP_NOT_SET_TXT");
        BackpackItem.EquipSlotType slotType;
        if (m_selectedDeck == null)
        {
            slotType = BackpackItem.EquipSlotType.ACCESSORY;
        }
        else
        {
            slotType = m_selectedDeck.SlotType;
        }
        UserDeckInfo.SetUserDeck(m_selectedDeck, slotType, m_stDeckProperties);
    }
}
