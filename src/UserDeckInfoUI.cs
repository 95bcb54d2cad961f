/*
 * Shows a deck's cost over its limit, blank for a null deck, beside the attack, defense, attribute
 * and score figures of properties.
 */
using UnityEngine;

/// <summary>A deck's cost against its limit and what it adds to the avatar.</summary>
public class UserDeckInfoUI : MonoBehaviour
{
	public UILabel costLabel;
	public UILabel attackLabel;
	public UILabel defenseLabel;
	public UILabel attributeLabel;
	public UILabel scoreLabel;

	public void SetUserDeck(UserDeck deck, BackpackItem.EquipSlotType slotType, EquipmentState.stDeckProperties properties)
	{
		costLabel.text = deck == null ? string.Empty : string.Format("{0}/{1}", deck.Cost, deck.CostLimit);
		attackLabel.text = properties.Attack.ToString();
		defenseLabel.text = properties.Defense.ToString();
		// A value of 0.237 is scaled by 100 and rounded to show "24%"; the score bonus below is
		// shown the same way.
		attributeLabel.text = Mathf.RoundToInt(properties.AttributeEffect * 100f) + "%";
		scoreLabel.text = Mathf.RoundToInt(properties.ScoreBonus * 100f) + "%";
	}
}
