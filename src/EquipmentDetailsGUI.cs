using System;

/// <summary>The old equipment details popup (no prefab: only ChangeGearPanel's unused SeeDetailsClick names it).</summary>
public class EquipmentDetailsGUI : PopupGUINode
{
	public Action OnClose;
}

public class EquipmentDetailsGUILoader : Sydaza.PrefabLoader
{
	protected override UnityEngine.Object Load()
	{
		return ExtraResourcesLoader.Load("UI/Equipment/EquipmentDetailsGUI");
	}
}
