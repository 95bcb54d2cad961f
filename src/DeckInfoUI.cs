using UnityEngine;

/// <summary>One deck of the current avatar: its main gear's name and card, or the not-set text.</summary>
public class DeckInfoUI : MonoBehaviour
{
	public BackpackItem.EquipSlotType slotType;
	public int customTag;
	public UILabel nameLabel;
	public UITexture iconTexture;

	public UserDeck Deck { get; private set; }

	public void SetDeck(UserDeck deck)
	{
		Deck = deck;
		UserGear gear = deck != null ? deck.MainGear : null;
		nameLabel.text = gear != null ? gear.Data.Name : Localization.instance.Get("GEAR_EQUIP_NOT_SET_TXT");
		iconTexture.mainTexture = null;
		if (gear != null)
		{
			gear.Data.GetGearCard(texture => iconTexture.mainTexture = texture);
		}
	}
}
