using Edge.Core.Item;
using UnityEngine;

/// <summary>
/// A reward slot: paints its icon for a drop category and id through CommonItems; for the
/// categories CommonItems leaves blank (Item, Avatar, Chest) the icon takes the item's image path.
/// </summary>
public class ItemInfoUI : MonoBehaviour
{
	private AbstractItemModel m_item;

	public void ShowIcon(DropCategory cat, int id)
	{
		CommonItems commonItems = GetComponent<CommonItems>();
		if (commonItems == null) commonItems = gameObject.AddComponent<CommonItems>();
		commonItems.ShowItemIcon((int)cat, id, gameObject);

		m_item = ItemFactory.GetItem(cat, id);
		if (m_item != null && (cat == DropCategory.Item || cat == DropCategory.Avatar || cat == DropCategory.Chest))
		{
			GameObject icon = transform.Find("Item/Icon").gameObject;
			icon.SetActive(true);
			icon.GetComponent<UISprite>().spriteName = m_item.ImageSpriteInfo.Path;
		}
	}

	/// <summary>The name of the item shown, empty when none is.</summary>
	public string GetItemUnit()
	{
		return m_item != null ? m_item.Name : string.Empty;
	}

	/// <summary>The name of a currency (a category whose items have no id).</summary>
	public static string GetItemUnit(DropCategory category)
	{
		AbstractItemModel item = ItemFactory.GetItem(category, 0);
		return item != null ? item.Name : string.Empty;
	}
}
