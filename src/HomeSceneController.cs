using Sydaza;

/// <summary>
/// The home scene: shows the HUD with its buttons and the home screen on it, plays the home music,
/// then hides the loading view.
/// </summary>
public class HomeSceneController : SceneNode
{
	override public void OnSceneEnter()
	{
		LabyrinthHUD hud = GUIManager.Instance.Load<LabyrinthHUD, LabyrinthHUDLoader>("LabyrinthHUD");
		hud.Show();
		hud.ShowAllButtons();
		hud.Push<HomeGUI, HomeGUILoader>(HomeGUI.GUI_NAME, (int)EdgeGUINode.ScreenId.HOME);
		MonoSingleton<CriSoundManager>.Instance.PlayBGM(CriSoundManager.BGM.home_01_bgm.ToString());
		LoadingViewController.Hide(false);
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
}
