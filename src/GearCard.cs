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
}
