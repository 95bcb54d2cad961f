// Stand-in for the NGUI 2.x draw call: only its clipping modes (nothing is drawn).
public class UIDrawCall
{
	public enum Clipping { None }
}
