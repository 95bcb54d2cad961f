using Sydaza;

/// <summary>
/// A popup. Hide takes it off the screen and then calls onClose once; Close hides it.
/// </summary>
public class PopupGUINode : EdgeGUINode
{
	public System.Action onClose;

	public virtual void Close()
	{
		Hide();
	}

	public void Hide()
	{
		GUIManager.Instance.Hide(this);
		System.Action closed = onClose;
		onClose = null;
		if (closed != null) { closed(); }
	}
}
