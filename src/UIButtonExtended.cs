/// <summary>The game's button; it takes its disabled colour when it is switched off.</summary>
public class UIButtonExtended : UIButton
{
	public new bool isEnabled
	{
		get { return base.isEnabled; }
		set { base.isEnabled = value; UpdateColor(value, true); }
	}
}
