using System.Collections.Generic;
using UnityEngine;

public class GearDetailsPopupLoader : Sydaza.PrefabLoader
{
	protected override Object Load()
	{
		return ExtraResourcesLoader.Load("UI/Equipment/Rework/GearDetailsPopup", false);
	}
}

/// <summary>
/// A gear's details: its card, name, level, cost and description, and the EVOLUTION, FUSION and SELL
/// buttons (Buttons, in the order of eGearDetailButton), each on or off as the opener lists it.
/// </summary>
public class GearDetailsPopup : PopupGUINode
{
	public enum eGearDetailButton
	{
		EVOLUTION = 0,
		FUSION,
		SELL,
	}

	public struct stGearDetailPopup
	{
		public eGearDetailButton button;
		public bool enabled;

		public stGearDetailPopup(eGearDetailButton button, bool enabled)
		{
			this.button = button;
			this.enabled = enabled;
		}
	}

	public GearInfoUI GearInfo;
	public UILabel UILabelDescription;
	public UIButton[] Buttons;
	public GameObject GOCloseButton;

	void Start()
	{
		UIEventListener.Get(GOCloseButton).onClick = go => Close();
	}

	public void SetGear(UserGear gear, List<stGearDetailPopup> buttons)
	{
		GearInfo.SetUserGear(gear);
		UILabelDescription.text = gear.Data.Description;
		foreach (stGearDetailPopup entry in buttons)
		{
			Buttons[(int)entry.button].isEnabled = entry.enabled;
		}
	}
}
