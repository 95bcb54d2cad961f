/*
 * Fills a popup with an avatar's name, icon, description and lock mark, plus the player's points
 * for it against what its gear series needs; the loader gives the popup's prefab path, and the
 * close button closes it.
 */
using System.Collections.Generic;
using OthersRemote;
using Sydaza;
using UnityEngine;

public class OtherAvatarDetailsPopupLoader : PrefabLoader
{
	protected override Object Load()
	{
		return ExtraResourcesLoader.Load("UI/GearSummon/OtherAvatarDetailsPopup", false);
	}
}

/// <summary>An avatar's details: name, icon, description and the player's points toward its series' need.</summary>
public class OtherAvatarDetailsPopup : PopupGUINode
{
	public UILabel nameLabel;
	public UITexture iconTexture;
	public UILabel descLabel;
	public UILabel pointLabel;
	public GameObject lockObj;
	public GameObject closeButton;

	void Start()
	{
		UIEventListener.Get(closeButton).onClick = go => Close();
	}

	public void SetDetails(DataEntry entry, bool isLock, EncyclopediaReceiveType userStatus)
	{
		AvatarData avatar = new AvatarData(entry);
		nameLabel.text = avatar.Name;
		descLabel.text = avatar.Description;
		avatar.GetIcon(texture => iconTexture.mainTexture = texture);
		// Looks up the player's entry by AvatarId; with no match, Find gives null and the label
		// shows 0 points, e.g. "0/10".
		Dictionary<string, int> user = userStatus.Avatars.Find(a => a["AvatarId"] == avatar.AvatarId);
		pointLabel.text = string.Format("{0}/{1}", user != null ? user["AvatarPoint"] : 0, Database.Instance.GetGearSeriesAvatarPoint(avatar.AvatarId));
		lockObj.SetActive(isLock);
	}
}
