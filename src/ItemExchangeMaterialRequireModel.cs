/*
 * Describes one material an exchange needs and checks it against the user's holdings. Those
 * holdings are queried from UserData on every read, not cached.
 */
using UnityEngine;

public class ItemExchangeMaterialRequireModel {
    public int ExchangeItemId;
    public DropCategory NeedItemEquipCategory;
    public int NeedItemEquipId;
    public int NeedItemNum;

    public int EquipCurrentNum {
        get {
            return UserData.Instance.CountExchangeItem(this.NeedItemEquipCategory, this.NeedItemEquipId);
        }
    }

    public bool IsEnoughResource {
        get {
            return this.EquipCurrentNum >= this.NeedItemNum;
        }
    }
}
