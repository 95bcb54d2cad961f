/*
 * Fetches the exchange list from the server on each enable and rebuilds panelObj from it, with a
 * materials section and then an event section for each event, each placed below the last. An event
 * cell's callback opens the confirm panel and records the chosen event and exchange, which the
 * exchange button then sends. On success, materials, currencies and remaining counts are updated
 * locally and every section is refreshed, with no new list request.
 */
using System.Collections.Generic;
using System.Linq;
using Sydaza;
using UnityEngine;

/// <summary>
/// The item exchange shop: for each exchange event its owned materials and its rewards, stacked
/// downward in panelObj; tapping a reward opens the confirm panel, whose button runs the exchange.
/// </summary>
public class ItemExchangeGUI : StackControllerGenerics
{
	public const string GUI_NAME = "ItemExchangeGUI";
	public const string MATERIALS_TITLE = "ITEM_EXCHANGE_MATERIALS_TXT";

	public GameObject panelObj;
	public GameObject eventCellPrefab;
	public GameObject materialCellPrefab;
	public GameObject confirmPanel;
	public UIGrid confirmIconGrid;
	public GameObject confirmIconTemplate;
	public GameObject exchangeButton;
	public GameObject cancelButton;

	/// <summary>
	/// Events by id, filled by Setup; OnExchangeClick looks up the chosen event here to apply the
	/// remaining counts.
	/// </summary>
	private Dictionary<int, ItemExchangeEventModel> m_events = new Dictionary<int, ItemExchangeEventModel>();
	private List<ExchangeEventCell> m_eventCells = new List<ExchangeEventCell>();
	private List<ExchangeMaterialItemCell> m_materialCells = new List<ExchangeMaterialItemCell>();
	/// <summary>
	/// The choice recorded by ShowConfirm; OnExchangeClick reads both, so it relies on ShowConfirm
	/// having run first.
	/// </summary>
	private int m_eventId;
	private ItemExchangeDetailModel m_detail;

	void Start()
	{
		UIEventListener.Get(exchangeButton).onClick = OnExchangeClick;
		UIEventListener.Get(cancelButton).onClick = (go) => { confirmPanel.SetActive(false); };
	}

	protected override void OnNodeEnable()
	{
		base.OnNodeEnable();
		// Closed on each enable, so no earlier choice stays shown while the list reloads.
		confirmPanel.SetActive(false);
		RemoteWrapper.PerformRequest(new ItemExchangeRemote.GetList.Request(), new ItemExchangeRemote.GetList.Send(), (status, answer) => {
			if (!status.success) {
				Debug.LogWarning("ItemExchangeGUI: " + status.error);
				return;
			}
			Setup(answer);
		});
	}

	public void Setup(ItemExchangeRemote.GetList.Receive answer)
	{
		// Replaces the user's stored materials with the server's list before the cells are built.
		UserData.Instance.ExchangeMaterials = answer.UserExchangeItems.Select(i => new ItemExchangeRemote.UserExchangeMaterial {
			ItemCategory = i.ItemCategory, ItemId = i.ItemId, ItemNum = i.ItemNum }).ToList();
		foreach (Transform child in panelObj.transform) { Destroy(child.gameObject); }
		m_events.Clear();
		m_eventCells.Clear();
		m_materialCells.Clear();

		// Running height: each section sits at -y and adds the height its Setup returns, so a
		// materials section of height 120 puts that event's section at -120 and the next event
		// further below.
		int y = 0;
		foreach (ItemExchangeEventModel ev in answer.ItemExchangeMaster) {
			int eventId = ev.ExchangeEventId;
			m_events[eventId] = ev;
			ev.MergeUserData(answer.ItemExchangeRemain);
			// A null list of available materials counts as empty; an event with no entry hands
			// null materials to its cell.
			AvailableExchangeEventMaterialsModel available = (answer.AvailableExchangeEventMaterials ?? new AvailableExchangeEventMaterialsModel[0])
				.FirstOrDefault(m => m.ExchangeEventId == eventId);

			var materialCell = AddSection<ExchangeMaterialItemCell>(materialCellPrefab, "Materials" + eventId, y);
			m_materialCells.Add(materialCell);
			y += materialCell.Setup(eventId, available != null ? available.Materials : null, MATERIALS_TITLE, panelObj);

			var eventCell = AddSection<ExchangeEventCell>(eventCellPrefab, "Event" + eventId, y);
			eventCell.DelGearCardCallback = ShowConfirm;
			m_eventCells.Add(eventCell);
			y += eventCell.Setup(eventId, ev, panelObj);
		}
		// Sets panelObj and every added section to this screen's layer.
		NGUITools.SetLayer(panelObj, gameObject.layer);
	}

	private T AddSection<T>(GameObject prefab, string name, int y) where T : Component
	{
		GameObject section = NGUITools.AddChild(panelObj, prefab);
		section.name = name;
		section.transform.localPosition = new Vector3(0f, -y, 0f);
		return section.GetComponent<T>();
	}

	/// <summary>The confirm panel: one icon per needed material with the needed and owned counts.</summary>
	private void ShowConfirm(int eventId, ItemExchangeDetailModel detail)
	{
		m_eventId = eventId;
		m_detail = detail;
		foreach (Transform child in confirmIconGrid.transform) { Destroy(child.gameObject); }
		for (int i = 0; i < detail.ExchangeItems.Count; i++) {
			ItemExchangeMaterialRequireModel need = detail.ExchangeItems[i];
			GameObject icon = NGUITools.AddChild(confirmIconGrid.gameObject, confirmIconTemplate);
			icon.name = "Icon" + i;
			icon.SetActive(true);
			icon.GetComponent<ExchangeMaterialItemIcon>().Set(need.NeedItemEquipCategory, need.NeedItemEquipId, need.NeedItemNum, need.EquipCurrentNum);
		}
		confirmIconGrid.repositionNow = true;
		confirmPanel.SetActive(true);
	}

	private void OnExchangeClick(GameObject button)
	{
		var send = new ItemExchangeRemote.ExecuteExchange.Send { ExchangeEventId = m_eventId, ExchangeId = m_detail.ExchangeId, ExchangeNum = 1 };
		RemoteWrapper.PerformRequest(new ItemExchangeRemote.ExecuteExchange.Request(), send, (status, answer) => {
			if (!status.success) {
				Debug.LogWarning("ItemExchangeGUI: " + status.error);
				return;
			}
			UserData user = UserData.Instance;
			user.ExchangeMaterials = answer.UserExchangeMaterials;
			// Only gold, gems and friend points are added locally; other reward categories change
			// nothing here.
			if (answer.Reward != null) {
				switch (answer.Reward.ItemCategory) {
				case DropCategory.Gold: user.Gold += answer.Reward.ItemNum; break;
				case DropCategory.Gem: user.Gems += answer.Reward.ItemNum; break;
				case DropCategory.FriendPoint: user.FriendPoint += answer.Reward.ItemNum; break;
				}
			}
			// Needed currencies are subtracted by the counts in the stored detail, so a need of 50
			// gems with 300 held leaves 250; other need categories change nothing here.
			foreach (ItemExchangeMaterialRequireModel need in m_detail.ExchangeItems) {
				switch (need.NeedItemEquipCategory) {
				case DropCategory.Gold: user.Gold -= need.NeedItemNum; break;
				case DropCategory.Gem: user.Gems -= need.NeedItemNum; break;
				case DropCategory.FriendPoint: user.FriendPoint -= need.NeedItemNum; break;
				}
			}
			// The answer's remaining counts go onto the chosen event's model, then every cell
			// redraws.
			ItemExchangeEventModel ev = m_events[m_eventId];
			foreach (ItemExchangeDetailModel remain in answer.ItemExchangeRemain) { ev.UpdateExchange(remain); }
			foreach (ExchangeEventCell cell in m_eventCells) { cell.Refresh(); }
			foreach (ExchangeMaterialItemCell cell in m_materialCells) { cell.Refresh(); }
			confirmPanel.SetActive(false);
		});
	}
}

public class ItemExchangeGUILoader : PrefabLoader
{
	protected override Object Load()
	{
		return ExtraResourcesLoader.Load("UI/ItemExchange/ItemExchangeGUI");
	}
}
