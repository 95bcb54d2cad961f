/*
 * Holds an exchange event with its exchange entries and unique materials. It folds per-user stock
 * counts into those entries, in bulk or one entry at a time.
 */
using System.Collections.Generic;

public class ItemExchangeEventModel {
    public int ExchangeEventId;
    public string ExchangeEventName;
    public long From;
    public long To;

    public List<ItemExchangeDetailModel> EventExchange = new List<ItemExchangeDetailModel>();

    public ItemMaterial[] EventUniqueMaterials = new ItemMaterial[0];

    private string m_eventName = string.Empty;

    /// <summary>
    /// Entries are matched on event id and exchange id. When several records match, the last one
    /// wins. Entries with no record are reset to their full ExchangeNum.
    /// </summary>
    public void MergeUserData(List<ItemExchangeDetailModel> userExchanges) {
        foreach (ItemExchangeDetailModel itemExchange in this.EventExchange) {
            ItemExchangeDetailModel exchangeRecord = null;
            foreach(ItemExchangeDetailModel itemInServer in userExchanges) {
                if (itemExchange.ExchangeEventId == itemInServer.ExchangeEventId
                    && itemExchange.ExchangeId == itemInServer.ExchangeId) {
                    exchangeRecord = itemInServer;
                }
            }
            if (exchangeRecord != null) {
                itemExchange.RemainCount = exchangeRecord.RemainCount;
            } else {
                itemExchange.RemainCount = itemExchange.ExchangeNum;
            }
        }
    }

    /// <summary>
    /// Only RemainCount is copied onto an existing match, and an unknown entry is appended as the
    /// given instance.
    /// </summary>
    public void UpdateExchange(ItemExchangeDetailModel newData) {
        ItemExchangeDetailModel foundExchange = this.EventExchange.Find(e => e.ExchangeId == newData.ExchangeId && e.ExchangeEventId == newData.ExchangeEventId);

        if (foundExchange != null) {
            foundExchange.RemainCount = newData.RemainCount;
        }
        else {
            this.EventExchange.Add(newData);
        }
    }

    /// <summary>
    /// The class does not override Equals, so this removes only the same instance.
    /// </summary>
    public bool RemoveExchange(ItemExchangeDetailModel removedData) {
        return this.EventExchange.Remove(removedData);
    }
}
