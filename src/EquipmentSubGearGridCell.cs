using UnityEngine;

public class EquipmentSubGearGridCell : MonoBehaviour
{
	public GearInfoUI GearInfoUI;
	public GameObject GOBackgroundEmpty;
	public UserGear UserGear;

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// A null gear shows the empty background and hides GearInfoUI, but null is still passed to
	/// GearInfoUI.SetUserGear.
	/// </summary>
	public void SetUserGear(UserGear userGear)
	{
		this.UserGear = userGear;
		bool flag = userGear == null;
		this.GOBackgroundEmpty.SetActive(flag);
		this.GearInfoUI.gameObject.SetActive(!flag);
		this.GearInfoUI.SetUserGear(userGear);
	}
}
