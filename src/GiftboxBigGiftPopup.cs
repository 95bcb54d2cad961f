/*
 * ShowPopup loads the popup through the nested loader, fills the icon, amount and message from one
 * gift item, and hands the callback to the inherited onClose field.
 */
using System;
using UnityEngine;
using Sydaza;

/// <summary>Shows a claimed gift large: its icon, amount and message; OK closes it and calls onClosed.</summary>
public class GiftboxBigGiftPopup : PopupGUINode
{
	public const string GUI_NAME = "GiftboxBigGiftPopup";

	public ItemInfoUI itemInfoUI;
	public UILabel amountLabel;
	public UILabel messageLabel;
	public GameObject okButton;

	public static GiftboxBigGiftPopup ShowPopup(GiftboxRemote.GiftItem item, Action onClosed)
	{
		GiftboxBigGiftPopup popup = GUIManager.Instance.LoadPopup<GiftboxBigGiftPopup, GiftboxBigGiftPopupLoader>(GUI_NAME);
		popup.itemInfoUI.ShowIcon((DropCategory)item.EquipCategory, item.EquipId);
		// ShowIcon must run first, because GetItemUnit names the item it looked up and gives an
		// empty unit when none was found.
		popup.amountLabel.text = StringHelper.FormatItem(item.EquipNum, popup.itemInfoUI.GetItemUnit());
		// A null message shows as blank text.
		popup.messageLabel.text = item.Message ?? string.Empty;
		popup.onClose = onClosed;
		return popup;
	}

	void Start()
	{
		UIEventListener.Get(okButton).onClick = go => Close();
	}

	public class GiftboxBigGiftPopupLoader : PrefabLoader
	{
		override protected UnityEngine.Object Load()
		{
			return ExtraResourcesLoader.Load("UI/GiftBox/GiftboxBigGiftPopup");
		}
	}
}
