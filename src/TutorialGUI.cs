/// <summary>The tutorial's screen, shown in front of the others while a tutorial step runs.</summary>
public class TutorialGUI : EdgeGUINode
{
}
