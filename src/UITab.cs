using UnityEngine;

/// <summary>Tabs: a click on tab button i shows page i only, then tells onTabChanged.</summary>
public class UITab : MonoBehaviour
{
	public GameObject[] tabButtons;
	public GameObject[] pages;
	public System.Action<int> onTabChanged;

	void Start()
	{
		for (int i = 0; i < tabButtons.Length; i++)
		{
			int index = i;
			UIEventListener.Get(tabButtons[i]).onClick += go => OnTabClick(index);
		}
	}

	public void SetActiveTab(int index)
	{
		for (int i = 0; i < pages.Length; i++)
		{
			pages[i].SetActive(i == index);
		}
	}

	private void OnTabClick(int index)
	{
		SetActiveTab(index);
		if (onTabChanged != null) onTabChanged(index);
	}
}

/// <summary>The gift box's tabs.</summary>
public enum TabGroup
{
	Unclaimed,
	Claimed,
}
