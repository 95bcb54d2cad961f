using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sydaza;
using UnityEngine;

/// <summary>
/// The master data: the tables of the downloaded ClientMaster file (a TableBlob of tables, each a
/// TableBlob of rows keyed by id, each row a TableBlob of columns). Rows are turned into their row
/// classes on first use and kept.
/// </summary>
public class Database
{
	private static Database instance;

	public readonly DataStore database;
	private readonly Dictionary<string, object> m_rows = new Dictionary<string, object>();

	private Database(TableBlob tables)
	{
		database = new DataStore(tables);
	}

	/// <summary>The master data read from the downloaded file; empty tables when there is none.</summary>
	public static Database Instance {
		get {
			if (instance == null) {
				string path = ExtraResourcesLoader.GetMasterDataFilePath();
				instance = new Database(File.Exists(path)
					? new TableBlob(File.ReadAllBytes(path), ExtraResourcesLoader.CRYPTO_KEY)
					: new TableBlob());
			}
			return instance;
		}
	}

	/// <summary>Forgets the loaded tables, so that the next Instance reads the file again.</summary>
	public static void Reload()
	{
		instance = null;
	}

	private T Get<T>(string table, int id, Func<DataEntry, T> make) where T : class
	{
		string key = table + "/" + id;
		object row;
		if (!m_rows.TryGetValue(key, out row)) {
			DataEntry entry = database.FindEntry(table, id);
			row = entry == null ? null : make(entry);
			m_rows[key] = row;
		}
		return (T)row;
	}

	public ActiveSkillData getActiveSkillData(int id) { return Get("tbl_active_skill", id, e => new ActiveSkillData(e)); }
	public ActiveSkillTypeData getActiveSkillTypeData(int id) { return Get("tbl_active_skill_type", id, e => new ActiveSkillTypeData(e)); }
	public AvatarGroupData getAvatarGroupData(int id) { return Get("tbl_avatar_group", id, e => new AvatarGroupData(e)); }
	public GearData getGearData(int id) { return Get("tbl_gear", id, e => new GearData(e)); }
	public GearRarityData getGearRarityData(GearData.GearRarity rarity) { return Get("tbl_gear_rarity", (int)rarity, e => new GearRarityData(e)); }
	public MonsterAIParamsData getMonsterAIParamsData(int id) { return Get("tbl_monster_ai_params", id, e => new MonsterAIParamsData(e)); }
	public MonsterClanData getMonsterClanData(int id) { return Get("tbl_monster_clan", id, e => new MonsterClanData(e)); }
	public AvatarData getAvatarData(int id) { return Get("tbl_avatar", id, e => new AvatarData(e)); }
	public ItemData getItemProperties(int id) { return Get("tbl_item", id, e => new ItemData(e)); }
	public EvolutionItemProperties getEvolutionItemProperties(int id) { return Get("tbl_evolution_item", id, e => new EvolutionItemProperties(e)); }
	public ExchangeItemEquipProperties GetExchangeItemEquipProperties(int id) { return Get("tbl_exchange_item_equip", id, e => new ExchangeItemEquipProperties(e)); }
	public TicketData GetTicketData(int id) { return Get("tbl_ticket", id, e => new TicketData(e)); }

	public MonsterData getMonsterData(int id) { return Get("tbl_monster", id, e => new MonsterData(e)); }
	public FieldData GetFieldData(int id) { return Get("tbl_field", id, e => new FieldData(e)); }
	public ChestData GetChestItem(int id) { return Get("tbl_chest", id, e => new ChestData(e)); }

	/// <summary>The avatar a gear series gives points to (0: none).</summary>
	public int GetGearSeriesAvatarId(int gearSeriesId)
	{
		DataEntry row = database.FindEntry("tbl_gear_series", gearSeriesId);
		return row != null ? row.getNumber("AvatarId") : 0;
	}

	/// <summary>The points an avatar needs from its gear series (0: no series gives it points).</summary>
	public int GetGearSeriesAvatarPoint(int avatarId)
	{
		DataEntry row = database.Entries("tbl_gear_series").FirstOrDefault(e => e.getNumber("AvatarId") == avatarId);
		return row != null ? row.getNumber("AvatarPoint") : 0;
	}

	/// <summary>Every avatar's row, by id.</summary>
	public List<DataEntry> GetAllAvatarData(string sortType)
	{
		return database.Entries("tbl_avatar").OrderBy(e => e.getNumber("AvatarId")).ToList();
	}

	/// <summary>The attack row of a base AI monster's action (its multiplier).</summary>
	public MonsterAttackData getMonsterAttackData(int baseAIMonsterId, string name)
	{
		DataEntry entry = database.Entries("tbl_monster_attack")
			.FirstOrDefault(e => e.getNumber("BaseAIMonsterId") == baseAIMonsterId && e.getText("Name") == name);
		return entry == null ? null : new MonsterAttackData(entry);
	}

	/// <summary>The first map row with that MapId.</summary>
	public MapData GetMapData(int mapId)
	{
		DataEntry entry = database.Entries("tbl_map").FirstOrDefault(e => e.getNumber("MapId") == mapId);
		return entry == null ? null : new MapData(entry);
	}

	public MapData GetArenaMapData(int mapId, int blockGroupId)
	{
		DataEntry entry = database.Entries("tbl_map").FirstOrDefault(e => e.getNumber("MapId") == mapId && e.getNumber("BlockGroupId") == blockGroupId);
		return entry == null ? null : new MapData(entry);
	}

	public AvatarGroupLevelData getAvatarGroupLevelData(int group, int level)
	{
		DataEntry entry = database.Entries("tbl_avatar_group_level").FirstOrDefault(e => e.getNumber("AvatarGroupId") == group && e.getNumber("Level") == level);
		return entry == null ? null : new AvatarGroupLevelData(entry);
	}
	public MissionData getMissionData(int id) { return Get("tbl_mission", id, e => new MissionData(e)); }
	public MissionTypeData getMissionTypeData(int type) { return Get("tbl_mission_type", type, e => new MissionTypeData(e)); }

	public PassiveSkillData getPassiveSkillData(int id, int level)
	{
		DataEntry entry = database.Entries("tbl_passive_skill")
			.FirstOrDefault(e => e.getNumber("PassiveId") == id && e.getNumber("Level") == level);
		return entry == null ? null : new PassiveSkillData(entry);
	}

	/// <summary>The action type values of an AI action type ("Values" of its row).</summary>
	public int[] getMonsterActionTypeValues(int actionType)
	{
		DataEntry entry = database.FindEntry("tbl_monster_action_type", actionType);
		return entry == null ? new int[0] : entry.getNumbers("Values");
	}

	/// <summary>The actions of one pattern of an AI action group, and the pattern's rate.</summary>
	public string[] getMonsterActions(int baseAIMonsterId, int group, int pattern, out int rate)
	{
		DataEntry entry = database.Entries("tbl_monster_action").FirstOrDefault(e =>
			e.getNumber("BaseAIMonsterId") == baseAIMonsterId && e.getNumber("ActionGroup") == group && e.getNumber("ActionPattern") == pattern);
		rate = entry == null ? 0 : entry.getNumber("Rate");
		return entry == null ? new string[0] : entry.getText("Actions").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
	}

	/// <summary>The tips that the loading screen shows (display category Startup).</summary>
	public List<TipData> GetLoadingTips()
	{
		HashSet<int> startup = new HashSet<int>(database.Entries("tbl_tip_display")
			.Select(e => new TipDisplayData(e))
			.Where(d => d.categoryId == TipDisplayData.TipCategory.Startup)
			.Select(d => d.tipId));
		return database.Entries("tbl_tip").Where(e => startup.Contains(e.getNumber("TipId"))).Select(e => new TipData(e)).ToList();
	}

	/// <summary>"1,2,3" gives { 1, 2, 3 }.</summary>
	public static int[] ParseNumberList(string text)
	{
		return (text ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s.Trim())).ToArray();
	}

	/// <summary>"1:2,3:4" gives { 1 → 2, 3 → 4 }.</summary>
	public static KeyValuePair<int, int>[] ParsePairNumberList(string text)
	{
		return (text ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
			.Select(pair => pair.Split(':'))
			.Select(p => new KeyValuePair<int, int>(int.Parse(p[0].Trim()), int.Parse(p[1].Trim()))).ToArray();
	}
}

/// <summary>
/// The master tables: a row by table name and id, or all rows of a table.
/// </summary>
public class DataStore
{
	private readonly TableBlob m_tables;

	public DataStore(TableBlob tables)
	{
		m_tables = tables;
	}

	public DataEntry FindEntry(string table, int id)
	{
		TableBlob rows = m_tables[table];
		TableBlob row = rows != null ? rows[id.ToString()] : null;
		return row != null ? new DataEntry(row) : null;
	}

	public IEnumerable<DataEntry> Entries(string table)
	{
		TableBlob rows = m_tables[table];
		if (rows == null) { yield break; }
		foreach (KeyValuePair<uint, VariantValue> pair in rows) {
			TableBlob row = pair.Value;
			if (row != null) { yield return new DataEntry(row); }
		}
	}
}

/// <summary>
/// One master row: its columns as numbers, lists, texts or localised texts (the column holds the
/// text's key). A missing column reads as 0 or "".
/// </summary>
public class DataEntry
{
	private readonly TableBlob m_row;

	public DataEntry(TableBlob row)
	{
		m_row = row;
	}

	private object Value(string column)
	{
		VariantValue value = m_row[column];
		return value != null ? value.Gut : null;
	}

	public int getNumber(string column)
	{
		object value = Value(column);
		return value == null ? 0 : Convert.ToInt32(value);
	}

	public float getFloat(string column)
	{
		object value = Value(column);
		return value == null ? 0f : Convert.ToSingle(value);
	}

	public bool getBool(string column)
	{
		object value = Value(column);
		return value != null && Convert.ToBoolean(value);
	}

	public string getText(string column)
	{
		object value = Value(column);
		return value == null ? string.Empty : value.ToString();
	}

	/// <summary>An int array column, or a "1,2,3" text column.</summary>
	public int[] getNumbers(string column)
	{
		object value = Value(column);
		return value as int[] ?? Database.ParseNumberList(value as string);
	}

	public string getLocalizedText(string column)
	{
		string key = getText(column);
		return Localizer.Instance != null ? Localizer.Instance.Get(key) : key;
	}

	/// <summary>Rows of numbers ("1,2,3;4,5,6"), each given to a new T.</summary>
	public T[] readEmbededObjects<T>(string column) where T : EmbededObject, new()
	{
		return getText(column).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(values => {
			T obj = new T();
			obj.SetIntValues(Database.ParseNumberList(values));
			return obj;
		}).ToArray();
	}
}
