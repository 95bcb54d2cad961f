/*
 * Builds item models from master data. GetItem first looks up the category's table entry through
 * GetDataEntry, then picks the concrete item class for the same category. A missing entry or an
 * unhandled category logs an error and returns null, so callers must check the result.
 */
using UnityEngine;

namespace Edge.Core.Item
{
    using Edge.Functions.Item;
    /// <summary>
    /// Itemクラスのファクトリクラス。
    /// AbstractItemを継承しているクラスのインスタンスは、Factory経由でのみ取得する。
    /// </summary>

    public static class ItemFactory
    {
        public static AbstractItemModel GetItem(DropCategory equipCategory, int equipId)
        {
            var item = GetDataEntry(equipCategory, equipId);
            // Null here covers both an id absent from its table and a category that GetDataEntry
            // does not handle.
            if (item == null)
            {
                Debug.LogError("MasterData not found. Category = " + (int)equipCategory + ", Id = " + equipId);
                return null;
            }

            switch (equipCategory)
            {
                case DropCategory.Item:
                    return new ItemConsumption(equipId, item);
                case DropCategory.Gear:
                    return new ItemGear(equipId, item);
                case DropCategory.Avatar:
                    return new ItemAvatar(equipId, item);
                // These constructors take only the entry and are not given equipId, because
                // GetDataEntry ignored that id for these categories.
                case DropCategory.Gold:
                    return new ItemGold(item);
                case DropCategory.Gem:
                    return new ItemGem(item);
                case DropCategory.Chest:
                    return new ItemChest(equipId, item);
                case DropCategory.FriendPoint:
                    return new ItemFriendPoint(item);
                case DropCategory.Evolution:
                    return new ItemEvolutionMaterial(equipId, item);
                case DropCategory.GachaTicket:
                    return new ItemGachaTicket(equipId, item);
                case DropCategory.ExchangeMaterial:
                    return new ItemExchangeMaterial(equipId, item);
                // Any category that GetDataEntry does not map already returned null above, so this
                // branch matters only if a category is added to that lookup but not to this
                // switch.
                default:
                    Debug.LogError("Category not found. Category = " + (int)equipCategory + ", Id = " + equipId);
                    return null;
            }
        }

        /// <summary>
        /// Maps each category to its master table and looks the entry up by id. It returns null for
        /// an unlisted category, and otherwise whatever FindEntry gives for that id.
        /// </summary>
        private static DataEntry GetDataEntry(DropCategory equipCategory, int equipId)
        {
            switch (equipCategory)
            {
                case DropCategory.Item:
                case DropCategory.Gold:
                case DropCategory.Gem:
                case DropCategory.FriendPoint:
                    // These categories share one item table: a consumable by its own id, a
                    // currency by an id derived from its category.
                    var itemId = equipCategory == DropCategory.Item ? equipId : ItemData.GetEquipId(equipCategory);
                    return Database.Instance.database.FindEntry("tbl_item", itemId);

                case DropCategory.Gear:
                    return Database.Instance.database.FindEntry("tbl_gear", equipId);
                case DropCategory.Avatar:
                    return Database.Instance.database.FindEntry("tbl_avatar", equipId);
                case DropCategory.Chest:
                    return Database.Instance.database.FindEntry("tbl_chest", equipId);
                case DropCategory.Evolution:
                    return Database.Instance.database.FindEntry("tbl_evolution_item", equipId);
                case DropCategory.GachaTicket:
                    return Database.Instance.database.FindEntry("tbl_ticket", equipId);
                case DropCategory.ExchangeMaterial:
                    return Database.Instance.database.FindEntry("tbl_exchange_item_equip", equipId);
                default:
                    return null;
            }
        }
    }
}
