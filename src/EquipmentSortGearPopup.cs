/*
 * Shows a popup for filtering gear by five element boxes and by weapon kind, and for picking a
 * sort order from a row of buttons. Start wires the click and state-change handlers. A caller then
 * fills the boxes and the order through ReloadData, which enables only the boxes that fit the
 * given equip slot. The element and weapon-kind handlers refuse to leave a whole group unchecked:
 * they show a warning and recheck the box just cleared. Confirm passes every box state and the
 * chosen order to onSortConfirm and hides the popup, while Close and Cancel only hide it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EquipmentSortGearPopup : PopupGUINode
{
	public const string POPUP_NAME = "EquipmentSortGearPopup";
	/// <summary>
	/// Localization key for the warning shown when the last box of a group is unchecked; it is
	/// looked up each time the warning is shown.
	/// </summary>
	private const string warningMessage = "GEAR_EQUIP_CONFIRM_CHECKED_AT_LEAST_1_BOX_TXT";
	[SerializeField]
	public UICheckbox UICheckboxFire;
	[SerializeField]
	public UICheckbox UICheckboxWater;
	[SerializeField]
	public UICheckbox UICheckboxTree;
	[SerializeField]
	public UICheckbox UICheckboxDark;
	[SerializeField]
	public UICheckbox UICheckboxLight;
	[SerializeField]
	public UICheckbox UICheckboxSlash;
	[SerializeField]
	public UICheckbox UICheckboxStab;
	[SerializeField]
	public UICheckbox UICheckboxBash;
	[SerializeField]
	public UICheckbox UICheckboxShield;
	[SerializeField]
	public UICheckbox UICheckboxAccessory;
	[SerializeField]
	public List<UIButton> ListOrderButton;
	/// <summary>
	/// Stays false until Start has wired the handlers, so checkbox changes made before then never
	/// trigger the at-least-one warning; ReloadData also clears it while it sets the boxes.
	/// </summary>
	private bool started;
	[SerializeField]
	public GameObject GOConfirmButton;
	[SerializeField]
	public GameObject GOCancelButton;
	[SerializeField]
	public GameObject GOCloseButton;
	/// <summary>
	/// Equip slot from the last ReloadData call; the weapon-kind handler reads it to decide whether
	/// its rule applies.
	/// </summary>
	private BackpackItem.EquipSlotType m_slotType;
	/// <summary>
	/// Sort order handed to onSortConfirm; both ReloadData and the order buttons change it.
	/// </summary>
	private SortGearType m_sortType = SortGearType.SORT_RARITY;
	/// <summary>
	/// Invoked by the confirm button with all ten box states and the sort order.
	/// </summary>
	public EquipmentSortGearPopup.SortConfirm onSortConfirm;

	/// <summary>
	/// Order buttons that are null are skipped. Shield and Accessory get no state handler, because
	/// ReloadData keeps them disabled and sets them from the slot.
	/// </summary>
	private void Start()
	{
		for (int i = 0; i < this.ListOrderButton.Count; i++)
		{
			if (this.ListOrderButton[i] != null)
			{
				UIEventListener.Get(this.ListOrderButton[i].gameObject).onClick = new UIEventListener.VoidDelegate(this.onUIButtonOrderClick);
			}
		}
		UIEventListener.Get(this.GOCloseButton).onClick = delegate(GameObject button)
		{
			base.Hide();
		};
		UIEventListener.Get(this.GOConfirmButton).onClick = new UIEventListener.VoidDelegate(this.onGOConfirmButtonClick);
		UIEventListener.Get(this.GOCancelButton).onClick = delegate(GameObject button)
		{
			base.Hide();
		};
		this.UICheckboxFire.onStateChange = delegate(bool state)
		{
			this.onUICheckboxElementStateChanged(this.UICheckboxFire);
		};
		this.UICheckboxWater.onStateChange = delegate(bool state)
		{
			this.onUICheckboxElementStateChanged(this.UICheckboxWater);
		};
		this.UICheckboxTree.onStateChange = delegate(bool state)
		{
			this.onUICheckboxElementStateChanged(this.UICheckboxTree);
		};
		this.UICheckboxDark.onStateChange = delegate(bool state)
		{
			this.onUICheckboxElementStateChanged(this.UICheckboxDark);
		};
		this.UICheckboxLight.onStateChange = delegate(bool state)
		{
			this.onUICheckboxElementStateChanged(this.UICheckboxLight);
		};
		this.UICheckboxSlash.onStateChange = delegate(bool state)
		{
			this.onUICheckboxGearTypeStateChanged(this.UICheckboxSlash);
		};
		this.UICheckboxStab.onStateChange = delegate(bool state)
		{
			this.onUICheckboxGearTypeStateChanged(this.UICheckboxStab);
		};
		this.UICheckboxBash.onStateChange = delegate(bool state)
		{
			this.onUICheckboxGearTypeStateChanged(this.UICheckboxBash);
		};
		this.started = true;
	}

	/// <summary>
	/// Only the two weapon slots enable the weapon-kind boxes and give them the passed values.
	/// WEAPON_END checks only Shield and ACCESSORY checks only Accessory. Any other slot leaves
	/// those five boxes disabled and the weapon-kind boxes checked as they were.
	/// </summary>
	public void ReloadData(bool fire, bool water, bool tree, bool dark, bool light, bool slash, bool bash, bool stab, bool shield, bool accessory, SortGearType sortType, BackpackItem.EquipSlotType slotType)
	{
		// The boxes pass through states the caller did not ask for while they are set one by one,
		// so the at-least-one warning stays off until all are set.
		bool wasStarted = this.started;
		this.started = false;
		this.selectOrder(sortType);
		this.m_slotType = slotType;
		// All five slot-dependent boxes start disabled, and the switch re-enables only the
		// weapon-kind ones.
		this.UICheckboxSlash.isEnabled = false;
		this.UICheckboxStab.isEnabled = false;
		this.UICheckboxBash.isEnabled = false;
		this.UICheckboxShield.isEnabled = false;
		this.UICheckboxAccessory.isEnabled = false;
		// Shield and Accessory are cleared too, so a box checked for an earlier slot is not kept.
		this.UICheckboxShield.startsChecked = (this.UICheckboxShield.isChecked = false);
		this.UICheckboxAccessory.startsChecked = (this.UICheckboxAccessory.isChecked = false);
		switch (slotType)
		{
		case BackpackItem.EquipSlotType.WEAPON_START:
		case BackpackItem.EquipSlotType.SECONDARY_WEAPON:
			this.UICheckboxSlash.isEnabled = true;
			this.UICheckboxStab.isEnabled = true;
			this.UICheckboxBash.isEnabled = true;
			this.UICheckboxSlash.startsChecked = (this.UICheckboxSlash.isChecked = slash);
			this.UICheckboxBash.startsChecked = (this.UICheckboxBash.isChecked = bash);
			this.UICheckboxStab.startsChecked = (this.UICheckboxStab.isChecked = stab);
			break;
		case BackpackItem.EquipSlotType.WEAPON_END:
			this.UICheckboxShield.startsChecked = (this.UICheckboxShield.isChecked = true);
			break;
		case BackpackItem.EquipSlotType.ACCESSORY:
			this.UICheckboxAccessory.startsChecked = (this.UICheckboxAccessory.isChecked = true);
			break;
		}
		// Element boxes are set after the slot switch.
		this.UICheckboxFire.isChecked = fire;
		this.UICheckboxWater.isChecked = water;
		this.UICheckboxTree.isChecked = tree;
		this.UICheckboxDark.isChecked = dark;
		this.UICheckboxLight.isChecked = light;
		// Restoring the earlier value rather than setting true keeps the flag false when
		// ReloadData runs before Start.
		this.started = wasStarted;
	}

	/// <summary>
	/// Runs for whichever element box changed. If all five are now unchecked, it shows the warning
	/// and checks that same box again. Example: with only Fire checked, unchecking Fire shows the
	/// warning and rechecks Fire.
	/// </summary>
	private void onUICheckboxElementStateChanged(UICheckbox checkbox)
	{
		if (this.started)
		{
			if (!this.UICheckboxFire.isChecked && !this.UICheckboxWater.isChecked && !this.UICheckboxTree.isChecked && !this.UICheckboxDark.isChecked && !this.UICheckboxLight.isChecked)
			{
				this.warningWhenAllUnChecked();
				checkbox.isChecked = true;
			}
		}
	}

	/// <summary>
	/// Same rule for Slash, Stab and Bash, applied only while the slot is WEAPON_START or
	/// SECONDARY_WEAPON, the slots where ReloadData enables these boxes.
	/// </summary>
	private void onUICheckboxGearTypeStateChanged(UICheckbox checkbox)
	{
		if (this.started && !this.UICheckboxStab.isChecked && !this.UICheckboxBash.isChecked && !this.UICheckboxSlash.isChecked && (this.m_slotType == BackpackItem.EquipSlotType.WEAPON_START || this.m_slotType == BackpackItem.EquipSlotType.SECONDARY_WEAPON))
		{
			this.warningWhenAllUnChecked();
			checkbox.isChecked = true;
		}
	}

	/// <summary>
	/// Maps the clicked object back to its position in ListOrderButton. A UIButton that is not in
	/// the list gives -1, and then no button is highlighted.
	/// </summary>
	private void onUIButtonOrderClick(GameObject go)
	{
		UIButton button = go.GetComponent<UIButton>();
		int order = this.ListOrderButton.IndexOf(button);
		this.selectOrder(order);
	}

	private void selectOrder(SortGearType sortType)
	{
		this.m_sortType = sortType;
		this.selectOrder((int)this.m_sortType);
	}

	/// <summary>
	/// Stores the index as the sort type, then gives the button at that index the orange sprite and
	/// every other non-null button the disabled sprite. Example: with three buttons and order 1,
	/// button 1 turns orange and buttons 0 and 2 get the disabled sprite.
	/// </summary>
	private void selectOrder(int order)
	{
		this.m_sortType = (SortGearType)order;
		for (int i = 0; i < this.ListOrderButton.Count; i++)
		{
			if (this.ListOrderButton[i] != null)
			{
				UISprite sprite = this.ListOrderButton[i].GetComponentInChildren<UISprite>();
				if (i == order)
				{
					sprite.spriteName = "Btn_Orange_200x60";
				}
				else
				{
					sprite.spriteName = "btn_disable_200x60";
				}
			}
		}
	}

	private void warningWhenAllUnChecked()
	{
		// OK-only box with no callback; the handler that called this rechecks the box itself.
		MessageBoxUI.ShowMessage(Localization.instance.Get(warningMessage), MessageBoxUI.Style.OkOnly, null, EdgeGUINode.ScreenId.UNKNOWN, true);
	}

	private void onGOConfirmButtonClick(GameObject button)
	{
		// Reads the live box states at click time, so any changes the user made after ReloadData
		// are included.
		this.onSortConfirm(this.UICheckboxFire.isChecked, this.UICheckboxWater.isChecked, this.UICheckboxTree.isChecked, this.UICheckboxDark.isChecked, this.UICheckboxLight.isChecked, this.UICheckboxSlash.isChecked, this.UICheckboxBash.isChecked, this.UICheckboxStab.isChecked, this.UICheckboxShield.isChecked, this.UICheckboxAccessory.isChecked, this.m_sortType);
		base.Hide();
	}

	public delegate void SortConfirm(bool fire, bool water, bool tree, bool dark, bool light, bool slash, bool bash, bool stab, bool shield, bool accessory, SortGearType sortType);
}
