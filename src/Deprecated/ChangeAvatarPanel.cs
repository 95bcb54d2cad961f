/*
 * Lets the player choose the main avatar. Show loads the user's avatars, sorts them, and marks the
 * active one. Clicking a list item makes that avatar current, loads its deck into the backpack's
 * equipped items, sets it on UserData and confirms at once. Confirming records the choice in
 * originalAvatar and sends an update-main-avatar request. When the panel is hidden or disabled,
 * RevertToOriginAvatar puts originalAvatar back if the current choice differs from it. RefreshUI
 * does nothing until Start has run.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Deprecated
{
	public class ChangeAvatarPanel : MonoBehaviour 
	{
		public AvatarListItem	currentAvatarItem;
		public UIGrid 			gridOfAvatarUIs;
		public UIButtonExtended	confirmButton;
		public UIButton			leftArrowButton;
		public UIButton			rightArrowButton;
		public GameObject		avatarItemPrefab;
		
		private UserAvatar startedAvatar	{ get; set; }
		private UserAvatar originalAvatar	{ get; set; }
		private UserAvatar currentAvatar	{ get; set; }
		private List<UserAvatar> avatars	{ get; set; }
		private List<AvatarListItem> avatarItems;

		/// <summary>
		/// startedAvatar is set only in Show, so this is true once a confirm since the last Show
		/// has made a different avatar the original.
		/// </summary>
		public bool HasChange
		{
			get { return startedAvatar != originalAvatar; }
		}

		[HideInInspector]	public LabyrinthHUD hudGUI;
		[HideInInspector]	public EquipmentTopGUI topGUI;
		private UserData userData;
		private bool started;

		void Start()
		{
			started = true;
			
			UIEventListener.Get(confirmButton.gameObject).onClick = ConfirmClick;
			UIEventListener.Get(leftArrowButton.gameObject).onClick = ArrowClick;
			UIEventListener.Get(rightArrowButton.gameObject).onClick = ArrowClick;
			
			RefreshUI();
		}
		
		void OnDisable()
		{
			RevertToOriginAvatar();
		}

		public void Show(bool show)
		{
			gameObject.SetActive(show);
			
			if (show) {
				userData = UserData.Instance;
				
				// Load characters.
				avatars = userData.GetAvatars();
				// Higher rank sorts first, with ties broken by ascending AvatarId; e.g. x rank 1
				// and y rank 3 gives 3 - 1 = 2, so y is placed before x.
				avatars.Sort(
					(x, y) =>
					{
						int compareRank = (int)y.Data.GroupData.Rank - (int)x.Data.GroupData.Rank;
						if (compareRank != 0) // if ranks different, display high to low
						{
							return compareRank;
						}
						else
						{
							return x.Data.AvatarId - y.Data.AvatarId;
						}
					}
				);
				
				// All three references start at the avatar UserData currently holds, so the
				// confirm button starts disabled and HasChange starts false.
				startedAvatar = originalAvatar = currentAvatar = userData.GetAvatar();
				RefreshUI();
			} else {
				RevertToOriginAvatar();
			}
		}
		
		private void RevertToOriginAvatar()
		{
			if (currentAvatar != originalAvatar) {
				// The equipped items are restored from the original avatar's deck before it is set
				// back, the same order AvatarItemClick uses when selecting.
				UserData.Instance.BackPack.m_equippedItems = originalAvatar.m_arrayDeck.ToArray();
				userData.SetAvatar(originalAvatar);
			}
		}

		public void RefreshUI()
		{
			// Show can run before Start on a freshly activated object; in that case the first
			// refresh happens in Start, after the handlers are attached.
			if (!started)
				return;

			topGUI.RefreshUIStatus();
			LoadCurrentAvatar();
			UpdateConfirmButton();
			LoadAvatars();
			ReloadStatus();
			ReloadCharacter();
			Resources.UnloadUnusedAssets();
		}
		
		private void ReloadStatus()
		{
			UserData.Instance.SyncCurrentHPSP(UserData.Instance.MaxHP, UserData.Instance.MaxSP);
		}
		
		private void ReloadCharacter()
		{
			topGUI.ReloadCharacterDisplay(currentAvatar);	
		}

		private void LoadCurrentAvatar()
		{
			currentAvatarItem.SetDetails(currentAvatar);	
		}

		private void LoadAvatars()
		{
			// Items are created only on the first call, one per entry in avatars at that time;
			// later calls only change which items are visible.
			if (avatarItems == null)
			{
				avatarItems = new List<AvatarListItem>();
				
				for (int i=0; i < avatars.Count; i++)
				{
					GameObject avatarItem = NGUITools.AddChild(gridOfAvatarUIs.gameObject, avatarItemPrefab);
					
					// The name stores the avatar's index in avatars, which AvatarItemClick parses
					// back to find the clicked avatar.
					avatarItem.name = i.ToString();
					AvatarListItem avatarListItemUI = avatarItem.GetComponent<AvatarListItem>();
					avatarListItemUI.SetDetails(avatars[i]);
					avatarListItemUI.separatorObj.SetActive(i < avatars.Count - 1);
					avatarListItemUI.GetComponent<BoxCollider>().enabled = true;
					UIEventListener.Get(avatarItem).onClick = AvatarItemClick;
					avatarItems.Add(avatarListItemUI);
				}
			}
			
			for (int i=0; i < avatarItems.Count; i++)
			{
				// The current avatar is already shown in currentAvatarItem, so its list entry is
				// hidden and Reposition closes the gap.
				avatarItems[i].gameObject.SetActive(avatarItems[i].Avatar != currentAvatar);
			}
			gridOfAvatarUIs.Reposition();
		}
		
		private void AvatarItemClick(GameObject go)
		{
			int index;
			if (int.TryParse(go.name, out index))
			{
				currentAvatar = avatars[index];
				// TrueForAll is also true for an empty list, so an avatar with no decks gets
				// copies too; the source is UserData.Instance.CurrentAvatar, read before SetAvatar
				// below changes it.
				if(currentAvatar.m_arrayDeck.TrueForAll(deck => deck == null)) {
					// old data: need to clone deck from default avatar
					CloneDeckFromDefaultAvatar(avatars[index].GetId());
				}
				UserData.Instance.BackPack.m_equippedItems = currentAvatar.m_arrayDeck.ToArray();
				UserData.Instance.BackPack.SetActiveWeaponIndex(0);
				userData.SetAvatar(currentAvatar);
				RefreshUI();
				// Selection confirms immediately: RefreshUI briefly enables the confirm button,
				// then ConfirmClick makes this the original and disables it again.
				ConfirmClick(null);
			}
		}
		
		private void ArrowClick(GameObject go)
		{
			topGUI.ToggleDisplayPanel();
		}
		
		private void UpdateConfirmButton()
		{
			confirmButton.isEnabled = (originalAvatar != currentAvatar);
		}
		
		/// <summary>
		/// With an id, replaces that avatar's decks with copies of the default avatar's, keeping
		/// null entries so slot positions line up; an unknown id changes nothing. With -1, every
		/// other avatar with an empty deck list is filled the same way.
		/// </summary>
		public void CloneDeckFromDefaultAvatar(int iClonedAvatarId = -1)
		{
			UserAvatar defaultAvatar = UserData.Instance.CurrentAvatar;
			List<UserAvatar> 	listAvatars = UserData.Instance.GetAvatars();
			
			if(iClonedAvatarId != -1) {
				// clone one avatar
				UserAvatar targetAvatar = listAvatars.Find((UserAvatar g) => g.GetId() == iClonedAvatarId);
				if(targetAvatar != null) {
					targetAvatar.m_arrayDeck.Clear();
					foreach(UserDeck userDeck in defaultAvatar.m_arrayDeck) {
						if(userDeck == null) {
							targetAvatar.m_arrayDeck.Add(userDeck);
						}
						else {
							targetAvatar.m_arrayDeck.Add(new UserDeck(userDeck, null));
						}
					}
				}
			}
			else {
				// clone all avatar
				foreach(UserAvatar newAvatar in listAvatars) {
					if(newAvatar.GetId() != defaultAvatar.GetId() &&
						newAvatar.m_arrayDeck.Count <= 0) {
						newAvatar.m_arrayDeck.Clear();
						foreach(UserDeck userDeck in defaultAvatar.m_arrayDeck) {
							if(userDeck == null) {
								newAvatar.m_arrayDeck.Add(userDeck);
							}
							else {
								newAvatar.m_arrayDeck.Add(new UserDeck(userDeck, null));
							}
						}
					}
				}
			}
		}
		
		private void ConfirmClick(GameObject go)
		{
			// From here on, this is the avatar RevertToOriginAvatar restores.
			originalAvatar = currentAvatar;
			UpdateConfirmButton();

			// Main player changed, reload LabyrinthHUD status and character
			hudGUI.RefreshUI();
			
			AvatarModel avatarModel = new AvatarModel()
			{
				AvatarId = userData.GetAvatar().Data.AvatarId,
				IsMain = true
			};
			
			UserInfoRemote.UpdateMainAvatarRequest request = new UserInfoRemote.UpdateMainAvatarRequest();
			// The callback ignores the response status and answer and always re-syncs decks.
			RemoteWrapper.PerformRequest<AvatarModel, object>(request, avatarModel, (responseStatus, answer) =>
			{
				GameFlowManager.Instance.SyncUpdateDecks(null, null);
			});
		}
	}
}
