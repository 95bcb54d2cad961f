/*
 * Shows a list of selectable items built from a prefab and reports the chosen one when confirm is
 * pressed. Either Setup overload clears DataHolder's children, creates one item per entry, selects
 * the first and repositions the table. Start wires the confirm button, which hides the panel and
 * passes the selection to dropDownPanelConfirmClick; if a center-on-child component is set, the
 * centered item becomes the selection whenever centering finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIDropDownPanel : MonoBehaviour {
	public GameObject ButtonConfirm;
	public GameObject DataHolder;
	public GameObject DragPanel;
	public GameObject PrefabItem;
	public UICenterOnChild centerOnChildUI;
	public delegate void DropDownPanelConfirm (UIDropDownPanelItem selectItem);
	public DropDownPanelConfirm dropDownPanelConfirmClick;
	UIDropDownPanelItem selectedItem = null;
	List<UIDropDownPanelItem> m_data = new List<UIDropDownPanelItem>();
	readonly Color normalTextColor = new Color(194f/255f, 164f/255f, 133f/255f, 1.0f);
	readonly Color highlightTextColor = new Color(101f/255f, 51f/255f, 0f/255f, 1.0f);

	// Use this for initialization
	void Start () {
		UIEventListener.Get(ButtonConfirm).onClick = ButtonConfirmClick;
		if (centerOnChildUI != null)
		{
			centerOnChildUI.onFinished = () => 
			{
				selectedItem = centerOnChildUI.centeredObject.GetComponent<UIDropDownPanelItem>();
			};
		}
	}

	// Update is called once per frame
	void Update () {
	}

	void ButtonConfirmClick (GameObject button)
	{
		this.gameObject.SetActive(false);
		if (dropDownPanelConfirmClick != null)
			dropDownPanelConfirmClick(selectedItem);
	}

	public UIDropDownPanelItem GetFirstItem ()
	{
		return m_data[0];
	}

	public int  Setup (int itemCount, string formatString = "")
	{
		Utility.DestroyAllChild(DataHolder.transform);
		m_data.Clear();

		// Keys run from 1 to itemCount; for example Setup(3, "Level {0}") yields keys "1" to "3",
		// values 1 to 3, and labels Level 1 to Level 3.
		for (int i = 1; i <= itemCount; i++)
		{
			GameObject item = NGUITools.AddChild(DataHolder, PrefabItem);
			UIDropDownPanelItem itemData = item.AddComponent<UIDropDownPanelItem>();
			item.SetActive(true);
			itemData.Key = i.ToString();
			itemData.Value = i;
			itemData.Format = formatString;
			m_data.Add(itemData);
		}

		// Needs at least one item, since the first entry is read as the default selection.
		selectedItem = m_data[0];

		UITable table = DataHolder.GetComponent<UITable>();
		table.repositionNow = true;
		table.Reposition();

		return m_data.Count;
	}

	public int  Setup (List<UIDropDownPanelItem> dataList, string formatString = "")
	{
		Utility.DestroyAllChild(DataHolder.transform);
		m_data.Clear();

		for (int i = 0; i < dataList.Count; i++)
		{
			GameObject item = NGUITools.AddChild(DataHolder, PrefabItem);
			// Only Key and Value are copied into a new component; the source item's Format is
			// replaced by formatString.
			UIDropDownPanelItem oriItemData = dataList[i];
			UIDropDownPanelItem itemData = item.AddComponent<UIDropDownPanelItem>();
			item.SetActive(true);
			itemData.Key = oriItemData.Key;
			itemData.Value = oriItemData.Value;
			itemData.Format = formatString;
			m_data.Add(itemData);
		}

		selectedItem = m_data[0];

		UITable table = DataHolder.GetComponent<UITable>();
		table.repositionNow = true;
		table.Reposition();

		return m_data.Count;
	}
}
