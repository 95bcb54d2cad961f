/*
 * When the scene is entered, this loads and shows the HUD with all its buttons and pushes the gift
 * box screen under the GIFTBOX screen id. On exit, the HUD is hidden only if it is currently
 * visible.
 */
using Sydaza;

public class GiftboxSceneController : SceneNode
{
    override public void OnSceneLoad()
    {
    }

    override public void OnSceneEnter()
    {
        LoadGUI();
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

    void LoadGUI()
    {
        LabyrinthHUD hud = GUIManager.Instance.Load<LabyrinthHUD, LabyrinthHUDLoader>("LabyrinthHUD");
        hud.Show();
        hud.ShowAllButtons();
        hud.Push<GiftboxController, GiftBoxLoader>(GiftboxController.GUI_NAME, ((int)EdgeGUINode.ScreenId.GIFTBOX));
    }
}
