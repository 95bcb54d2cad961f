/*
 * Shows gear icons in a scrolling table whose rows are grids of m_gridGearTotalColumns icon slots.
 * Awake hooks the table's callbacks to this component, SetupGearList or UpdateGearList stores the
 * list and decks and recomputes the row count, and BeginLoadData reloads the table. Rows come from
 * the table's reuse queue first, then from the rows prebuilt in Start, then as clones of a
 * template row kept while enabled. Each row update maps row and column to a list entry and flags
 * gear that is main or sub gear of the selected or alternate deck.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Sydaza;

public class UserGearDeckUI : MonoBehaviour
{
	/// <summary>
	/// Tag given to every built row and used again to dequeue reusable rows, so both uses must
	/// match.
	/// </summary>
	private const string GEAR_LIST_TABLE_CELL = "CELL_FOR_GEAR";
	public Sydaza.UITableView TableGear;
	public GameObject GOPrefabGear;
	public UILabel UILabelGearNum;

	private GameObject m_prefabTableRow;
	private UserDeck m_selectedDeck;
	private UserDeck m_altDeck;
	public Action<GameObject> DelegateCellOnClick;
	public Dictionary<int, Texture> DictGearPool;
	public float m_sizeOfCell = 120f;
	public int m_gridGearTotalColumns = 5;
	private int m_numberOfCells = 1;
	public float m_heightOfCell = 125f;
	private List<UserGear> m_gearList = new List<UserGear>();
	public bool isStart = true;
	public List<GameObject> startList = new List<GameObject> ();

	void Awake()
	{
		// Assigned in Awake so the callbacks are in place before any reload.
		TableGear.tableViewNumberOfCells = onTableViewNumberOfCells;
		TableGear.tableViewCellAtIndex = onTableViewCellAtIndex;
		TableGear.tableViewGetCellHeightAtIndex = onTableViewGetCellHeightAtIndex;
		TableGear.tableViewUpdateCellAtIndex = onTableViewUpdateCellAtIndex;
	}

	void Start()
	{
		if (startList.Count == 0) {
			// Builds three rows up front so the first rows shown need no cloning. They wait
			// inactive under this object, which takes the unused ones with it when destroyed.
			for (int i = 0; i <= 2; i++) {
				var preTableviewRow = createTableViewRow();
				preTableviewRow.transform.parent = transform;
				startList.Add (preTableviewRow);			
			}
		}
		if (m_prefabTableRow == null)
		{
			m_prefabTableRow = createTableViewRow();
		}
		isStart = false;
	}

	void OnEnable()
	{
        // Unity runs OnEnable before Start, so the template is normally built here and Start's
        // null check skips it; it is rebuilt after each disable.
        if (m_prefabTableRow == null)
        {
            m_prefabTableRow = createTableViewRow();
        }
    }

    void OnDisable()
    {
		// The template is not parented to this object, so it is destroyed here explicitly.
		Destroy(m_prefabTableRow);
    }


    public void SetupGearList(bool isLock, List<UserGear> gearList, UserDeck selectedDeck, UserDeck altDeck=null)
	{
		m_gearList = gearList;
		m_selectedDeck = selectedDeck;
		m_altDeck = altDeck;
		TableGear.gameObject.SetActive(true);
		UpdateGearNumLabel();
	}

	void UpdateGearNumLabel()
	{
		var count = m_gearList.Count;
		// Ceiling division gives the row count: 12 gears with 5 columns gives 2 full rows plus 1
		// for the remainder, so 3 rows; an empty list gives 0 rows.
		m_numberOfCells = (count / m_gridGearTotalColumns) + ((count % m_gridGearTotalColumns == 0) ? 0 : 1);

		// A null first entry is drawn as an empty slot and still takes a cell, but is left out of
		// the shown count.
		if(m_gearList.Count > 0 && m_gearList[0] == null)
			count--;

		UILabelGearNum.text = string.Format("{0}/{1}", count, UserData.Instance.Model.MaxGearBoxNum);
	}
		

    public void BeginLoadData()
	{
		UpdateGearNumLabel();
		TableGear.Reload();
	}

	public void RefreshUI()
	{
		TableGear.Refresh();
	}

	public void CleanupData()
	{
		TableGear.Flush();
	}

	public void UpdateGearList(List<UserGear> gearList, UserDeck altDeck = null)
	{
		m_gearList = gearList;
		// A null altDeck keeps the previous alternate deck, unlike SetupGearList, which overwrites
		// it.
		if(altDeck != null)
			m_altDeck = altDeck;
		UpdateGearNumLabel();
	}

	GameObject createTableViewRow()
	{
		// Each row has one clone of GOPrefabGear per column, laid out by a UIGrid, and the drag
		// component lets dragging an icon scroll the table.
		var rowGameObject = new GameObject();
		var gridComponent = rowGameObject.AddComponent<UIGrid>();
		gridComponent.cellHeight = 120f;
		gridComponent.cellWidth = m_sizeOfCell;
		gridComponent.maxPerLine = m_gridGearTotalColumns;
		gridComponent.childOffset = new Vector3(0f, 8f, 0f);

		var scale = 1f;
        for (int i = 0; i < m_gridGearTotalColumns; i++)
        {
            GameObject itemPrefab = (GameObject)Instantiate(GOPrefabGear);

            itemPrefab.transform.parent = rowGameObject.transform;
            itemPrefab.transform.localScale = new Vector3(scale, scale, 1);

            UIDragPanelContentsExtended uidpc = itemPrefab.AddComponent<UIDragPanelContentsExtended>();
            uidpc.draggablePanel = TableGear;
        }

        rowGameObject.SetActive(false);
        var tvCell = rowGameObject.AddComponent<UITableViewCell>();
        tvCell.cellType = GEAR_LIST_TABLE_CELL;

        return rowGameObject;
	}

	void cellOnClick(GameObject go)
	{
		if (DelegateCellOnClick != null)
		{
			DelegateCellOnClick(go);
		}
	}

	void UpdateEquipGearInfo(UserGear data)
	{

	}

  	#region TableView implementation
	private int onTableViewNumberOfCells(Sydaza.UITableView tableView)
	{
		return m_numberOfCells;
	}

	private GameObject onTableViewCellAtIndex(Sydaza.UITableView tableView, int index)
	{
		// Only rows that are new here get the layer and click setup; dequeued rows already carry
		// it.
		var cell = tableView.dequeReusableTableViewCell(GEAR_LIST_TABLE_CELL);
		if (cell == null)
		{
			if (startList.Count > 0) {
				cell = startList [0];
				startList.RemoveAt (0);
				cell.SetActive (true);
			} else {
				cell = Instantiate (m_prefabTableRow) as GameObject;
				cell.SetActive (true);
			}

			NGUITools.SetLayer(cell, tableView.gameObject.layer);

			var cellPanel = cell.GetComponent<UIPanel>();

			for (int i = 0; i < m_gridGearTotalColumns; ++i)
			{
				// Children are taken in order as columns, so a row must have at least
				// m_gridGearTotalColumns children.
				GameObject cellSlotGo = cell.transform.GetChild(i).gameObject;
				UIEventListener.Get(cellSlotGo).onClick = cellOnClick;
			}

			if(cellPanel != null) {
				Destroy(cellPanel);
			}
		}
		return cell;
	}

	private float onTableViewGetCellHeightAtIndex(Sydaza.UITableView tableView, int index)
	{
		return m_heightOfCell;
	}

	private GameObject onTableViewUpdateCellAtIndex(Sydaza.UITableView tableView, int index, GameObject toUpdateCell)
	{
		var iconGearCellGrid = toUpdateCell.GetComponentInChildren<UIGrid>();
		for (int i = 0; i < m_gridGearTotalColumns; i++)
		{
			// With 5 columns, row 2 column 3 maps to list entry 2*5+3 = 13.
			int listIndex = index * m_gridGearTotalColumns + i;
			if(i >= iconGearCellGrid.transform.childCount) {
                continue;
			}
			var iconGearCell = iconGearCellGrid.transform.GetChild(i);

			// If we're beyond the max gear
			if (listIndex >= m_gearList.Count)
			{
				iconGearCell.gameObject.SetActive(false);
				continue;
			}

			iconGearCell.gameObject.SetActive(true);
			var userGearData = m_gearList[listIndex];
		
			// If gear is null set empty cell
			if(userGearData == null)
			{
				// A null entry is set up with no texture, no main or sub flags and -1 for index
				// and deck number.
				iconGearCell.GetComponent<EquipmentIconGearCell>().Setup(userGearData, BackpackItem.EquipSlotType.WEAPON_START, null, false, false, -1, -1, true);
			} 
			else
			{
				// Matches use reference equality against the selected deck's gear objects.
				bool isMainGear = (userGearData == m_selectedDeck.MainGear);
				bool isSubGear = (m_selectedDeck.SubGears.Contains(userGearData));
				BackpackItem.EquipSlotType slotType = m_selectedDeck.SlotType;
				int gearIndex = m_selectedDeck.AllGears.IndexOf(userGearData);
				int deckNo = 1;
				// If we have an alternate deck
				if(m_altDeck != null)
				{
					// We can't check if they are equal because the passed copy does not have an ID
					deckNo = (m_selectedDeck.SlotType == BackpackItem.EquipSlotType.WEAPON_START) ? 1 : 2;
					// The alternate deck is checked only when the selected deck did not match, so
					// the selected deck wins.
					if(!isMainGear)
					{
						isMainGear = (userGearData == m_altDeck.MainGear);
						if(isMainGear)
						{
							slotType = m_altDeck.SlotType;
							deckNo = (deckNo == 1) ? 2 : 1;
						}
					}

					if(!isSubGear)
					{
						isSubGear = m_altDeck.SubGears.Contains(userGearData);
						if(isSubGear)
						{
							slotType = m_altDeck.SlotType;
							gearIndex = m_altDeck.AllGears.IndexOf(userGearData);
							deckNo = (deckNo == 1) ? 2 : 1;
						}
					}
				}
					
				// Every non-null gear's id must be a key in DictGearPool, or the indexer throws.
				var texture = DictGearPool[userGearData.GetId ()];
				iconGearCell.GetComponent<EquipmentIconGearCell>().Setup(userGearData, slotType, texture, isMainGear, isSubGear, gearIndex, deckNo, false);
			}
		}
		// Reposition sets the grid to the top
		iconGearCellGrid.Reposition();
		return toUpdateCell;
	}

	#endregion
}
