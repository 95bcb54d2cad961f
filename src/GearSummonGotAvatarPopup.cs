/*
 * Shows the names of newly obtained avatars in one label; the loader supplies the prefab and the
 * OK button closes the popup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sydaza;

/// <summary>Tells the player of the avatars newly obtained, by name; OK closes it.</summary>
public class GearSummonGotAvatarPopup : PopupGUINode
{
	public UILabel avatarLabel;
	public GameObject okButton;

	public void SetAvatar(List<int> avatarIds)
	{
		// One name per line; ids without avatar data are dropped, so an empty or all-unknown list
		// leaves the label blank.
		avatarLabel.text = string.Join("\n", avatarIds.Select(id => Database.Instance.getAvatarData(id)).Where(a => a != null).Select(a => a.Name).ToArray());
	}

	void Start()
	{
		UIEventListener.Get(okButton).onClick = go => Close();
	}
}

public class GearSummonGotAvatarPopupLoader : PrefabLoader
{
	override protected UnityEngine.Object Load()
	{
		return ExtraResourcesLoader.Load("UI/GearSummon/GearSummonGotAvatarPopup");
	}
}
