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
	public UserBackPack BackPack = new UserBackPack();

	/// <summary>Raised with the user gear ids of gears that leave the player.</summary>
	public event System.Action<List<int>> GearsRemoved;

	/// <summary>The decks the current avatar carries, and which weapon deck is in hand.</summary>
	public class UserBackPack
	{
		public UserDeck[] m_equippedItems = new UserDeck[(int)BackpackItem.EquipSlotType.ACCESSORY + 1];
		public int ActiveWeaponIndex;

		public void SetActiveWeaponIndex(int index) { ActiveWeaponIndex = index; }
	}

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
		if (CurrentAvatar != null) { BackPack.m_equippedItems = CurrentAvatar.m_arrayDeck.ToArray(); }
	}

	public List<UserAvatar> GetAvatars() { return new List<UserAvatar>(Avatars); }

	public UserAvatar GetAvatar() { return CurrentAvatar; }

	public void SetAvatar(UserAvatar avatar)
	{
		CurrentAvatar = avatar;
		Model.MainAvatarId = avatar.GetId();
	}

	/// <summary>The current avatar's HP and SP at its level (its group's level row), and what it has now.</summary>
	public int MaxHP { get { AvatarGroupLevelData row = CurrentLevelRow(); return row != null ? row.MaxHp : 0; } }
	public int MaxSP { get { AvatarGroupLevelData row = CurrentLevelRow(); return row != null ? row.MaxSp : 0; } }
	public int CurrentHP;
	public int CurrentSP;

	AvatarGroupLevelData CurrentLevelRow()
	{
		return CurrentAvatar == null ? null : Database.Instance.getAvatarGroupLevelData(CurrentAvatar.Data.GroupData.AvatarGroupId, CurrentAvatar.Level);
	}

	public void SyncCurrentHPSP(int hp, int sp)
	{
		CurrentHP = hp;
		CurrentSP = sp;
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
	/// <summary>The avatar bar's orders, in the order of the sort popup's buttons.</summary>
	public enum EAvatarOrderSort
	{
		LEVEL = 0,
		RANK,
		AVATAR_ID,
	}

	public readonly AvatarModel Model;
	public readonly List<UserDeck> m_arrayDeck = new List<UserDeck>(new UserDeck[(int)BackpackItem.EquipSlotType.ACCESSORY + 1]);

	public UserAvatar(AvatarModel model, IEnumerable<UserDeck> decks)
	{
		Model = model;
		foreach (UserDeck deck in decks) { m_arrayDeck[(int)deck.SlotType] = deck; }
	}

	public int GetId() { return Model.AvatarId; }

	public AvatarData Data { get { return Database.Instance.getAvatarData(Model.AvatarId); } }

	public List<UserDeck> AvatarDecks { get { return m_arrayDeck; } }

	public int Level { get { return Model.Level; } }

	public int MaxLevel { get { return Data.GroupData.MaxLevel; } }

	public AvatarData.AvatarType AvatarType { get { return Data.GroupData.Type; } }

	public void GetIconTexture(System.Action<UnityEngine.Texture> cb) { Data.GetIcon(cb); }
}

/// <summary>
/// A deck: AllGears holds the main gear at 0 and the sub gears at 1 to 4 (null where empty).
/// </summary>
public class UserDeck
{
	public const int GEAR_NUM = 5;

	public BackpackItem.EquipSlotType SlotType;
	public int DeckId;
	public List<UserGear> AllGears = new List<UserGear>(new UserGear[GEAR_NUM]);

	public UserDeck() {}

	public UserDeck(UserInfoRemote.Deck deck, System.Func<int, UserGear> findGear)
	{
		SlotType = (BackpackItem.EquipSlotType)deck.Slot;
		DeckId = GetDeckIdFromSlotType(SlotType);
		AllGears[0] = findGear(deck.MainUserGearId);
		int[] subs = deck.SubUserGearIds ?? new int[0];
		for (int i = 0; i < subs.Length && i + 1 < GEAR_NUM; i++) { AllGears[i + 1] = findGear(subs[i]); }
	}

	/// <summary>A copy holding the same gears; findGear, when given, looks each gear up again by its user gear id.</summary>
	public UserDeck(UserDeck deck, System.Func<int, UserGear> findGear = null)
	{
		SlotType = deck.SlotType;
		DeckId = deck.DeckId;
		AllGears = deck.AllGears.Select(g => g == null || findGear == null ? g : findGear(g.UserGearId)).ToList();
		UpdateProperties();
	}

	public static int GetDeckIdFromSlotType(BackpackItem.EquipSlotType slotType) { return (int)slotType + 1; }

	public UserGear MainGear { get { return AllGears.Count > 0 ? AllGears[0] : null; } }

	public List<UserGear> SubGears { get { return AllGears.Skip(1).Where(g => g != null).ToList(); } }

	public List<UserGear> Gears { get { return AllGears.Where(g => g != null).ToList(); } }

	public void SetGear(int index, UserGear gear, bool updateProperties)
	{
		UpdateProperties();
		AllGears[index] = gear;
		if (updateProperties) { UpdateProperties(); }
	}

	/// <summary>Keeps the five places after AllGears was edited in place.</summary>
	public void UpdateProperties()
	{
		while (AllGears.Count < GEAR_NUM) { AllGears.Add(null); }
	}

	public int Cost { get { return Gears.Sum(g => g.Data.Cost); } }

	public int CostLimit { get { return UserData.Instance.Model.CostLimit; } }

	public int GetProperty(GearData.PropertyType type) { return Gears.Sum(g => g.GetProperty(type)); }

	public float GetScoreAddRate() { return Gears.Sum(g => g.GetScoreAddRate()); }

	public float GetAttributeAddRate() { return MainGear != null ? MainGear.Data.GetAttributeAddRate() : 0f; }

	/// <summary>The gear type this deck's gears have: weapons in the weapon decks, shields in the shield deck.</summary>
	public int GearType
	{
		get {
			if (SlotType == BackpackItem.EquipSlotType.ACCESSORY) return (int)GearData.Type.ACCESSORY;
			return SlotType < BackpackItem.EquipSlotType.WEAPON_END ? (int)GearData.Type.WEAPON : (int)GearData.Type.SHIELD;
		}
	}

	/// <summary>
	/// Fills the sub places with this deck's subs and the gears of its type that no deck of the current
	/// avatar holds, best first (the default sort order), each while the deck's cost stays within the limit.
	/// </summary>
	public void AutoFormation()
	{
		UpdateProperties();
		List<UserGear> held = UserData.Instance.CurrentAvatar.m_arrayDeck.Where(d => d != null).SelectMany(d => d.Gears).ToList();
		List<UserGear> candidates = SubGears.Concat(UserData.Instance.Gears.Where(g => !held.Contains(g) && !AllGears.Contains(g)
			&& g.GetProperty(GearData.PropertyType.TYPE) == GearType)).ToList();
		candidates.Sort(CompareByDefaultOrder);
		for (int i = 1; i < GEAR_NUM; i++) { AllGears[i] = null; }
		int index = 1;
		foreach (UserGear gear in candidates)
		{
			if (index >= GEAR_NUM) break;
			if (Cost + gear.Data.Cost > CostLimit) continue;
			AllGears[index++] = gear;
		}
	}

	static readonly SortGearType[] DEFAULT_ORDER = { SortGearType.SORT_RARITY, SortGearType.SORT_GEAR_ID, SortGearType.SORT_COST, SortGearType.SORT_ATTACK,
		SortGearType.SORT_DEFENSE, SortGearType.SORT_SCORE, SortGearType.SORT_NEWEST, SortGearType.SORT_USER_GEAR_ID };

	static int CompareByDefaultOrder(UserGear g1, UserGear g2)
	{
		foreach (SortGearType type in DEFAULT_ORDER)
		{
			int compare = g2.GetGearProperty(type).CompareTo(g1.GetGearProperty(type));
			if (compare != 0) return compare;
		}
		return 0;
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

	public int UserGearId { get { return Model.UserGearId; } }

	public int GetId() { return Model.GearId; }

	public int Level { get { return Model.Level; } }

	public int GetMaxLevel() { return Data.MaxLevel; }

	public List<GearPassiveSkillModel> PassiveSkills { get { return new List<GearPassiveSkillModel>(Model.PassiveSkills ?? new GearPassiveSkillModel[0]); } }

	public int GetProperty(GearData.PropertyType type) { return Data.GetProperty(type); }

	public float GetScoreAddRate() { return Data.ScoreAddRate; }

	/// <summary>The value a gear list sorts by (score in thousandths).</summary>
	public int GetGearProperty(SortGearType type)
	{
		switch (type) {
			case SortGearType.SORT_RARITY: return GetProperty(GearData.PropertyType.RARITY);
			case SortGearType.SORT_GEAR_ID: return GetId();
			case SortGearType.SORT_COST: return GetProperty(GearData.PropertyType.COST);
			case SortGearType.SORT_ATTACK: return GetProperty(GearData.PropertyType.ATTACK);
			case SortGearType.SORT_DEFENSE: return GetProperty(GearData.PropertyType.DEFENSE);
			case SortGearType.SORT_SCORE: return (int)System.Math.Round(GetScoreAddRate() * 1000f);
			case SortGearType.SORT_NEWEST: return (int)(Model.AddTime / 1000);
			default: return UserGearId;
		}
	}

	/// <summary>An evolution row starts from this gear.</summary>
	public bool IsPossibleEvolve()
	{
		return Database.Instance.database.Entries("tbl_gear_evolution").Any(e => e.getNumber("baseGearId") == Model.GearId);
	}

	public bool IsPossibleEnhance() { return Level < GetMaxLevel(); }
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
