/*
 * Drives a gift box screen with an unclaimed tab and a claimed tab. Start wires the callbacks and
 * requests the gift list. The reply handler only fills the two lists and sets isDirty, and the
 * next Update redraws the active tab through UI_RefreshUI. Each tab's table is rebuilt only while
 * its own dirty flag is set. A claim goes through ClaimGift, which checks the stack top and
 * storage and then sends gift ids. On success ClaimResultHandler moves the claimed gifts into the
 * claimed list, syncs user data and opens a result popup, followed by a popup for newly gained
 * avatars.
 */
using UnityEngine;
using System.Collections.Generic;
using Sydaza;

public class GiftboxController : StackControllerGenerics
{
    /// <summary>
    /// Name under which GiftboxSceneController pushes this screen onto the HUD stack.
    /// </summary>
    public const string GUI_NAME = "GiftboxUI";

    public GameObject claimedRootObj;
    public GameObject unclaimedRootObj;
    public GameObject presentUnClaimedRootObj;
    public GameObject nopresentUnClaimedRootObj;
    public GameObject presentClaimedRootObj;
    public GameObject nopresentClaimedRootObj;
    public UIButton claimBulk;
    public UINotificationLabel unclaimedNotificationUI;
    public GiftboxTableController unclaimedTableController;
    public GiftboxTableController claimedTableController;
    public UITab tab;

    /// <summary>
    /// Null until the first list reply; ReceiveGiftHandler swaps a null from the server for an
    /// empty list, so later Count, Find and Add calls have a list to work on.
    /// </summary>
    private List<GiftboxRemote.GiftItem> unclaimedGifts = null;
    private List<GiftboxRemote.GiftItem> claimedGifts = null;
    private GameObject activeTab = null;
    /// <summary>
    /// isDirty asks Update for a redraw. The two tab flags start true so that the first visit to a
    /// tab fills its table, and they are set again after every reply.
    /// </summary>
    private bool isDirty = false;
    private bool isDirtyClaimedTab = true;
    private bool isDirtyUnclaimedTab = true;

    void Start()
    {
        // The bulk button's collider is disabled by OnClaimBulk and re-enabled inside ClaimGift,
        // which blocks repeat taps while a request is pending.
        UIEventListener.Get(claimBulk.gameObject).onClick += OnClaimBulk;
        unclaimedTableController.onClaim = OnClaim;
        unclaimedTableController.onItemClick = OnItemClick;
        claimedTableController.onItemClick = OnItemClick;

        // The reply is asynchronous, so activeTab is still null when the tab widget is set below;
        // UI_RefreshUI then falls back to the unclaimed root, which matches this initial tab.
        LoadData();
        tab.SetActiveTab((int)TabGroup.Unclaimed);
        tab.onTabChanged += this.OnTabChanged;
        navigationController.RefreshUI();
    }

    void Update()
    {
        // Redraws are deferred to the frame loop, so several changes in one frame produce one
        // refresh.
        if (isDirty)
        {
            UI_RefreshUI();
        }
    }

    void SetActiveTab(GameObject tab)
    {
        activeTab = tab;
    }

    void LoadData()
    {
        GiftboxRemote.GiftListRequest receiveGiftRequest = new GiftboxRemote.GiftListRequest();
        // Both tab flags are set on any reply. A failed list request sends the game back to the
        // home state instead of showing an empty box.
        RemoteWrapper.PerformRequest<object, GiftboxRemote.GiftboxReceiveType>(receiveGiftRequest, null, (Sydaza.RemoteFeatureAnswerStatus status, GiftboxRemote.GiftboxReceiveType answer) =>
            {
                isDirtyClaimedTab = isDirtyUnclaimedTab = true;
                if (status.success)
                {
                    ReceiveGiftHandler(answer);
                }
                else
                {
                    GameFlowManager.Instance.ChangeGameState(Constants.GAME_STATE.HOME);
                }
            });
    }

    /// <summary>
    /// Only the data is replaced here; the redraw waits for the next Update. Each gift is localized
    /// once on arrival, before any table shows it.
    /// </summary>
    void ReceiveGiftHandler(GiftboxRemote.GiftboxReceiveType response)
    {
        claimedGifts = response.ClaimedGifts;
        unclaimedGifts = response.UnclaimedGifts;
        if (claimedGifts == null)
        {
            claimedGifts = new List<GiftboxRemote.GiftItem>();
        }
        if (unclaimedGifts == null)
        {
            unclaimedGifts = new List<GiftboxRemote.GiftItem>();
        }

        foreach (GiftboxRemote.GiftItem item in claimedGifts)
        {
            item.SelfLocalize();
        }
        foreach (GiftboxRemote.GiftItem item in unclaimedGifts)
        {
            item.SelfLocalize();
        }

        isDirty = true;
    }

    private void UI_RefreshUI()
    {
        // An early return leaves isDirty set, so Update keeps calling this until the flag is
        // cleared.
        if (m_isDestroyed) return;

        if (activeTab == null)
        {
            SetActiveTab(unclaimedRootObj);
        }

        if (activeTab == unclaimedRootObj)
        {
            // With no unclaimed gifts the empty view is shown and the count badge is hidden. With,
            // for example, 4 gifts the list view is shown and the badge reads "4". The badge is
            // updated only while this tab is active.
            if (unclaimedGifts == null || unclaimedGifts.Count == 0)
            {
                presentUnClaimedRootObj.SetActive(false);
                nopresentUnClaimedRootObj.SetActive(true);
                unclaimedNotificationUI.gameObject.SetActive(false);
            }
            else
            {
                presentUnClaimedRootObj.SetActive(true);
                nopresentUnClaimedRootObj.SetActive(false);
                unclaimedNotificationUI.gameObject.SetActive(true);
                unclaimedNotificationUI.SetText(unclaimedGifts.Count.ToString());
                // The table is reloaded only when the data changed. On an empty list the flag is
                // not cleared, so the table loads as soon as gifts exist.
                if (isDirtyUnclaimedTab)
                {
                    unclaimedTableController.ShowGift(unclaimedGifts);
                    isDirtyUnclaimedTab = false;
                }
            }
        }
        else if (activeTab == claimedRootObj)
        {
            if (claimedGifts == null || claimedGifts.Count == 0)
            {
                presentClaimedRootObj.SetActive(false);
                nopresentClaimedRootObj.SetActive(true);
            }
            else
            {
                presentClaimedRootObj.SetActive(true);
                nopresentClaimedRootObj.SetActive(false);
                if (isDirtyClaimedTab)
                {
                    // Clearing the flag before or after ShowGift makes no difference here; either
                    // way the table is loaded once per data change.
                    isDirtyClaimedTab = false;
                    claimedTableController.ShowGift(claimedGifts);
                }
            }
        }

        // isDirty is cleared only after a full pass, including when neither tab root matched
        // activeTab.
        navigationController.RefreshUI();
        isDirty = false;
    }

    /// <summary>
    /// Only the screen on top of the stack may claim. A single claim is checked against storage
    /// limits first; a bulk claim skips that check. The bulk button's collider, disabled by
    /// OnClaimBulk, is re-enabled on any reply, a failed local check or when this screen is not on
    /// top; a failed reply shows the claim error.
    /// </summary>
    void ClaimGift(List<GiftboxRemote.GiftItem> items, bool isBulkClaim)
    {
        // Captured by the reply lambda below so the collider can be re-enabled when the reply
        // arrives.
        BoxCollider bc = claimBulk.gameObject.GetComponent<BoxCollider>();
        if (PeekTop() != this)
        {
            bc.enabled = true;
            return;
        }

        if (isBulkClaim || VerifyClaimingGift(items))
        {
            GiftboxRemote.GiftboxClaimSendType send = new GiftboxRemote.GiftboxClaimSendType();
            // Ids are sent in the same order as the items; the server's reply, not this list,
            // decides which ones count as claimed.
            send.GiftIds = new List<int>();
            foreach (GiftboxRemote.GiftItem item in items)
            {
                send.GiftIds.Add(item.GiftId);
            }

            GiftboxRemote.GiftClaimRequest claimRequest = new GiftboxRemote.GiftClaimRequest();

            // The loading view covers the screen until the reply callback hides it.
            LoadingViewController.Show();
            RemoteWrapper.PerformRequest(claimRequest, send, (Sydaza.RemoteFeatureAnswerStatus status, GiftboxRemote.GiftboxClaimReceiveType answer) =>
            {
                LoadingViewController.Hide(true);
                isDirtyClaimedTab = isDirtyUnclaimedTab = true;
                bc.enabled = true;
                if (status.success)
                {
                    ClaimResultHandler(items, answer, isBulkClaim);
                }
                else
                {
                    ClaimErrorHandler();
                }
            });
        }
        else
        {
            bc.enabled = true;
            ClaimErrorHandler();
        }
    }

    /// <summary>
    /// Simulates storage after the claim. All gear gifts are added to the current gear count and
    /// compared with the gear box limit. For each item id, the owned amount is added once, on that
    /// id's first gift, plus every gifted amount, and the total is compared with that item's limit.
    /// Example: 95 owned of item 7, a limit of 99 and two gifts of 3 give 95+3+3=101, which fails.
    /// Other categories are not checked, and item limits are checked only when gears fit.
    /// </summary>
    bool VerifyClaimingGift(List<GiftboxRemote.GiftItem> items)
    {
        bool retValue = true;
        UserData user = UserData.Instance;

        int gears = user.GetGearNum();
        Dictionary<int, int> itemTotals = new Dictionary<int, int>();

        foreach (GiftboxRemote.GiftItem item in items)
        {
            DropCategory cat = (DropCategory)item.EquipCategory;
            if (cat == DropCategory.Item)
            {
                if (itemTotals.ContainsKey(item.EquipId))
                {
                    itemTotals[item.EquipId] += item.EquipNum;
                }
                else
                {
                    itemTotals.Add(item.EquipId, (item.EquipNum + user.GetItemNum(item.EquipId)));
                }
            }
            else if (cat == DropCategory.Gear)
            {
                gears += item.EquipNum;
            }
        }

        if (gears > user.GetStorageLimitation(UserData.StorageType.GearBox))
        {
            retValue = false;
        }
        else
        {
            foreach (KeyValuePair<int, int> pair in itemTotals)
            {
                if (pair.Value > user.GetStorageLimitation(pair.Key))
                {
                    retValue = false;
                    break;
                }
            }
        }

        return retValue;
    }

    void ClaimResultHandler(List<GiftboxRemote.GiftItem> items, GiftboxRemote.GiftboxClaimReceiveType response, bool isBulkClaim)
    {
        // Work is driven by ClaimedGiftIds from the reply, not by the items that were sent, so a
        // partial claim updates only what the server accepted.
        UserData.Instance.Model.HomeInfo.NewGiftNum -= response.ClaimedGiftIds.Count;
        UserData.Instance.SyncUserItem(response.UserItems);
        UserData.Instance.SyncMonsters(response.UserMonsters);
        UserData.Instance.SyncEvolutionItems(response.UserEvolutionItems);
        UserData.Instance.SyncExchangeMaterials(response.CollectExchangeItem);
        UserData.Instance.SyncMasterBonus(response.AvatarMasterBonus);

        int totalClaim = response.ClaimedGiftIds.Count;

        // An id that is not in the unclaimed list is not moved, but it still counts toward
        // totalClaim.
        foreach (int id in response.ClaimedGiftIds)
        {
            GiftboxRemote.GiftItem claimedItem = unclaimedGifts.Find(x => x.GiftId == id);
            if (claimedItem != null)
            {
                unclaimedGifts.Remove(claimedItem);
                claimedGifts.Add(claimedItem);
            }
            // Sorts newest first, since y is compared with x; with arrivals 5 and 9 the order
            // becomes 9, 5.
            claimedGifts.Sort((GiftboxRemote.GiftItem x, GiftboxRemote.GiftItem y) => y.ArrivedDate.CompareTo(x.ArrivedDate));
        }

        if (response.UserGears.Count > 0)
        {
            foreach (GearModel gear in response.UserGears)
            {
                UserData.Instance.SyncGear(gear, UserData.SyncDataType.KeepInstance, true);
            }
        }
        // Gold, gems and friend points are applied only when positive; a zero in the reply leaves
        // the current value untouched.
        if (response.Gold > 0)
        {
            UserData.Instance.SyncGold(response.Gold);
        }
        if (response.Gem > 0)
        {
            UserData.Instance.SyncGem(response.Gem);
        }
        if (response.FriendPoint > 0)
        {
            UserData.Instance.FriendPoint = response.FriendPoint;
        }

        isDirtyClaimedTab = isDirtyUnclaimedTab = true;
        // No accepted ids shows the failure dialog, but the syncs above have already been applied.
        if (totalClaim == 0)
        {
            ClaimErrorHandler();
        }
        else
        {
            List<int> avatarList = new List<int>();
            if (response.AvatarPoints != null && response.AvatarPoints.Count > 0)
            {
                List<AvatarModel> avatarModel = new List<AvatarModel>();
                foreach (GearSummonRemote.ResultAvatar item in response.AvatarPoints)
                {
                    // Only avatars whose points reached the requirement count. The ownership
                    // lookup must run before the SyncAvatars calls below add them, or no avatar
                    // would ever be reported as new. Duplicates are dropped.
                    if (item.AvatarPoint >= item.NeedAvatarPoint)
                    {
                        int index = UserData.Instance.Model.Avatar.FindIndex(x => x.AvatarId == item.AvatarId);
                        if (index < 0 && !avatarList.Contains(item.AvatarId))
                        {
                            avatarList.Add(item.AvatarId);
                        }
                        AvatarModel avatar = new AvatarModel(item);
                        avatarModel.Add(avatar);
                    }
                }
                UserData.Instance.SyncAvatars(avatarModel, UserData.SyncDataType.KeepInstance);
            }

            if (isBulkClaim)
            {
                // The localized text takes the accepted count; for example, 5 accepted gifts
                // format into the message as 5.
                string bodyMessage = string.Format(Localizer.Instance.Get("GIFT_POPUP_GIFTS_RECEIVED_TXT"), totalClaim);
                MessageBoxUI messageBoxUI = MessageBoxUI.ShowDialog<GiftboxController.BulkConfirmPrefabLoader>(bodyMessage, MessageBoxUI.Style.OkOnly, null, EdgeGUINode.ScreenId.UNKNOWN, true);
                messageBoxUI.onClose = () =>
                {
                    CheckShowAvatarList(avatarList);
                };
            }
            else
            {
                // A single claim always holds one item, so items[0] is the gift just claimed.
                GiftboxBigGiftPopup.ShowPopup(items[0], () =>
                {
                    CheckShowAvatarList(avatarList);
                });
            }
        }
        // This runs right after the popups are opened, before the user closes them, so avatar data
        // is already synced when the avatar popup appears.
        UserData.Instance.SyncAvatars(response.UserAvatars, UserData.SyncDataType.KeepInstance);

        isDirty = true;
    }

    /// <summary>
    /// Opens the avatar popup only when at least one avatar was newly gained; otherwise closing the
    /// result popup ends the flow.
    /// </summary>
    private void CheckShowAvatarList(List<int> avatarList)
    {
        if (avatarList.Count > 0)
        {
            GearSummonGotAvatarPopup popup = GUIManager.Instance.LoadPopup<GearSummonGotAvatarPopup, GearSummonGotAvatarPopupLoader>("GearSummonGotAvatarPopup");
            popup.SetAvatar(avatarList);
        }
    }

    /// <summary>
    /// Shared by three cases: a failed local storage check, a failed reply and a reply with no
    /// accepted ids.
    /// </summary>
    void ClaimErrorHandler()
    {
        string bodyMessage = Localizer.Instance.Get("GIFT_CLAIMED_FAIL_NOTE");
        MessageBoxUI.ShowDialog<MessageBoxUI.MessageBoxExclaimationLoader>(bodyMessage, MessageBoxUI.Style.OkOnly, null, EdgeGUINode.ScreenId.UNKNOWN, true);
    }

    #region Event Handler
    /// <summary>
    /// An index outside the two groups leaves activeTab unchanged but still forces a redraw.
    /// </summary>
    void OnTabChanged(int index)
    {
        TabGroup newIndex = ((TabGroup)index);
        switch (newIndex)
        {
            case TabGroup.Unclaimed:
                SetActiveTab(unclaimedRootObj);
                break;

            case TabGroup.Claimed:
                SetActiveTab(claimedRootObj);
                break;
        }

        isDirty = true;
    }

    void OnClaim(GiftboxRemote.GiftItem item)
    {
        ClaimGift(new List<GiftboxRemote.GiftItem>() { item }, false);
    }

    /// <summary>
    /// Passes the live unclaimedGifts list, so the bulk request covers every gift currently shown
    /// as unclaimed.
    /// </summary>
    void OnClaimBulk(GameObject buttonObj)
    {
        BoxCollider bc = buttonObj.GetComponent<BoxCollider>();
        bc.enabled = false;
        ClaimGift(unclaimedGifts, true);
    }
    
    void OnItemClick(GiftboxRemote.GiftItem item)
    {
    }

    /// <summary>
    /// Supplies the prefab for the bulk result dialog that ClaimResultHandler opens.
    /// </summary>
    public class BulkConfirmPrefabLoader : PrefabLoader
    {
        override protected UnityEngine.Object Load()
        {
            return ExtraResourcesLoader.Load("UI/GiftBox/GiftBoxConfirmBulkPopup") as GameObject;
        }
    }

    public class BulkConfirmPrefabLoader2 : PrefabLoader
    {
        override protected UnityEngine.Object Load()
        {
            return ExtraResourcesLoader.Load("UI/GiftBox/GiftBoxConfirmBulkPopup2") as GameObject;
        }
    }
    #endregion
}
