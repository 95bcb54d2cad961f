/*
 * Loads the avatar sort popup prefab and runs it. The caller seeds filters and order with
 * ReturnValue, the popup mirrors them onto the checkboxes every frame, and Confirm sends them to
 * AvatarTopGUI.DoSortAvatarList before hiding. Close and Cancel hide without sending anything, so
 * edits made in the popup are dropped.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EquipmentSortAvatarPopupLoader : Sydaza.PrefabLoader
{
	protected override UnityEngine.Object Load()
    {
		return ExtraResourcesLoader.Load("UI/Equipment/Rework/EquipmentSortAvatarPopup", false);
	}
}

public class EquipmentSortAvatarPopup : PopupGUINode
{
	public const string POPUP_NAME = "EquipmentSortAvatarPopup";

	public GameObject GOCloseButton;
	public UICheckbox UICheckboxMale;
	public UICheckbox UICheckboxFemale;
	public UICheckbox UICheckboxSlash;
	public UICheckbox UICheckboxBash;
	public UICheckbox UICheckboxStab;
	public List<UIButton> ListOrderButton;
	public GameObject GOConfirmButton;
	public GameObject GOCancelButton;
	[HideInInspector]public EquipmentTopGUI AvatarTopGUI;

	private UserAvatar.EAvatarOrderSort m_sortOrder;

	/// <summary>
	/// Every filter starts checked.
	/// </summary>
	private bool m_filterGenderMale = true;
	private bool m_filterGenderFemale = true;
	private bool m_filterTypeSlash = true;
	private bool m_filterTypeBash = true;
	private bool m_filterTypeStab = true;
	private string warningMessage = "GEAR_EQUIP_CONFIRM_CHECKED_AT_LEAST_1_BOX_TXT";

	/// <summary>
	/// Highlights the stored order, so ReturnValue has to run before Start for a seeded order to
	/// show; then wires each order button and the close, confirm and cancel buttons.
	/// </summary>
	void Start()
	{
		selectOrder((int)m_sortOrder);
		for (int i = 0; i < ListOrderButton.Count; ++i)
		{
			UIEventListener.Get(ListOrderButton[i].gameObject).onClick = onUIButtonOrderClick;
		}
		UIEventListener.Get (GOCloseButton).onClick = delegate {
			Hide();
		};
		UIEventListener.Get (GOConfirmButton).onClick = onGOConfirmButtonClick;
		UIEventListener.Get (GOCancelButton).onClick = delegate {
			Hide();
		};
	}

	/// <summary>
	/// Checkbox state is rewritten from the fields every frame, so a checkbox shows its field by
	/// the next frame.
	/// </summary>
	void Update ()
	{
		UICheckboxMale.isChecked = m_filterGenderMale;
		UICheckboxFemale.isChecked = m_filterGenderFemale;
		UICheckboxSlash.isChecked = m_filterTypeSlash;
		UICheckboxBash.isChecked = m_filterTypeBash;
		UICheckboxStab.isChecked = m_filterTypeStab;
	}

	public void ReturnValue(bool filterGenderMale, bool filterGenderFemale, bool filterTypeSlash, 
	                        bool filterTypeBash, bool filterTypeStab, UserAvatar.EAvatarOrderSort sortOrder)
	{
		m_filterGenderMale = filterGenderMale;
		m_filterGenderFemale = filterGenderFemale;
		m_filterTypeSlash = filterTypeSlash;
		m_filterTypeBash = filterTypeBash;
		m_filterTypeStab = filterTypeStab;
		m_sortOrder = sortOrder;
	}

	/// <summary>
	/// Toggles the flag but refuses to leave both genders unchecked: with Male on and Female off,
	/// clicking Male makes both false, so a warning shows and Male is set back to true.
	/// </summary>
	private void onUICheckboxMaleClick ()
	{
		m_filterGenderMale = ! m_filterGenderMale;
		if (! m_filterGenderMale && m_filterGenderMale == m_filterGenderFemale)
		{
			warningWhenAllUnChecked();
			m_filterGenderMale	= ! m_filterGenderMale;
		}
		else
		{
			UICheckboxMale.isChecked = m_filterGenderMale;
		}
	}

	private void onUICheckboxFemaleClick ()
	{
		m_filterGenderFemale = ! m_filterGenderFemale;
		if (! m_filterGenderFemale && m_filterGenderMale == m_filterGenderFemale)
		{
			warningWhenAllUnChecked();
			m_filterGenderFemale	= ! m_filterGenderFemale;
		}
		else
		{
			UICheckboxFemale.isChecked = m_filterGenderFemale;
		}
	}
	/// <summary>
	/// The three attack types follow the same rule: the last checked one cannot be cleared.
	/// </summary>
	private void onUICheckboxSlashClick ()
	{
		m_filterTypeSlash = ! m_filterTypeSlash;
		if (! m_filterTypeSlash && m_filterTypeSlash == m_filterTypeBash && m_filterTypeSlash == m_filterTypeStab)
		{
			warningWhenAllUnChecked();
			m_filterTypeSlash	= ! m_filterTypeSlash;
		}
		else
		{
			UICheckboxSlash.isChecked = m_filterTypeSlash;
		}
	}
	private void onUICheckboxBashClick ()
	{
		m_filterTypeBash = ! m_filterTypeBash;
		if (! m_filterTypeBash && m_filterTypeSlash == m_filterTypeBash && m_filterTypeSlash == m_filterTypeStab)
		{
			warningWhenAllUnChecked();
			m_filterTypeBash	= ! m_filterTypeBash;
		}
		else
		{
			UICheckboxBash.isChecked = m_filterTypeBash;
		}
	}
	private void onUICheckboxStabClick ()
	{
		m_filterTypeStab = ! m_filterTypeStab;
		if (! m_filterTypeStab && m_filterTypeSlash == m_filterTypeBash && m_filterTypeSlash == m_filterTypeStab)
		{
			warningWhenAllUnChecked();
			m_filterTypeStab	= ! m_filterTypeStab;
		}
		else
		{
			UICheckboxStab.isChecked = m_filterTypeStab;
		}
	}

	void onUIButtonOrderClick(GameObject go)
	{
		var button = go.GetComponent<UIButton>();
		// The order is the button's position in ListOrderButton, cast to the enum.
		var index = ListOrderButton.IndexOf(button);
		selectOrder(index);
	}

	/// <summary>
	/// Stores the order and gives the matching button the active sprite and every other button the
	/// disabled one.
	/// </summary>
	private void selectOrder (int order)
	{
		m_sortOrder = (UserAvatar.EAvatarOrderSort)order;
		for (int i=0; i<ListOrderButton.Count; ++i)
		{
			UISprite sprite = ListOrderButton[i].GetComponentInChildren<UISprite>(); 
			if (i == order)
			{
				sprite.spriteName  = "Btn_Orange_200x60";
			}else{
				sprite.spriteName = "btn_disable_200x60";;
			}
		}
	}

	private void warningWhenAllUnChecked()
	{
		MessageBoxUI.ShowMessage(
			Localization.instance.Get(warningMessage),
			MessageBoxUI.Style.OkOnly);
	}

	void onGOConfirmButtonClick(GameObject button)
	{
		// Sends all filters and the order, then closes.
		AvatarTopGUI.DoSortAvatarList(m_filterGenderMale, m_filterGenderFemale, m_filterTypeSlash, m_filterTypeBash, m_filterTypeStab, m_sortOrder);
		Hide ();
	}

}
