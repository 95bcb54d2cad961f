/*
 * Loads the gear sort popup prefab from its resource path.
 */
using UnityEngine;
using System;

public class EquipmentSortGearPopupLoader : Sydaza.PrefabLoader
{
	protected override UnityEngine.Object Load()
    {
		return ExtraResourcesLoader.Load("UI/Equipment/Rework/EquipmentSortGearPopup", false);
	}
}
