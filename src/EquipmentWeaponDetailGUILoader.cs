/*
 * Supplies the equipment weapon detail prefab by loading it from a fixed resource path.
 */
using System;
using UnityEngine;

public class EquipmentWeaponDetailGUILoader : Sydaza.PrefabLoader
{
	protected override UnityEngine.Object Load()
	{
		return ExtraResourcesLoader.Load("UI/Equipment/Rework/EquipmentWeaponDetailGUI", false);
	}
}
