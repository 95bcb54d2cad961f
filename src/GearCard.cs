using UnityEngine;

/// <summary>
/// A gear's card: the card texture of the gear shown on cardTexture.
/// </summary>
public class GearCard : MonoBehaviour
{
	public UITexture cardTexture;

	public void SetGearData(GearData gearData)
	{
		gearData.GetGearCard(texture => cardTexture.mainTexture = texture);
	}

	UserGear m_userGear;

	/// <summary>Shows the gear's card; grayOut dims it.</summary>
	public void SetUserGear(UserGear gear, bool grayOut)
	{
		m_userGear = gear;
		SetGearData(gear.Data);
		cardTexture.color = grayOut ? Color.gray : Color.white;
	}

	public UserGear GetUserGear() { return m_userGear; }
}
