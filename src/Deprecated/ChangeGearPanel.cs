/*
 * Shows the current avatar's equipment in four slots and opens a weapon detail panel when a slot
 * is tapped. Show copies the avatar's decks into the backpack's equipped items and refreshes;
 * RefreshUI does nothing until Start has attached the handlers. Each slot's customTag is used as
 * the detail panel's page index, and OnDeckChanged lets that panel step to a neighbouring non-null
 * deck.
 */
using UnityEngine;
using Sydaza;

namespace Deprecated
{
	public class ChangeGearPanel : MonoBehaviour 
	{
		public UITexture bgTexture;
		public DeckInfoUI[]	arrayDeckInfoUI;
		
		public UIButton 		leftArrowButton;
		public UIButton 		rightArrowButton;
		
		private UserData userData;
	    [HideInInspector] public LabyrinthHUD hudGUI;
		[HideInInspector]	public EquipmentTopGUI topGUI;
	
		private bool started;
	
		private void Start()
		{
			started = true;
			AddEventHandlers();
			RefreshUI();
		}

		private void AddEventHandlers()
		{
			UIEventListener.Get(leftArrowButton.gameObject).onClick = ArrowClick;
			UIEventListener.Get(rightArrowButton.gameObject).onClick = ArrowClick;

			// customTag records the slot's position in arrayDeckInfoUI.
			int iIndex=0;
			foreach (DeckInfoUI deckInfo in arrayDeckInfoUI) {
				deckInfo.customTag = iIndex++;
				UIEventListener.Get(deckInfo.gameObject).onClick = EquippedGearClick;
			}
		}
	
		public void Show(bool show)
		{
			gameObject.SetActive(show);
	
			if (show) {
				// The equipped items come from AvatarDecks, while the slots below read from
				// m_arrayDeck.
				UserData.Instance.BackPack.m_equippedItems = UserData.Instance.CurrentAvatar.AvatarDecks.ToArray();
				
				userData = UserData.Instance;
				
				RefreshUI();
			}
		}
	
		public void RefreshUI()
		{
			if (!started)
				return;
			
			topGUI.RefreshUIStatus();

			ReloadStatus();
			ReloadEquipGears();
		}
		
		private void ReloadStatus()
		{
			UserData.Instance.SyncCurrentHPSP(UserData.Instance.MaxHP, UserData.Instance.MaxSP);
		}
	
		/// <summary>
		/// This needs at least four slot UIs and five avatar decks; deck index 2 is not shown in
		/// any slot.
		/// </summary>
		private void ReloadEquipGears()
		{
			arrayDeckInfoUI[0].slotType = BackpackItem.EquipSlotType.WEAPON_START;
			arrayDeckInfoUI[1].slotType = BackpackItem.EquipSlotType.SECONDARY_WEAPON;
			arrayDeckInfoUI[2].slotType = BackpackItem.EquipSlotType.WEAPON_END;
			arrayDeckInfoUI[3].slotType = BackpackItem.EquipSlotType.ACCESSORY;
			
			arrayDeckInfoUI[0].SetDeck(UserData.Instance.CurrentAvatar.m_arrayDeck[0]);
	        arrayDeckInfoUI[1].SetDeck(UserData.Instance.CurrentAvatar.m_arrayDeck[1]);
	        arrayDeckInfoUI[2].SetDeck(UserData.Instance.CurrentAvatar.m_arrayDeck[3]);
	        arrayDeckInfoUI[3].SetDeck(UserData.Instance.CurrentAvatar.m_arrayDeck[4]);
		}
		
		private void SeeDetailsClick(GameObject go)
		{
			hudGUI.HideAllButtons();
			EquipmentDetailsGUI equipmentDetails = GUIManager.Instance.LoadPopup<EquipmentDetailsGUI, EquipmentDetailsGUILoader>("EquipmentDetailsGUI");
			// The HUD buttons hidden above come back only when the popup closes.
			equipmentDetails.OnClose = () =>
			{
				hudGUI.ShowAllButtons();				
			};
		}
		
		private void ArrowClick(GameObject go)
		{
			topGUI.ToggleDisplayPanel();
		}
		
		private void EquippedGearClick(GameObject go)
		{
			DeckInfoUI deckInfoUI = go.GetComponent<DeckInfoUI>();
			EquipmentWeaponDetailGUI slotPanel = hudGUI.Push<EquipmentWeaponDetailGUI, EquipmentWeaponDetailGUILoader>(EquipmentWeaponDetailGUI.GUI_NAME, 1);
			slotPanel.eventDeckChanged = OnDeckChanged;
			slotPanel.scene = topGUI.scene;
			slotPanel.topGUI = topGUI;
			slotPanel.hudGUI = hudGUI;
			slotPanel.PageController.CurrentPageIndex = deckInfoUI.customTag;
			slotPanel.SetDeckInfo(deckInfoUI.Deck, deckInfoUI.slotType);
		}
		
		/// <summary>
		/// Steps from currentIndex by direction, wrapping at the equipped-items length, until a
		/// non-null deck is found or index 4 is reached. E.g. with length 5, index 4 and direction
		/// +1, it moves to 0, then to 1 if deck 0 is null. Going back from 0 lands on 4, which
		/// stops the loop even when that deck is null. The index is cast to EquipSlotType, so deck
		/// position and slot value must agree.
		/// </summary>
		private void OnDeckChanged(EquipmentWeaponDetailGUI sender, int currentIndex, int direction)
		{
			UserDeck newUserDeck = null;

			int newIndex = currentIndex;
			int deckCount = userData.BackPack.m_equippedItems.Length;
			do {
				newIndex += direction;
				if(newIndex >= deckCount) {
					newIndex = 0;
				}
				else if(newIndex < 0) {
					newIndex = deckCount - 1;
				}

				newUserDeck = UserData.Instance.CurrentAvatar.m_arrayDeck[newIndex];

				if(newIndex == 4) {
					// reached the last index, break now
					break;
				}
			} while(newUserDeck == null);
			
			sender.SetDeckInfo(newUserDeck, (BackpackItem.EquipSlotType)newIndex);
		}
		
		public void OnDestroy()
		{
			// A collection runs first so that assets held only by destroyed objects can be freed
			// by UnloadUnusedAssets.
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
		}
	}

}
