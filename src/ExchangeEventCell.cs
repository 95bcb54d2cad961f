/*
 * Builds one exchange event section. It styles the title by whether the event is time-limited,
 * creates one ExchangeItemCell per exchange entry in a grid, and returns the pixel height the
 * section needs. An item click comes back as an index, which is mapped to the event's entry and
 * passed with the event id to DelGearCardCallback. Refresh re-runs each cell's own Setup.
 */
using System;
using UnityEngine;

public class ExchangeEventCell : MonoBehaviour {
	public GameObject eventItemPrefab;
	public UIGrid UIGridExchangeItem;
	public ItemExchangeEventModel m_eventData;
	public int m_eventId;
	public UILabel UILabelEventName;
	public GameObject BackgroundGray;
	public GameObject BackgroundRed;
	public Action<int, ItemExchangeDetailModel> DelGearCardCallback;

	public int TitleHeight = 40;

	public int Setup(int eventId, ItemExchangeEventModel eventData, GameObject panelObj) {
		m_eventId = eventId;
		m_eventData = eventData; 

		// Both From and To must be positive for the limited style. To is divided by 1000 before
		// the Unix-time conversion, and the end time is shown as month/day and 24-hour time, such
		// as 3/7 14:05.
		if (eventData.From > 0 && eventData.To > 0) {
			BackgroundGray.SetActive(false);
			BackgroundRed.SetActive(true);

			DateTime endDateTime = Utility.UnixTimeToUTCNoOffset(eventData.To/1000);
			string fmt = string.Format("{0:M/d HH:mm}", endDateTime);
			UILabelEventName.text = string.Format(Localization.instance.Get("ITEM_EXCHANGE_LIMITED_EVENT_TXT"), eventData.ExchangeEventName, fmt);

		} else {
			BackgroundGray.SetActive(true);
			BackgroundRed.SetActive(false);
			UILabelEventName.text = eventData.ExchangeEventName;
		}
		
		for (int i = 0; i < eventData.EventExchange.Count; i++) {
			var exchangeData = eventData.EventExchange[i];

			var child = NGUITools.AddChild(UIGridExchangeItem.gameObject, eventItemPrefab);
			var eventItemCell = child.GetComponent<ExchangeItemCell>();
			eventItemCell.OnDelegateGearCardClick = DelegateGearCardClick;
			eventItemCell.Setup(exchangeData, i);

			// Clicks on both the item icon and the gear card are also forwarded to panelObj.
			UIForwardEvents events = eventItemCell.GOItem.GetComponent<UIForwardEvents>();
			events.target = panelObj;
			events = eventItemCell.GOGearCard.GetComponent<UIForwardEvents>();
			events.target = panelObj;
		}

		UIGridExchangeItem.repositionNow = true;

		// Six entries per row at 180 pixels each, plus the title. For example, 13 entries give 40
		// + 3 * 180 = 580.
		return TitleHeight + Mathf.CeilToInt(eventData.EventExchange.Count/6f) * 180;
	}

	public void Refresh()
	{
		var eventItems = UIGridExchangeItem.GetComponentsInChildren<ExchangeItemCell>();
		if (eventItems != null)
		{
			foreach (var item in eventItems)
			{
				item.Refresh();
			}
		}
	}

	void Start () {
		
	}
	
	void Update () {
		
	}

	void DelegateGearCardClick(int index) {
		var itemExchangeDetail = m_eventData.EventExchange[index];
		if (DelGearCardCallback != null) {
			DelGearCardCallback(m_eventId, itemExchangeDetail);
		}

	}
}
