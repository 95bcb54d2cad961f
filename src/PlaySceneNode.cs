using Sydaza;
using UnityEngine;

/// <summary>
/// The battle scene: shows the HUD, has the BattleManager load the map of the battle set before
/// the scene loads and spawn its characters, then shows the player's HP and SP each frame.
/// </summary>
public class PlaySceneNode : SceneNode
{
	public static BattleData battle;
	public static BattleManager BattleManager;
	/// <summary>The map editor's preview runs the battle (monster drops from the map's columns).</summary>
	public static bool isEditorPreview;

	public UILabel playerHP;

	override public void OnSceneEnter()
	{
		LabyrinthHUD hud = GUIManager.Instance.Load<LabyrinthHUD, LabyrinthHUDLoader>("LabyrinthHUD");
		hud.Show();
		hud.ShowAllButtons();
		BattleManager = GetComponent<BattleManager>();
		BattleManager.StartBattle(battle);
		LoadingViewController.Hide(false);
	}

	override public void OnSceneExit()
	{
		LabyrinthHUD hud = GUIManager.Instance.GetVisible("LabyrinthHUD") as LabyrinthHUD;
		if (hud != null) {
			GUIManager.Instance.Hide(hud);
		}
		BattleManager = null;
	}

	void Update()
	{
		Player player = BattleManager != null ? BattleManager.player : null;
		if (player != null && playerHP != null) {
			playerHP.text = player.GetHP() + "/" + player.GetMaxHP() + " SP " + player.GetSP() + "/" + player.GetMaxSP();
		}
	}
}
