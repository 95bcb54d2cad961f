using UnityEngine;

/// <summary>A gear's card: its card image, loaded from the gear's card path.</summary>
public class GearCard : MonoBehaviour
{
	public UITexture cardTexture;

	public void SetGearData(GearData data)
	{
		if (data == null) return;
		data.GetGearCard(texture => { if (cardTexture != null) cardTexture.mainTexture = texture; });
	}
}
