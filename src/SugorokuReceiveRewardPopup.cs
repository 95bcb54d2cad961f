/*
 * Shows the reward of one Sugoroku step: Show records whether the once-more button is live, binds
 * the buttons to report that choice and fills icon, title and description through
 * SetRewardDetails. Exactly one icon is shown for the reward's drop category, and a gear with
 * avatar data swaps the description for avatar point progress. A label under the balloon either
 * shows steps left to the goal or, refreshed every frame by Update, the time to the next free
 * play. Touch is blocked by a collider until the gift animation ends.
 */
using UnityEngine;
using System;
using UserInfoRemote.Sugoroku;
using Sydaza;

public class SugorokuReceiveRewardPopup : PopupGUINode
{
    public GameObject closeButton;
    public GameObject cancelButton;
    public UIButton onceMoreButton;
    public UILabel titleLabel;
    public Animator giftAnimator;

    public UILabel descTitleLabel;
    public UILabel descLabel;
    public UILabel gemNeedLabel;
    public UILabel nextFreeLabel;
    public GameObject bubbleMsgObj;

    //item icon
    public UISprite gemSprite;
    public UISprite goldSprite;
    public UISprite friendPointSprite;
    public UISprite gachaTicketSprite;
    public UITexture avatarTexture;
    public GearCard gearCard;
    public UITexture evolutionMaterial;

    //avatar Info
    public GameObject avatarInfoObj;
    public UITexture avatarIconTexture;
    public UILabel avatarNameLabel;
    public UILabel avatarPointLabel;

    public BoxCollider preventTouchCollider;

    bool m_isGoal;
    long m_resetDate = 0;
    bool enableKeepFreeNextLabel = false;
    void Start()
    {
        // The collider stays enabled until the gift animation finishes, so buttons cannot be
        // pressed mid-animation.
        var endTrigger = giftAnimator.GetComponent<QuestAnimTrigger>();
        endTrigger.endAnimationCallback = () =>
        {
            preventTouchCollider.enabled = false;
        };

        // Reads m_isGoal, so Show must run before this first frame.
        if (!m_isGoal)
        {
            giftAnimator.Play("edge_gui_effect_none_gift_box");
        }
    }

    void Update()
    {
        UpdateTimer();
    }

    public void Show(RewardModel reward, int gemNeed, int numToGoal, bool isActiveOnceMore, long nextFreeTime, int remainFreeNum, Action<bool> closeAction)
    {
        // The full gift animation plays only when goal steps remain and once more is offered.
        m_isGoal = (numToGoal == 0 || !isActiveOnceMore);

        onceMoreButton.isEnabled = isActiveOnceMore;
        if (isActiveOnceMore)
        {
            // Once more is only bound when enabled; both paths hide the popup before reporting the
            // choice to closeAction.
            UIEventListener.Get(onceMoreButton.gameObject).onClick = (go) =>
            {
                Hide();
                closeAction(true);
            };
        }

        UIEventListener.VoidDelegate closeAll = (go) =>
        {
            Hide();
            closeAction(false);
        };

        UIEventListener.Get(closeButton).onClick = closeAll;
        UIEventListener.Get(cancelButton).onClick = closeAll;

        SetRewardDetails(reward, gemNeed, numToGoal, nextFreeTime, remainFreeNum);

    }

    void UpdateAvatarPoint(int gearId, int avatarId, int avatarPoint, int addAvatarPoint, int needAvatarPoint)
    {
        AvatarData avatar = Database.Instance.getAvatarData(avatarId);

        avatarInfoObj.SetActive(true);
        descLabel.gameObject.SetActive(false);

        avatarIconTexture.mainTexture = ExtraResourcesLoader.Load<Texture>("Textures/Avatars/" + avatarId);
        avatarNameLabel.text = avatar.Name;
        // The shown total is capped at the requirement: 8 plus 5 with 10 needed reads "10(+5)/10",
        // the added part in red markup.
        avatarPoint = avatarPoint + addAvatarPoint;
        avatarPoint = Mathf.Min(avatarPoint, needAvatarPoint);

        avatarPointLabel.text = string.Format("{0}[ff0000](+{1})[-]/{2}", avatarPoint, addAvatarPoint, needAvatarPoint);
    }

    void UpdateTimer()
    {
        // Runs each frame only when a reset time was given and the label is not pinned to the
        // steps-to-goal text.
        if (m_resetDate > 0 && !enableKeepFreeNextLabel)
        {
            long now = (long)Utility.CurrentTimeStamp();
            // Same formula as the home icon: a reset 3700 s away gives 61+2=63 minutes, shown as
            // "01:03"; the label hides at 0 or below.
            long remainMinute = (m_resetDate - now)/60 + 2;
            nextFreeLabel.transform.parent.gameObject.SetActive(remainMinute > 0);

            string nextTimeStr = string.Format("{0:00}:{1:00}", (int)remainMinute / 60, remainMinute % 60);
            nextFreeLabel.text = string.Format(Localizer.Instance.Get("SUGOROKU_FREE_PLAY_START_FROM_TXT"), nextTimeStr);
        }
        else if (!enableKeepFreeNextLabel)
        {
            nextFreeLabel.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides every icon and the avatar panel first, so only the one category matched below stays
    /// visible.
    /// </summary>
    void SetRewardDetails(RewardModel reward, int gemNeed, int numToGoal, long nextFreeTime, int remainFreeNum)
    {
        gemSprite.gameObject.SetActive(false);
        goldSprite.gameObject.SetActive(false);
        avatarTexture.gameObject.SetActive(false);
        gearCard.gameObject.SetActive(false);
        evolutionMaterial.gameObject.SetActive(false);
        friendPointSprite.gameObject.SetActive(false);
        gachaTicketSprite.gameObject.SetActive(false);

        avatarInfoObj.gameObject.SetActive(false);
        descLabel.gameObject.SetActive(true);
        bubbleMsgObj.SetActive(true);

        // The balloon shows remaining free plays while any are left, otherwise the gem cost of
        // another play.
        gemNeedLabel.text =remainFreeNum > 0?  string.Format(Localizer.Instance.Get("SUGOROKU_FREE_PLAY_AGAIN_BALLOON"), remainFreeNum) : string.Format(Localizer.Instance.Get("SUGOROKU_GEMS_TO_PLAY_AGAIN_BALLOON"), gemNeed);
        // Between 1 and 6 steps to goal pins the label to that count and stops UpdateTimer
        // touching it; otherwise a reset time in milliseconds is stored as seconds for the timer.
        if (numToGoal < 7 && numToGoal > 0)
        {
            enableKeepFreeNextLabel = true;
            nextFreeLabel.transform.parent.gameObject.SetActive(true);
            nextFreeLabel.text = string.Format(Localizer.Instance.Get("SUGOROKU_NUMBER_TO_GOAL_TXT"), numToGoal);
        }
        else if (nextFreeTime > 0)
        {
            enableKeepFreeNextLabel = false;
            m_resetDate = nextFreeTime / 1000;
        }

        int itemId = reward.EquipId;
        int itemNum = reward.EquipNum;
        DropCategory category = (DropCategory)reward.EquipCategory;

        string content = string.Empty;

        string title = "ITEM_ITEM_DETAIL_TXT";

        // Content reads as name, then count; a category not listed leaves it empty and shows no
        // icon.
        switch (category)
        {
            case DropCategory.Avatar:
                avatarTexture.gameObject.SetActive(true);
                var avatar = Database.Instance.getAvatarData(itemId);
                // The icon is set from a callback, so it may appear after the rest of the popup.
                avatar.GetIcon(texture =>
                {
                    avatarTexture.mainTexture = texture;
                });

                AvatarData avatar2 = Database.Instance.getAvatarData(avatar.AvatarId);
                content = string.Format("{1} x {0}", itemNum, avatar2.Name);
                break;
            case DropCategory.Gem:
                content = string.Format("{1} x {0}", itemNum, ItemInfoUI.GetItemUnit(DropCategory.Gem));
                gemSprite.gameObject.SetActive(true);
                break;
            case DropCategory.Gold:
                content = string.Format("{1} x {0}", itemNum, ItemInfoUI.GetItemUnit(DropCategory.Gold));
                goldSprite.gameObject.SetActive(true);
                break;
            case DropCategory.Gear:
                gearCard.gameObject.SetActive(true);
                GearData gearData = Database.Instance.getGearData(itemId);
                gearCard.SetGearData(gearData);
                content = string.Format("{1} x {0}", itemNum, gearData.Name);

                // Avatar progress replaces the description label and switches the heading key.
                if (reward.Avatar != null)
                {
                    UpdateAvatarPoint(itemId, reward.Avatar.AvatarId, reward.Avatar.AvatarPoint, reward.Avatar.AddAvatarPoint, reward.Avatar.NeedAvatarPoint);
                    title = "AVATAR_TARGET_AVATAR_TXT";
                }
                break;
            case DropCategory.Evolution:
                var item = Database.Instance.getEvolutionItemProperties(itemId);
                content = string.Format("{1} x {0}", itemNum, item.Name);
                evolutionMaterial.gameObject.SetActive(true);
                evolutionMaterial.mainTexture = EvolutionItemProperties.GetIconTexture(itemId);
                break;
            case DropCategory.ExchangeMaterial:
                var item_exchange = Database.Instance.GetExchangeItemEquipProperties(itemId);
                content = string.Format("{1} x {0}", itemNum, item_exchange.Name);
                evolutionMaterial.gameObject.SetActive(true);
                evolutionMaterial.mainTexture = ExchangeItemEquipProperties.GetIconTexture(itemId);
                break;
            case DropCategory.FriendPoint:
                content = string.Format("{1} x {0}", itemNum, ItemInfoUI.GetItemUnit(DropCategory.FriendPoint));
                friendPointSprite.gameObject.SetActive(true);
                break;
            case DropCategory.GachaTicket:
                // Fallback name when no ticket data is found; the sprite then keeps its current
                // name.
                string ticketName = "ガチャチケット";

                var ticketData = Database.Instance.GetTicketData(itemId);
                if (ticketData != null)
                {
                    ticketName = ticketData.Name;
                    gachaTicketSprite.spriteName = ticketData.SpriteName;
                }

                content = string.Format("{1} x {0}", itemNum, ticketName);

                gachaTicketSprite.gameObject.SetActive(true);
                break;
        }

        descTitleLabel.text = Localizer.Instance.Get(title);
        titleLabel.text = string.Format(Localizer.Instance.Get("SUGOROKU_ITEM_RECEIVED_TXT"), content);
        descLabel.text = reward.Description;

    }
}
