/*
 * Shows a dialog box. Each ShowDialog call loads a new popup under its own counted name, fills the
 * message and optional title, shows the cancel button only for OkCancel, and stores the screen id
 * and always-on-top flag. Start wires the buttons to Close, which records the pressed button and
 * hides the box. While the flag is set, Update asks GUIManager every frame to keep the box on top.
 */
using Sydaza;
using UnityEngine;

/// <summary>
/// The game's message dialog: a message with OK, or OK and Cancel (Style). The button pressed is in
/// dialogResult when the box closes and calls onClose. Each call shows a box of its own.
/// </summary>
public class MessageBoxUI : PopupGUINode
{
	public enum Style
	{
		OkOnly,
		OkCancel,
	}

	public enum DialogResult
	{
		None,
		Ok,
		Cancel,
	}

	/// <summary>The result MessageBoxViewController reports.</summary>
	public enum PopupResult
	{
		OK,
		Cancel,
	}

	public UILabel titleLabel;
	public UILabel messageLabel;
	public GameObject okButton;
	public GameObject cancelButton;

	/// <summary>
	/// Suffix for popup names, so boxes do not share one: the first box is MessageBox0, the next
	/// MessageBox1. It only goes up.
	/// </summary>
	private static int s_count;
	private bool m_isAlwaysOnTop;

	public DialogResult dialogResult { get; private set; }

	public static MessageBoxUI ShowMessage(string message, Style style, string title = null,
	                                       EdgeGUINode.ScreenId screenId = EdgeGUINode.ScreenId.UNKNOWN, bool isAlwaysOnTop = false)
	{
		return ShowDialog<MessageBoxLoader>(message, style, title, screenId, isAlwaysOnTop);
	}

	/// <summary>Shows the box from the prefab that TLoader loads.</summary>
	public static MessageBoxUI ShowDialog<TLoader>(string message, Style style, string title = null,
	                                               EdgeGUINode.ScreenId screenId = EdgeGUINode.ScreenId.UNKNOWN, bool isAlwaysOnTop = false)
		where TLoader : PrefabLoader, new()
	{
		MessageBoxUI box = GUIManager.Instance.LoadPopup<MessageBoxUI, TLoader>("MessageBox" + (s_count++));
		box.messageLabel.text = message;
		if (title != null && box.titleLabel != null) { box.titleLabel.text = title; }
		if (box.cancelButton != null) { box.cancelButton.SetActive(style == Style.OkCancel); }
		box.dialogResult = DialogResult.None;
		box.m_screenId = screenId;
		box.m_isAlwaysOnTop = isAlwaysOnTop;
		return box;
	}

	/// <summary>
	/// okButton must be set. cancelButton may be null in a prefab without one, and then only OK
	/// closes the box.
	/// </summary>
	void Start()
	{
		UIEventListener.Get(okButton).onClick = go => Close(DialogResult.Ok);
		if (cancelButton != null) { UIEventListener.Get(cancelButton).onClick = go => Close(DialogResult.Cancel); }
	}

	void Update()
	{
		if (m_isAlwaysOnTop) { GUIManager.Instance.ShowOnTop(this); }
	}

	private void Close(DialogResult result)
	{
		// Set before Hide, so code that runs on closing reads the button that was pressed.
		dialogResult = result;
		Hide();
	}

	public class MessageBoxLoader : PrefabLoader
	{
		protected override Object Load()
		{
			return ExtraResourcesLoader.Load("UI/Common/MessageBox");
		}
	}

	/// <summary>
	/// Each loader names one prefab; ShowDialog&lt;TLoader&gt; picks which one to load.
	/// </summary>
	public class MessageBoxExclaimationLoader : PrefabLoader
	{
		protected override Object Load()
		{
			return ExtraResourcesLoader.Load("UI/Common/MessageBoxExclaimation");
		}
	}

	public class MessageBoxUI2Loader : PrefabLoader
	{
		protected override Object Load()
		{
			return ExtraResourcesLoader.Load("UI/Common/MessageBoxUI2");
		}
	}
}
