using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The player's data: currencies, avatars with their decks, gears, items and exchange materials, as
/// the API server's answer holds them (Load).
/// </summary>
public class UserData
{
	/// <summary>
	/// The elements of gears and skills; COUNT is the number of elements.
	/// </summary>
	public enum ElementalAttribute
	{
		NONE = 0,
		FIRE,
		WATER,
		WOOD,
		LIGHT,
		DARK,
		COUNT,
	}

	private static UserData instance;

	public static UserData Instance {
		get { return instance ?? (instance = new UserData()); }
	}

	public int Gold;
	public int Gems;
	public int FriendPoints;
	public List<UserAvatar> Avatars = new List<UserAvatar>();
	public UserAvatar CurrentAvatar;
	public List<UserGear> Gears = new List<UserGear>();
	public List<ItemModel> Items = new List<ItemModel>();
	public List<ItemExchangeRemote.UserExchangeMaterial> ExchangeMaterials = new List<ItemExchangeRemote.UserExchangeMaterial>();

	public void Load(UserInfoRemote.UserInfo info)
	{
		Gold = info.Gold;
		Gems = info.Gems;
		FriendPoints = info.FriendPoints;
		Gears = (info.Gears ?? new List<GearModel>()).Select(g => new UserGear(g)).ToList();
		Items = info.Items ?? new List<ItemModel>();
		ExchangeMaterials = info.ExchangeMaterials ?? new List<ItemExchangeRemote.UserExchangeMaterial>();
		var decks = info.Decks ?? new List<UserInfoRemote.Deck>();
		Avatars = (info.Avatars ?? new List<AvatarModel>())
			.Select(a => new UserAvatar(a, decks.Where(d => d.AvatarId == a.AvatarId).Select(d => new UserDeck(d, FindGear)))).ToList();
		CurrentAvatar = Avatars.FirstOrDefault(a => a.Model.AvatarId == info.MainAvatarId) ?? Avatars.FirstOrDefault();
	}

	private UserGear FindGear(int userGearId)
	{
		return Gears.FirstOrDefault(g => g.Model.UserGearId == userGearId);
	}

	/// <summary>How many of an item the player holds: currencies, items, gears or exchange materials.</summary>
	public int CountExchangeItem(DropCategory category, int id)
	{
		switch (category) {
			case DropCategory.Gold: return Gold;
			case DropCategory.Gem: return Gems;
			case DropCategory.FriendPoint: return FriendPoints;
			case DropCategory.Item: return Items.Where(i => i.ItemId == id).Sum(i => i.Num);
			case DropCategory.Gear: return Gears.Count(g => g.Model.GearId == id);
			default: return ExchangeMaterials.Where(m => m.ItemCategory == category && m.ItemId == id).Sum(m => m.ItemNum);
		}
	}
}

/// <summary>An avatar the player has, with its decks by slot.</summary>
public class UserAvatar
{
	public readonly AvatarModel Model;
	public readonly UserDeck[] m_arrayDeck = new UserDeck[(int)BackpackItem.EquipSlotType.ACCESSORY + 1];

	public UserAvatar(AvatarModel model, IEnumerable<UserDeck> decks)
	{
		Model = model;
		foreach (UserDeck deck in decks) { m_arrayDeck[(int)deck.SlotType] = deck; }
	}

	public int GetId() { return Model.AvatarId; }

	public AvatarData Data { get { return Database.Instance.getAvatarData(Model.AvatarId); } }
}

/// <summary>A deck: the main gear and the sub gears in one slot of an avatar.</summary>
public class UserDeck
{
	public readonly BackpackItem.EquipSlotType SlotType;
	public UserGear MainGear;
	public List<UserGear> SubGears;

	public UserDeck(UserInfoRemote.Deck deck, System.Func<int, UserGear> findGear)
	{
		SlotType = (BackpackItem.EquipSlotType)deck.Slot;
		MainGear = findGear(deck.MainUserGearId);
		SubGears = (deck.SubUserGearIds ?? new int[0]).Select(findGear).Where(g => g != null).ToList();
	}
}

/// <summary>A gear the player has, with its master row.</summary>
public class UserGear
{
	public readonly GearModel Model;

	public UserGear(GearModel model)
	{
		Model = model;
	}

	public GearData Data { get { return Database.Instance.getGearData(Model.GearId); } }
}

public class BackpackItem
{
	/// <summary>
	/// The deck slots of an avatar: weapon decks from 0 (main 0, secondary 1; MAINSLOT to SUBSLOT1 are
	/// the weapon slots), the shield deck 3 (WEAPON_END), the accessory 4; NONE is no slot.
	/// </summary>
	public enum EquipSlotType
	{
		NONE = -1,
		WEAPON_START = 0,
		MAINSLOT = 0,
		SECONDARY_WEAPON = 1,
		SUBSLOT1 = 2,
		WEAPON_END = 3,
		ACCESSORY = 4,
	}
}
