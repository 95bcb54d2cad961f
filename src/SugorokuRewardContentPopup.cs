/*
 * Shows the details of one board-game reward in a popup. Show wires the close button and then
 * calls SetRewardDetails. That method hides the icon and info objects, switches between the deluxe
 * and normal layouts, and then picks one icon and a "name x count" line from the reward's drop
 * category. For gear rewards, UpdateAvatarPoint swaps the description for the avatar linked to the
 * gear's series.
 */
using UnityEngine;

public class SugorokuRewardContentPopup : PopupGUINode
{
	public GameObject closeButton;

	public UILabel titleLabel;

	public GameObject deluxeContentObj;

	public UILabel contentLabel;

	public UILabel descTitleLabel;

	public UILabel descLabel;

	public GameObject normalContentObj;

	public GameObject itemContentObj;

	public UISprite gemSprite;

	public UISprite goldSprite;

	public UISprite friendPointSprite;

	public UISprite gachaTicketSprite;

	public UITexture avatarTexture;

	public GearCard gearCard;

	public UITexture evolutionMaterial;

	public UISprite chestSprite;

	public GameObject avatarInfoObj;

	public GameObject avatarNoExistInfoObj;

	public UITexture avatarIconTexture;

	public UILabel avatarNameLabel;

	public void Show(RewardModel reward, bool isDeluxe)
	{
		// Assigning onClick instead of adding to it replaces any earlier handler, so repeated Show
		// calls do not stack Hide calls.
		UIEventListener.Get(this.closeButton).onClick = delegate(GameObject go)
		{
			this.Hide();
		};
		this.SetRewardDetails(reward, isDeluxe);
	}

	private void UpdateAvatarPoint(int gearId)
	{
		// SetRewardDetails turns descLabel on before its switch, so this call must come after that
		// reset to keep the description hidden for gear.
		this.descLabel.gameObject.SetActive(false);
		GearData gearData = Database.Instance.getGearData(gearId);
		int gearSeriesAvatarId = Database.Instance.GetGearSeriesAvatarId(gearData.GearSeriesId);
		// An id of zero or less means the gear's series has no linked avatar, so the placeholder
		// object is shown instead.
		if (gearSeriesAvatarId > 0)
		{
			this.avatarNoExistInfoObj.SetActive(false);
			this.avatarInfoObj.SetActive(true);
			AvatarData avatarData = Database.Instance.getAvatarData(gearSeriesAvatarId);
			// The path is built from the id; for example, id 12 loads "Textures/Avatars/12".
			this.avatarIconTexture.mainTexture = ExtraResourcesLoader.Load<UnityEngine.Texture>("Textures/Avatars/" + gearSeriesAvatarId);
			this.avatarNameLabel.text = avatarData.Name;
		}
		else
		{
			this.avatarNoExistInfoObj.SetActive(true);
			this.avatarInfoObj.SetActive(false);
		}
	}

	private void SetRewardDetails(RewardModel reward, bool isDeluxe)
	{
		// Everything is hidden first so that a reused popup shows only the icon this reward's case
		// turns back on.
		this.gemSprite.gameObject.SetActive(false);
		this.goldSprite.gameObject.SetActive(false);
		this.avatarTexture.gameObject.SetActive(false);
		this.gearCard.gameObject.SetActive(false);
		this.evolutionMaterial.gameObject.SetActive(false);
		this.friendPointSprite.gameObject.SetActive(false);
		this.gachaTicketSprite.gameObject.SetActive(false);
		this.chestSprite.gameObject.SetActive(false);
		this.avatarInfoObj.gameObject.SetActive(false);
		this.avatarNoExistInfoObj.SetActive(false);
		this.descLabel.gameObject.SetActive(true);
		this.deluxeContentObj.SetActive(isDeluxe);
		this.normalContentObj.SetActive(!isDeluxe);
		if (isDeluxe)
		{
			// Only the deluxe layout moves the item block to its parent's origin; the normal
			// layout keeps its current position.
			this.itemContentObj.transform.localPosition = UnityEngine.Vector3.zero;
			// The first UILabel under the deluxe object gets the description; if there is none,
			// only descLabel shows it.
			UILabel deluxeLabel = this.deluxeContentObj.GetComponentInChildren<UILabel>();
			if (deluxeLabel != null)
			{
				deluxeLabel.text = reward.Description;
			}
		}
		this.titleLabel.text = Sydaza.Localizer.Instance.Get((!isDeluxe) ? "SUGOROKU_REWARD_AT_TXT" : "SUGOROKU_DELUXE_REWARD_TXT", null);
		string descTitle = "ITEM_ITEM_DETAIL_TXT";
		int equipId = reward.EquipId;
		int equipNum = reward.EquipNum;
		// The reward's integer is cast to DropCategory; a value matching no case leaves the
		// content text empty and no icon visible.
		DropCategory equipCategory = (DropCategory)reward.EquipCategory;
		string text = string.Empty;
		switch (equipCategory)
		{
		case DropCategory.Avatar:
		{
			this.avatarTexture.gameObject.SetActive(true);
			AvatarData avatarData = Database.Instance.getAvatarData(equipId);
			// The texture arrives through a callback, so it may be set after this method has
			// returned.
			avatarData.GetIcon(delegate(UnityEngine.Texture texture)
			{
				this.avatarTexture.mainTexture = texture;
			});
			// The displayed name comes from a second lookup keyed by the first record's AvatarId.
			AvatarData avatarData2 = Database.Instance.getAvatarData(avatarData.AvatarId);
			text = $"{avatarData2.Name} x {equipNum}";
			break;
		}
		case DropCategory.Gem:
			// For example, 50 gems give the gem unit text followed by " x 50".
			text = $"{ItemInfoUI.GetItemUnit(DropCategory.Gem)} x {equipNum}";
			this.gemSprite.gameObject.SetActive(true);
			break;
		case DropCategory.Gold:
			text = $"{ItemInfoUI.GetItemUnit(DropCategory.Gold)} x {equipNum}";
			this.goldSprite.gameObject.SetActive(true);
			break;
		case DropCategory.Gear:
		{
			this.gearCard.gameObject.SetActive(true);
			GearData gearData = Database.Instance.getGearData(equipId);
			this.gearCard.SetGearData(gearData);
			this.UpdateAvatarPoint(equipId);
			text = $"{gearData.Name} x {equipNum}";
			// The heading changes because UpdateAvatarPoint replaced the description with avatar
			// info.
			descTitle = "AVATAR_TARGET_AVATAR_TXT";
			break;
		}
		case DropCategory.Evolution:
		{
			EvolutionItemProperties evolutionItemProperties = Database.Instance.getEvolutionItemProperties(equipId);
			text = $"{evolutionItemProperties.Name} x {equipNum}";
			this.evolutionMaterial.gameObject.SetActive(true);
			this.evolutionMaterial.mainTexture = EvolutionItemProperties.GetIconTexture(equipId);
			break;
		}
		case DropCategory.ExchangeMaterial:
		{
			ExchangeItemEquipProperties exchangeItemEquipProperties = Database.Instance.GetExchangeItemEquipProperties(equipId);
			text = $"{exchangeItemEquipProperties.Name} x {equipNum}";
			this.evolutionMaterial.gameObject.SetActive(true);
			this.evolutionMaterial.mainTexture = ExchangeItemEquipProperties.GetIconTexture(equipId);
			break;
		}
		case DropCategory.FriendPoint:
			text = $"{ItemInfoUI.GetItemUnit(DropCategory.FriendPoint)} x {equipNum}";
			this.friendPointSprite.gameObject.SetActive(true);
			break;
		case DropCategory.GachaTicket:
		{
			// This literal is used when no ticket data is found; in that case the sprite keeps
			// whatever spriteName it already had.
			string name = "ガチャチケット";
			TicketData ticketData = Database.Instance.GetTicketData(equipId);
			if (ticketData != null)
			{
				name = ticketData.Name;
				this.gachaTicketSprite.spriteName = ticketData.SpriteName;
			}
			text = $"{name} x {equipNum}";
			this.gachaTicketSprite.gameObject.SetActive(true);
			break;
		}
		case DropCategory.Chest:
			this.chestSprite.gameObject.SetActive(true);
			// A chest's contents and count are not shown; only a fixed localized text appears.
			text = Sydaza.Localizer.Instance.Get("SUGOROKU_UNKNOWN_CHEST_TXT", null);
			break;
		}
		this.descTitleLabel.text = Sydaza.Localizer.Instance.Get(descTitle, null);
		this.contentLabel.text = text;
		// For gear rewards this text is still written, but descLabel stays hidden.
		this.descLabel.text = reward.Description;
	}
}
