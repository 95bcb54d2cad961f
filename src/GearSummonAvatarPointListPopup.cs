/*
 * Loads the avatar point list popup prefab and holds the userStatus that AvatarPointList reads
 * through its Popup field.
 */
using UnityEngine;
using Sydaza;
using OthersRemote;

public class GearSummonAvatarPointListPopupLoader : PrefabLoader
{
	protected override Object Load()
	{
		return ExtraResourcesLoader.Load("UI/GearSummon/GearSummonAvatarPointListPopup", false);
	}
}

public class GearSummonAvatarPointListPopup : PopupGUINode
{
	public const string POPUP_NAME = "GearSummonAvatarPointListPopup";
	public EncyclopediaReceiveType userStatus;
	public AvatarPointList avatarPointList;

	/// <summary>
	/// userStatus must already be assigned by this point, because the list reads it to load, sort
	/// and lock its entries.
	/// </summary>
	private void Start()
	{
		avatarPointList.InitAvatarPointList();
	}
	
	public void ShowAvatarDetail(DataEntry entry, bool isLock)
	{
		var detailsPopup = GUIManager.Instance.LoadPopup<OtherAvatarDetailsPopup, OtherAvatarDetailsPopupLoader>("OtherAvatarDetailsPopup");
		detailsPopup.SetDetails(entry, isLock, userStatus);
	}

	public void OnClose()
	{
		Close();
	}
}
