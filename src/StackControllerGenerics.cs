using System.Collections.Generic;
using Sydaza;

/// <summary>
/// A screen on the HUD's navigation stack (navigationController). The screen on top gets the back
/// key (OnBackKey), except while m_ignoreBackKey is set, which it is until the screen is ready.
/// </summary>
public class StackControllerGenerics : EdgeGUINode
{
	internal static readonly List<StackControllerGenerics> stack = new List<StackControllerGenerics>();

	public LabyrinthHUD navigationController { get; set; }

	protected bool m_ignoreBackKey = true;
	protected bool m_isDestroyed;

	public static StackControllerGenerics PeekTop()
	{
		return stack.Count > 0 ? stack[stack.Count - 1] : null;
	}

	public virtual void RefreshUI() {}

	protected override void OnNodeReady()
	{
		base.OnNodeReady();
		m_ignoreBackKey = false;
	}

	/// <summary>By default the back key does what the HUD's back button does.</summary>
	protected virtual void OnBackKey()
	{
		if (navigationController != null) { navigationController.BackClick(null); }
	}

	internal void ReceiveBackKey()
	{
		if (!m_ignoreBackKey) { OnBackKey(); }
	}

	void OnDestroy()
	{
		m_isDestroyed = true;
		stack.Remove(this);
	}
}
