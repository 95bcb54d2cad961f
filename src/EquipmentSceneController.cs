using System;
using Sydaza;

/// <summary>
/// The equipment scene: the HUD with the equipment top screen pushed on it; it sends the current
/// avatar's decks to the server for the screens above.
/// </summary>
public class EquipmentSceneController : SceneNode
{
	override public void OnSceneLoad()
	{
	}

	override public void OnSceneEnter()
	{
		LabyrinthHUD hud = GUIManager.Instance.Load<LabyrinthHUD, LabyrinthHUDLoader>("LabyrinthHUD");
		hud.Show();
		hud.ShowAllButtons();
		EquipmentTopGUI top = hud.Push<EquipmentTopGUI, EquipmentTopGUILoader>(EquipmentTopGUI.GUI_NAME, (int)EdgeGUINode.ScreenId.UNKNOWN);
		top.scene = this;
	}

	override public void OnSceneExit()
	{
		LabyrinthHUD hud = GUIManager.Instance.GetVisible("LabyrinthHUD") as LabyrinthHUD;
		if (hud != null)
		{
			hud.HideAll(true);
			GUIManager.Instance.Hide(hud);
		}
	}

	public void SyncCurrentAvatarDeck(Action successCallback, Action failCallback)
	{
		GameFlowManager.Instance.SyncUpdateDecks(successCallback, failCallback);
	}
}
