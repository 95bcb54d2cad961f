using System;
using Sydaza;
using UnityEngine;

public class GearSummonPaidConfirmPopupLoader : PrefabLoader
{
	protected override UnityEngine.Object Load()
	{
		return ExtraResourcesLoader.Load("UI/GearSummon/GearSummonPaidConfirmPopup", false);
	}
}

/// <summary>Asks to pay gems: the price, a question and the yes button's label. OnClose gets true from yes, false from close.</summary>
public class GearSummonPaidConfirmPopup : PopupGUINode
{
	public UILabel gemLabel;
	public UILabel messageLabel;
	public UILabel buttonLabel;
	public GameObject yesButton;
	public GameObject closeButton;

	public Action<bool> OnClose;

	void Start()
	{
		UIEventListener.Get(yesButton).onClick = go => Answer(true);
		UIEventListener.Get(closeButton).onClick = go => Answer(false);
	}

	public void SetDetails(int gems, string message, string buttonLabel)
	{
		gemLabel.text = gems.ToString();
		messageLabel.text = message;
		this.buttonLabel.text = buttonLabel;
	}

	void Answer(bool bought)
	{
		Hide();
		if (OnClose != null) OnClose(bought);
	}
}
