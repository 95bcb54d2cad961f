using UnityEngine;

/// <summary>
/// A gear's card with its name, level and cost (contentObj); notEquippedObj stands in its place when
/// there is none.
/// </summary>
public class GearInfoUI : MonoBehaviour
{
	public GameObject contentObj;
	public GameObject notEquippedObj;
	public GearCard gearCard;
	public UILabel nameLabel;
	public UILabel levelLabel;
	public UILabel costLabel;

	public void SetUserGear(UserGear gear)
	{
		if (contentObj != null) contentObj.SetActive(gear != null);
		if (notEquippedObj != null) notEquippedObj.SetActive(gear == null);
		if (gear == null) return;
		gearCard.SetUserGear(gear, false);
		nameLabel.text = gear.Data.Name;
		levelLabel.text = gear.Level + "/" + gear.GetMaxLevel();
		costLabel.text = gear.Data.Cost.ToString();
	}
}
