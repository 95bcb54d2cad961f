/*
 * Displays one exchange entry: the remaining-count label, an icon chosen by the reward's drop
 * category, and overlays for stock and materials. Setup keeps the entry and its index so Refresh
 * can redraw from the same data. The stored index is also what a click on either the item icon or
 * the gear card reports through OnDelegateGearCardClick. The index stays -1 until Setup runs.
 */
using System;
using UnityEngine;

public class ExchangeItemCell : MonoBehaviour {
	public GameObject GOIconLimitTime;
	public GameObject GOOverlayMaterial;
	public GameObject GOOverlayOutOfStock;
	public GameObject GOOverlayStockCount;
	public GameObject GOOverlayUnavailable;
	public GearCard GOGearCard;
	public UILabel UILabelLimitCount;
	public UILabel UILabelExchangeNum;
	public UILabel UILabelStockCount;
	public GameObject GOItem;
	public UISprite UISpriteIcon;
	public UITexture UITextureIcon;
	public UISprite UISPriteIconBackground;
	private ItemExchangeDetailModel m_exchangeData;
	private int m_index = -1;

	public Action<int> OnDelegateGearCardClick;

	void Start () {
		// Both click targets share one handler, so the owner learns only the index, not which
		// visual was pressed.
		UIEventListener.Get(GOGearCard.gameObject).onClick = OnGearCardClick;
		UIEventListener.Get(GOItem).onClick = OnGearCardClick;
	}

	void Update () {
		
	}

	void OnGearCardClick(GameObject button) {
		if (OnDelegateGearCardClick != null) {
			OnDelegateGearCardClick(m_index);
		}
	}

	/// <summary>
	/// Redraws from the stored entry, so it needs a prior Setup call.
	/// </summary>
	public void Refresh() {
		Setup(m_exchangeData, m_index);
	}

	public void Setup (ItemExchangeDetailModel exchangeData, int index) {
		m_index = index;
		m_exchangeData = exchangeData;

		// An ExchangeNum of zero means no limit. Otherwise the remaining count is shown, and the
		// colour code passed as the first format argument is dc0000 when none remain and ffffff
		// otherwise.
		if (m_exchangeData.ExchangeNum == 0) {
			UILabelExchangeNum.text = Localization.instance.Get("ITEM_EXCHANGE_UNLIMITED_TXT");

		} else {
			string fontColor = "ffffff";
			if (m_exchangeData.RemainCount == 0) {
				fontColor = "dc0000";
			}
			UILabelExchangeNum.text = string.Format(Localization.instance.Get("ITEM_EXCHANGE_REMAINING_ITEMS_TXT"), fontColor,m_exchangeData.RemainCount);
		}

		// The card texture is hidden up front and turned on again only in the Gear case, so a
		// reused cell does not keep a previous card image.
		GOGearCard.cardTexture.gameObject.SetActive(false);
		switch (exchangeData.Reward.EquipCategory) {
		case DropCategory.Gem:
			GOGearCard.gameObject.SetActive(false);
			GOItem.gameObject.SetActive(true);
			UITextureIcon.gameObject.SetActive(false);
			UISpriteIcon.gameObject.SetActive(true);
			UISpriteIcon.spriteName = "gem_2";
			UISpriteIcon.MakePixelPerfect();
			GUIHelper.MakeWidgetFitFrame(UISpriteIcon, UISPriteIconBackground, 0.8f);
			break;

		case DropCategory.Gold:
			GOGearCard.gameObject.SetActive(false);
			GOItem.gameObject.SetActive(true);
			UITextureIcon.gameObject.SetActive(false);
			UISpriteIcon.gameObject.SetActive(true);
			UISpriteIcon.spriteName = "gold_1";
			UISpriteIcon.MakePixelPerfect();
			GUIHelper.MakeWidgetFitFrame(UISpriteIcon, UISPriteIconBackground, 0.8f);
			break;

		case DropCategory.FriendPoint:
			GOGearCard.gameObject.SetActive(false);
			GOItem.gameObject.SetActive(true);
			UITextureIcon.gameObject.SetActive(false);
			UISpriteIcon.gameObject.SetActive(true);
			UISpriteIcon.spriteName = "Icon_Smile";
			UISpriteIcon.MakePixelPerfect();
			GUIHelper.MakeWidgetFitFrame(UISpriteIcon, UISPriteIconBackground, 0.8f);
			break;

		case DropCategory.Evolution: 
			GOGearCard.gameObject.SetActive(false);
			GOItem.gameObject.SetActive(true);
			UITextureIcon.gameObject.SetActive(true);
			UISpriteIcon.gameObject.SetActive(false);
			UITextureIcon.mainTexture = EvolutionItemProperties.GetIconTexture(exchangeData.Reward.EquipId);
			UITextureIcon.MakePixelPerfect();
			GUIHelper.MakeWidgetFitFrame(UITextureIcon, UISPriteIconBackground,0.9f);
			break;

		case DropCategory.ExchangeMaterial:
			GOGearCard.gameObject.SetActive(false);
			GOItem.gameObject.SetActive(true);
			UITextureIcon.gameObject.SetActive(true);
			UISpriteIcon.gameObject.SetActive(false);
			UITextureIcon.mainTexture = ExchangeItemEquipProperties.GetIconTexture(exchangeData.Reward.EquipId);
			UITextureIcon.MakePixelPerfect();
			GUIHelper.MakeWidgetFitFrame(UITextureIcon, UISPriteIconBackground,0.9f);
			break;

		case DropCategory.GachaTicket:
			// When no ticket data is found, widget visibility is left as it was.
			var ticketData = Database.Instance.GetTicketData(exchangeData.Reward.EquipId);
			if (ticketData != null) {
				GOGearCard.gameObject.SetActive(false);
				GOItem.gameObject.SetActive(true);
				UITextureIcon.gameObject.SetActive(false);
				UISpriteIcon.gameObject.SetActive(true);
				UISpriteIcon.spriteName = ticketData.SpriteName;
				UISpriteIcon.MakePixelPerfect();
				GUIHelper.MakeWidgetFitFrame(UISpriteIcon, UISPriteIconBackground, 0.75f);
			}
			break;

		case DropCategory.Gear:
			GOItem.gameObject.SetActive(false);
			GOGearCard.gameObject.SetActive(true);
			GearData gearData = Database.Instance.getGearData(exchangeData.Reward.EquipId); 
			GOGearCard.cardTexture.gameObject.SetActive(true);
			GOGearCard.SetGearData(gearData);
			break;

		default:
			break;
		}

		// All three overlays are cleared first, and then at most one is shown. Out of stock takes
		// precedence over missing materials.
		bool IsShown = false;

		GOOverlayOutOfStock.SetActive(false);
		GOOverlayStockCount.SetActive(false);
		GOOverlayMaterial.SetActive(false);

		if (exchangeData.IsOutOfStock) {
			// A ResetCycle of zero shows the plain out-of-stock overlay. Any other value shows the
			// stock balloon filled with the entry's time-left string.
			if (exchangeData.ResetCycle == 0) {
				GOOverlayOutOfStock.SetActive(true);
				IsShown = true;
			} else {
				GOOverlayStockCount.SetActive(true);
				UILabelStockCount.text = string.Format(Localization.instance.Get("ITEM_EXCHANGE_ARRIVE_WITHIN_2_BALLOON"), exchangeData.GetTimeLeftString());
				IsShown = true;
			}
		} 

		// The materials overlay appears only when no stock overlay was shown and materials are
		// short.
		if (!IsShown && exchangeData.IsNotEnoughMaterials) {
			GOOverlayMaterial.SetActive(true);
		}
	}


}
