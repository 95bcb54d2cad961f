/*
 * Builds the grid of materials needed for an exchange, with one tile per material cloned from
 * GOPossession. Each tile shows an icon chosen by drop category and the user's owned count. Setup
 * returns the section's pixel height, and Refresh updates the owned counts in place by pairing
 * grid children with the stored materials in order. Clicking a tile's frame opens the item details
 * popup for that tile's item.
 */
using System;
using System.Linq;
using Edge.Core.Item;
using UnityEngine;

public class ExchangeMaterialItemCell : MonoBehaviour {
	public UILabel UILabelExchangeName;
	public UIGrid UIGridItem;
	public GameObject GOPossession;
	public Action<int, ItemExchangeDetailModel> DelGearCardCallback;

	ItemMaterial[] m_detail;
	int m_eventId;
	public int TitleHeight = 40;

	void Start () {
		
	}
	
	void Update () {
		
	}

	public int Setup(int eventId, ItemMaterial[] materials, string exchangeName, GameObject panelObj) {
		m_eventId = eventId;
		m_detail = materials;

		// A null or empty list hides the whole section but still returns TitleHeight, so the
		// caller reserves the title's height.
		if (materials == null || !materials.Any()) {
			gameObject.SetActive(false);
			return TitleHeight;
		}

		// exchangeName is a localisation key, not display text.
		UILabelExchangeName.text = Localization.instance.Get(exchangeName);

		UIGridItem.repositionNow = true;
		foreach (var material in materials) {
			GameObject child = AddItem(material);
			UIForwardEvents events = child.GetComponent<UIForwardEvents>();
			events.target = panelObj;

		}
		// Three tiles per row at 100 pixels each, plus the title. For example, 4 materials give 40
		// + 2 * 100 = 240.
		return TitleHeight + Mathf.CeilToInt(materials.Count()/3f) * 100;
	}

	public void Refresh() {
		if (m_detail != null) {
			int index = 0;
			// Children are matched to materials by position, which relies on the tiles having been
			// added in the same order as m_detail. Children past the end of the list are skipped.
			foreach (Transform child in UIGridItem.transform) {
				if (index >= m_detail.Count()) break;
				ItemMaterial material = m_detail[index];

				ExchangeMaterialItemPossession itemPossession = child.GetComponent<ExchangeMaterialItemPossession>();
				if (child != null) {
					itemPossession.UILabelPossessionNum.text = UserData.Instance.CountExchangeItem(material.EquipCategory, material.EquipId).ToString();
				}

				index++;
			}
		}
	} 

	public GameObject AddItem (ItemMaterial material) 
	{
		GameObject tile = NGUITools.AddChild(UIGridItem.gameObject, GOPossession);
		tile.name = material.EquipCategory + "_" + material.EquipId;
		tile.SetActive(true);

		ExchangeMaterialItemPossession itemPossession = tile.GetComponent<ExchangeMaterialItemPossession>();

		// All three visuals start hidden, and the switch turns on the one that matches the
		// category. An unhandled category leaves the tile with no icon.
		itemPossession.UISpriteIcon.gameObject.SetActive(false);
		itemPossession.GearCard.gameObject.SetActive(false);
		itemPossession.UITextureEvolution.gameObject.SetActive(false);

		// The item model stored here is what OnClickMaterial later passes to the details popup.
		itemPossession.Item = ItemFactory.GetItem(material.EquipCategory, material.EquipId);
		UIEventListener.Get(itemPossession.ImageItemFrame).onClick = OnClickMaterial;

		itemPossession.UILabelPossessionNum.text = UserData.Instance.CountExchangeItem(material.EquipCategory, material.EquipId).ToString();

		switch (material.EquipCategory) {
		case DropCategory.Gem:
			itemPossession.UISpriteIcon.gameObject.SetActive(true);
			itemPossession.UISpriteIcon.spriteName = "gem_2";
			itemPossession.UISpriteIcon.MakePixelPerfect();
			GUIHelper.MakeWidgetFitFrame(itemPossession.UISpriteIcon, itemPossession.UISpriteBg, 0.5f);
			break;
		case DropCategory.Gold:
			itemPossession.UISpriteIcon.gameObject.SetActive(true);
			itemPossession.UISpriteIcon.spriteName = "gold_1";
			itemPossession.UISpriteIcon.MakePixelPerfect();
			GUIHelper.MakeWidgetFitFrame(itemPossession.UISpriteIcon, itemPossession.UISpriteBg, 0.5f);
			break;
		case DropCategory.Gear:
			itemPossession.GearCard.gameObject.SetActive(true);
			GearData gearData = Database.Instance.getGearData(material.EquipId); 
			itemPossession.GearCard.SetGearData(gearData);
			itemPossession.GearCard.cardTexture.MakePixelPerfect();
			break;
		case DropCategory.FriendPoint:
			itemPossession.UISpriteIcon.gameObject.SetActive(true);
			itemPossession.UISpriteIcon.spriteName = "Icon_Smile";
			itemPossession.UISpriteIcon.MakePixelPerfect();
			GUIHelper.MakeWidgetFitFrame(itemPossession.UISpriteIcon, itemPossession.UISpriteBg, 0.5f);
			break;
		case DropCategory.Evolution:
			itemPossession.UITextureEvolution.gameObject.SetActive(true);
			itemPossession.UITextureEvolution.mainTexture = EvolutionItemProperties.GetIconTexture(material.EquipId);
			GUIHelper.MakeWidgetFitFrame(itemPossession.UITextureEvolution, itemPossession.UISpriteBg, 0.75f);
			break;
		case DropCategory.ExchangeMaterial:
			itemPossession.UITextureEvolution.gameObject.SetActive(true);
			itemPossession.UITextureEvolution.mainTexture = ExchangeItemEquipProperties.GetIconTexture(material.EquipId);
			itemPossession.UITextureEvolution.MakePixelPerfect();
			GUIHelper.MakeWidgetFitFrame(itemPossession.UITextureEvolution, itemPossession.UISpriteBg, 0.6f);
			break;
		default:
			itemPossession.UISpriteIcon.gameObject.SetActive(false);

			break;
		}

		return tile;
	}

	void OnClickMaterial(GameObject imageItemFrame) {

		// The click arrives on the frame, so the tile component is looked up from its parents. A
		// tile with no item opens nothing.
		ExchangeMaterialItemPossession itemPossession = imageItemFrame.GetComponentInParent<ExchangeMaterialItemPossession>();
		if (itemPossession == null || itemPossession.Item == null) {
			return;
		}
		ItemDetailsPopup.Show(itemPossession.Item);
	}
}
