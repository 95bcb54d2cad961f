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

	public enum StorageType
	{
		GearBox,
	}

	/// <summary>How a synced model meets the one held: its values copied into it, or it replaced.</summary>
	public enum SyncDataType
	{
		KeepInstance,
		Overwrite,
	}

	private static UserData instance;

	public static UserData Instance {
		get { return instance ?? (instance = new UserData()); }
	}

	public int Gold;
	public int Gems;
	public int FriendPoint;
	public UserInfoRemote.UserInfo Model = new UserInfoRemote.UserInfo { Avatar = new List<AvatarModel>(), HomeInfo = new HomeInfo() };
	public List<UserAvatar> Avatars = new List<UserAvatar>();
	public UserAvatar CurrentAvatar;
	public List<UserGear> Gears = new List<UserGear>();
	public List<ItemModel> Items = new List<ItemModel>();
	public List<ItemExchangeRemote.UserExchangeMaterial> ExchangeMaterials = new List<ItemExchangeRemote.UserExchangeMaterial>();
	public List<EvolutionItemModel> EvolutionItems = new List<EvolutionItemModel>();
	public List<object> Monsters = new List<object>();
	public object AvatarMasterBonus;

	public void Load(UserInfoRemote.UserInfo info)
	{
		Gold = info.Gold;
		Gems = info.Gems;
		FriendPoint = info.FriendPoints;
		Model = info;
		info.Avatar = info.Avatar ?? new List<AvatarModel>();
		info.HomeInfo = info.HomeInfo ?? new HomeInfo();
		EvolutionItems = info.EvolutionItems ?? new List<EvolutionItemModel>();
		Gears = (info.Gears ?? new List<GearModel>()).Select(g => new UserGear(g)).ToList();
		Items = info.Items ?? new List<ItemModel>();
		ExchangeMaterials = info.ExchangeMaterials ?? new List<ItemExchangeRemote.UserExchangeMaterial>();
		var decks = info.Decks ?? new List<UserInfoRemote.Deck>();
		Avatars = info.Avatar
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
			case DropCategory.FriendPoint: return FriendPoint;
			case DropCategory.Item: return Items.Where(i => i.ItemId == id).Sum(i => i.Num);
			case DropCategory.Gear: return Gears.Count(g => g.Model.GearId == id);
			default: return ExchangeMaterials.Where(m => m.ItemCategory == category && m.ItemId == id).Sum(m => m.ItemNum);
		}
	}

	public int GetGearNum() { return Gears.Count; }

	public int GetItemNum(int itemId) { return CountExchangeItem(DropCategory.Item, itemId); }

	public int GetStorageLimitation(StorageType type) { return Model.MaxGearBoxNum; }

	/// <summary>The most of an item the player may hold; no limit when the data names none.</summary>
	public int GetStorageLimitation(int itemId)
	{
		int limit;
		return Model.ItemLimits != null && Model.ItemLimits.TryGetValue(itemId, out limit) ? limit : int.MaxValue;
	}

	public void SyncGold(int total) { Gold = total; }

	public void SyncGem(int total) { Gems = total; }

	/// <summary>The items' new counts, as the server holds them.</summary>
	public void SyncUserItem(List<ItemModel> items)
	{
		foreach (ItemModel item in items ?? new List<ItemModel>())
		{
			ItemModel held = Items.FirstOrDefault(i => i.ItemId == item.ItemId);
			if (held != null) held.Num = item.Num; else Items.Add(item);
		}
	}

	public void SyncEvolutionItems(List<EvolutionItemModel> items)
	{
		foreach (EvolutionItemModel item in items ?? new List<EvolutionItemModel>())
		{
			EvolutionItemModel held = EvolutionItems.FirstOrDefault(i => i.EvolutionItemId == item.EvolutionItemId);
			if (held != null) held.Num = item.Num; else EvolutionItems.Add(item);
		}
	}

	public void SyncExchangeMaterials(List<ItemExchangeRemote.UserExchangeMaterial> materials)
	{
		foreach (var material in materials ?? new List<ItemExchangeRemote.UserExchangeMaterial>())
		{
			var held = ExchangeMaterials.FirstOrDefault(m => m.ItemCategory == material.ItemCategory && m.ItemId == material.ItemId);
			if (held != null) held.ItemNum = material.ItemNum; else ExchangeMaterials.Add(material);
		}
	}

	/// <summary>Monsters obtained are added to those held.</summary>
	public void SyncMonsters(List<object> monsters)
	{
		if (monsters != null) Monsters.AddRange(monsters);
	}

	public void SyncMasterBonus(object bonus)
	{
		if (bonus != null) AvatarMasterBonus = bonus;
	}

	/// <summary>Avatars held get the new values (copied in, or the model replaced); new ones join Model.Avatar and Avatars.</summary>
	public void SyncAvatars(List<AvatarModel> avatars, SyncDataType type)
	{
		foreach (AvatarModel avatar in avatars ?? new List<AvatarModel>())
		{
			int index = Model.Avatar.FindIndex(a => a.AvatarId == avatar.AvatarId);
			int userIndex = Avatars.FindIndex(a => a.Model.AvatarId == avatar.AvatarId);
			if (index >= 0 && type == SyncDataType.KeepInstance)
			{
				CopyFields(avatar, Model.Avatar[index]);
				continue;
			}
			if (index >= 0) Model.Avatar[index] = avatar; else Model.Avatar.Add(avatar);
			UserAvatar user = new UserAvatar(avatar, userIndex >= 0 ? Avatars[userIndex].m_arrayDeck.Where(d => d != null) : new UserDeck[0]);
			if (userIndex < 0) { Avatars.Add(user); continue; }
			if (CurrentAvatar == Avatars[userIndex]) CurrentAvatar = user;
			Avatars[userIndex] = user;
		}
	}

	/// <summary>A gear held gets the new values (copied in, or replaced); a new one is added when addNew is set.</summary>
	public void SyncGear(GearModel gear, SyncDataType type, bool addNew)
	{
		int index = Gears.FindIndex(g => g.Model.UserGearId == gear.UserGearId);
		if (index < 0) { if (addNew) Gears.Add(new UserGear(gear)); }
		else if (type == SyncDataType.KeepInstance) CopyFields(gear, Gears[index].Model);
		else Gears[index] = new UserGear(gear);
	}

	public void SyncGears(List<GearModel> gears)
	{
		foreach (GearModel gear in gears ?? new List<GearModel>()) SyncGear(gear, SyncDataType.Overwrite, true);
	}

	static void CopyFields<T>(T from, T to)
	{
		foreach (var field in typeof(T).GetFields()) field.SetValue(to, field.GetValue(from));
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
