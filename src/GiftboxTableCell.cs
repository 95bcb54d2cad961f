/*
 * Renders one gift row. It shows the arrival date and time, an expiry 30 days after arrival, the
 * gift message, an icon and an amount text. Claim taps and row taps are forwarded to the assigned
 * callbacks along with the stored gift.
 */
using System;
using UnityEngine;
using Sydaza;

public class GiftboxTableCell : UITableViewCell
{
    /// <summary>
    /// Days added to the arrival time to get the expiry shown in expiredLabel.
    /// </summary>
    private const int GIFT_EXPIRED_DURATION = 30;

    public UILabel arrivedLabel;
    public UILabel arrivedHourLabel;
    public UILabel expiredLabel;
    public UILabel whatBoxLabel;
    public UILabel amountLabel;
    public UIButton claimButton;
    /// <summary>
    /// Assigned by GiftboxTableController on every cell update; a tap with no callback assigned
    /// does nothing.
    /// </summary>
    public OnClaimAction onClaim;
    public OnClaimAction onItemClick;
    public delegate void OnClaimAction(GiftboxRemote.GiftItem item);

    private GiftboxRemote.GiftItem item;
    public ItemInfoUI itemInfoUI;
    public GameObject boxCollider;

    #region UIMonoBehaviour Implementation
    void Start()
    {
        if (claimButton != null)
        {
            UIEventListener.Get(claimButton.gameObject).onClick += OnClaim;
        }
        if (boxCollider != null)
        {
            UIEventListener.Get(boxCollider).onClick += OnItemClick;
        }
    }
    #endregion

    public void DisplayGiftItem(GiftboxRemote.GiftItem item)
    {
        this.item = item;
        // ArrivedDate is divided by 1000 before conversion, so it is read as milliseconds; integer
        // division drops the remainder.
        DateTime arrivedDate = Utility.UnixTimeToUTCNoOffset(item.ArrivedDate / 1000);
        DateTime expiredDate = arrivedDate.AddDays(GIFT_EXPIRED_DURATION);

        if (arrivedLabel != null)
        {
            arrivedLabel.text = arrivedDate.ToString("yyyy/MM/dd");
        }
        if (arrivedHourLabel != null)
        {
            arrivedHourLabel.text = arrivedDate.ToString("HH:mm");
        }
        if (expiredLabel != null)
        {
            expiredLabel.text = string.Format(Localizer.Instance.Get("GIFT_UNCLAIMED_EXPIRE_ON_TXT"), expiredDate.ToString("MM/dd"), expiredDate.ToString("HH:mm"));
        }

        if (whatBoxLabel != null)
        {
            whatBoxLabel.text = (item.Message == null) ? string.Empty : item.Message;
        }

        // Cells are reused, so the expiry label is switched back on for every gift before Avatar
        // and Gem gifts hide it again.
        if (expiredLabel != null)
        {
            expiredLabel.gameObject.SetActive(true);
        }

        DropCategory cat = (DropCategory)item.EquipCategory;
        itemInfoUI.ShowIcon(cat, item.EquipId);
        if (cat == DropCategory.Avatar || cat == DropCategory.Gem)
        {
            if (expiredLabel != null)
            {
                expiredLabel.gameObject.SetActive(false);
            }
        }

        // Evolution, exchange material, gear and ticket gifts take their names from the database;
        // a failed lookup leaves the text empty. All other categories use the unit from
        // itemInfoUI.
        if (amountLabel != null)
        {
            string unit = string.Empty;
            if (cat == DropCategory.Evolution)
            {
                EvolutionItemProperties evolutionItem = Database.Instance.getEvolutionItemProperties(item.EquipId);
                if (evolutionItem != null)
                {
                    unit = StringHelper.FormatItem(item.EquipNum, evolutionItem.Name);
                }
            }
            else if (cat == DropCategory.ExchangeMaterial)
            {
                ExchangeItemEquipProperties eEquip = Database.Instance.GetExchangeItemEquipProperties(item.EquipId);
                if (eEquip != null)
                {
                    unit = StringHelper.FormatItem(item.EquipNum, eEquip.Name);
                }
            }
            else if (cat == DropCategory.Gear)
            {
                GearData gear = Database.Instance.getGearData(item.EquipId);
                if (gear != null)
                {
                    unit = StringHelper.FormatItem(item.EquipNum, gear.Name);
                }
            }
            else if (cat == DropCategory.GachaTicket)
            {
                TicketData ticket = Database.Instance.GetTicketData(item.EquipId);
                if (ticket != null)
                {
                    unit = StringHelper.FormatItem(item.EquipNum, ticket.Name);
                }
            }
            else
            {
                unit = StringHelper.FormatItem(item.EquipNum, itemInfoUI.GetItemUnit());
            }

            amountLabel.text = unit;
        }
    }

    /// <summary>
    /// Sends the stored gift, not the tapped object, so callers always receive the gift this cell
    /// last displayed.
    /// </summary>
    void OnClaim(GameObject obj)
    {
        if (onClaim != null)
        {
            onClaim(item);
        }
    }

    void OnItemClick(GameObject obj)
    {
        if (onItemClick != null)
        {
            onItemClick(item);
        }
    }
}
