using System;
using UnityEngine;

/// <summary>
/// One-button alert. Show puts the title, message and button text into the view (prefab
/// Resources/AlertDialog) and calls back once when the button is pressed.
/// </summary>
public class AlertDialog : MonoBehaviour
{
	private GameObject m_View;
	private Action m_OnButton;

	public void Show(string title, string message, string buttonText, Action onButton)
	{
		if (m_View == null) {
			m_View = (GameObject)Instantiate(Resources.Load("AlertDialog"));
			m_View.transform.parent = transform;
			UIEventListener.Get(m_View.transform.Find("Button").gameObject).onClick = OnButtonClick;
		}
		SetText("Title", title);
		SetText("Message", message);
		SetText("Button/Label", buttonText);
		m_OnButton = onButton;
		m_View.SetActive(true);
	}

	private void SetText(string path, string text)
	{
		m_View.transform.Find(path).GetComponent<UILabel>().text = text;
	}

	private void OnButtonClick(GameObject button)
	{
		m_View.SetActive(false);
		Action onButton = m_OnButton;
		m_OnButton = null;
		if (onButton != null) onButton();
	}
}
