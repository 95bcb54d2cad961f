/*
 * Shows one gear item in a grid, or an empty background when given null; SetUserGear switches
 * between the two and keeps the gear for later reads.
 */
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

	public void SetUserGear(UserGear userGear)
	{
		this.UserGear = userGear;
		bool isEmpty = userGear == null;
		this.GOBackgroundEmpty.SetActive(isEmpty);
		this.GearInfoUI.gameObject.SetActive(!isEmpty);
		this.GearInfoUI.SetUserGear(userGear);
	}
}
