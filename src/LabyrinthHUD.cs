using System;
using Sydaza;
using UnityEngine;

/// <summary>
/// The HUD above the game's screens: a navigation stack of screens (Push, Pop) with back and home
/// buttons. The back button (and the back key) calls eventBackButtonOnClick when set, else pops;
/// the home button calls eventOnHomeButtonClick when set, else goes home. EnableBackKey and
/// EnableHomeKey off keep a button from its own action (it shows disabled), not from the callback.
/// </summary>
public class LabyrinthHUD : EdgeGUINode
{
	public GameObject backButton;
	public GameObject homeButton;

	public Action eventBackButtonOnClick;
	public Action eventOnHomeButtonClick;

	private bool m_enableBackKey = true;
	private bool m_enableHomeKey = true;

	public bool EnableBackKey {
		get { return m_enableBackKey; }
		set { m_enableBackKey = value; RefreshUI(); }
	}

	public bool EnableHomeKey {
		get { return m_enableHomeKey; }
		set { m_enableHomeKey = value; RefreshUI(); }
	}

	void Start()
	{
		UIEventListener.Get(backButton).onClick = BackClick;
		UIEventListener.Get(homeButton).onClick = HomeClick;
	}

	void Update()
	{
		// The back key goes to the screen on top, not while a popup is in front of it.
		if (Input.GetKeyDown(KeyCode.Escape) && GUIManager.Instance.NumberOfVisiblePopups == 0) {
			StackControllerGenerics top = StackControllerGenerics.PeekTop();
			if (top != null) { top.ReceiveBackKey(); }
		}
	}

	public void Show()
	{
		GUIManager.Instance.Show(this);
	}

	public void ShowAllButtons()
	{
		backButton.SetActive(true);
		homeButton.SetActive(true);
	}

	public void HideAllButtons()
	{
		backButton.SetActive(false);
		homeButton.SetActive(false);
	}

	/// <summary>Hides every screen on the stack and empties it.</summary>
	public void HideAll(bool destroy)
	{
		for (int i = StackControllerGenerics.stack.Count - 1; i >= 0; i--) {
			GUIManager.Instance.Hide(StackControllerGenerics.stack[i], destroy);
		}
		StackControllerGenerics.stack.Clear();
	}

	public void RefreshUI()
	{
		backButton.GetComponent<UIButton>().UpdateColor(m_enableBackKey, true);
		homeButton.GetComponent<UIButton>().UpdateColor(m_enableHomeKey, true);
	}

	/// <summary>Shows the screen on top of the stack, under the HUD; the one below it is hidden.</summary>
	public T Push<T, U>(string guiName, int screenId) where T : StackControllerGenerics where U : PrefabLoader, new()
	{
		StackControllerGenerics previous = StackControllerGenerics.PeekTop();
		T screen = GUIManager.Instance.Load<T, U>(guiName);
		screen.navigationController = this;
		screen.m_screenId = (ScreenId)screenId;
		StackControllerGenerics.stack.Remove(screen);
		StackControllerGenerics.stack.Add(screen);
		if (previous != null && previous != screen) {
			previous.SendToBackground(screen);
			GUIManager.Instance.Hide(previous, false);
		}
		GUIManager.Instance.ShowOnTop(this);
		RefreshUI();
		return screen;
	}

	/// <summary>Takes the top screen off the stack and shows the one below; the last one stays.</summary>
	public void Pop(bool destroy)
	{
		if (StackControllerGenerics.stack.Count < 2) { return; }
		StackControllerGenerics top = StackControllerGenerics.PeekTop();
		StackControllerGenerics.stack.Remove(top);
		GUIManager.Instance.Hide(top, destroy);
		GUIManager.Instance.Show(StackControllerGenerics.PeekTop());
		GUIManager.Instance.ShowOnTop(this);
		RefreshUI();
	}

	public void BackClick(GameObject button)
	{
		if (eventBackButtonOnClick != null) { eventBackButtonOnClick(); }
		else if (m_enableBackKey) { Pop(true); }
	}

	private void HomeClick(GameObject button)
	{
		if (eventOnHomeButtonClick != null) { eventOnHomeButtonClick(); }
		else if (m_enableHomeKey) { GameFlowManager.Instance.ChangeGameState(Constants.GAME_STATE.HOME); }
	}
}

public class LabyrinthHUDLoader : PrefabLoader
{
	protected override UnityEngine.Object Load()
	{
		return ExtraResourcesLoader.Load("UI/HUD/LabyrinthHUD");
	}
}
