// Stand-in for the engine's UI text (UnityEngine.UI.Text): holds its text; draws nothing.
namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text { get; set; }
	}
}
