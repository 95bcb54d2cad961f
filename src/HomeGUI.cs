/// <summary>
/// The home screen, at the bottom of the HUD's stack.
/// </summary>
public class HomeGUI : StackControllerGenerics
{
	public const string GUI_NAME = "HomeGUI";
}
