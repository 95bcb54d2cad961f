using System.Collections.Generic;
using Sydaza;
using UnityEngine;

/// <summary>
/// The loading view, shown over every screen (popup layer) while the game loads or waits for the
/// server. tipController shows a loading tip when it is enabled.
/// </summary>
public class LoadingViewController : EdgeGUINode
{
	public const string GUI_NAME = "LoadingView";

	public UILabel messageLabel;
	public LoadingTipController tipController;

	/// <summary>The loading view, loaded (not shown) on first use.</summary>
	public static LoadingViewController Instance
	{
		get {
			LoadingViewController view = GUIManager.Instance.GetCached(GUI_NAME) as LoadingViewController;
			if (view == null) {
				view = GUIManager.Instance.LoadPopup<LoadingViewController, Loader>(GUI_NAME);
				GUIManager.Instance.Hide(view, false);
			}
			return view;
		}
	}

	public static void Show()
	{
		Show(null);
	}

	/// <summary>Shows the view; a message replaces the prefab's text.</summary>
	public static void Show(string message)
	{
		LoadingViewController view = GUIManager.Instance.LoadPopup<LoadingViewController, Loader>(GUI_NAME);
		if (message != null) { view.messageLabel.text = message; }
	}

	public static void Hide(bool destroy)
	{
		GUINode view = GUIManager.Instance.GetVisible(GUI_NAME);
		if (view != null) { GUIManager.Instance.Hide(view, destroy); }
	}

	public class Loader : PrefabLoader
	{
		protected override Object Load()
		{
			return ExtraResourcesLoader.Load("UI/Common/LoadingView");
		}
	}
}

/// <summary>
/// The tip on the loading view: Show shows one of the master data's loading tips, chosen at random,
/// when isEnabled and there is one; otherwise nothing.
/// </summary>
public class LoadingTipController : MonoBehaviour
{
	public bool isEnabled = true;
	public UILabel titleLabel;
	public UILabel tipLabel;

	public void Show()
	{
		List<TipData> tips = isEnabled ? Database.Instance.GetLoadingTips() : new List<TipData>();
		if (tips.Count > 0) {
			TipData tip = tips[Random.Range(0, tips.Count)];
			titleLabel.text = tip.title;
			tipLabel.text = tip.tip;
		}
		gameObject.SetActive(tips.Count > 0);
	}
}
