/*
 * Turns one gear row into read-only stats, resolving rarity, passive skills and the special skill
 * through the database, and builds four resource paths from the gear id. Queries map the category
 * to a broader gear type or return a chosen stat as an integer. The icon sprite name is built from
 * attribute, rarity and category on first use and then cached. The asset loaders fetch the prefab,
 * the big prefab, the card texture or the gear texture and pass the result, or null, to a
 * callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GearDataテーブルから持ってきたデータを簡単に取得できるように整形するクラス
/// </summary>
public class GearData 
{
	public readonly int Id; //通し番号
	public readonly int NameId; //アニメ別ID
	public readonly string Name;
	public readonly string Description;
	public readonly GearRarityData RarityData; //装備レアリティ
	public readonly GearCategory Category; //装備区分

	/// <summary>
	/// 属性
	/// </summary>
	public readonly UserData.ElementalAttribute Attribute;

	// 装備が持つパッシブスキル
	public readonly PassiveSkillData[] PassiveSkills;

	// 装備が持つ属性攻撃スキル
	public readonly ActiveSkillData SpecialSkill;

	// 装備の通常攻撃力
	public readonly int Attack;

	// 装備の防御力
	public readonly int Defense;

	// 装備のスタン量
	public readonly int StunAmount;

	public readonly int DamageReductionPct;
	public readonly int DamageLimit;

	public readonly int[] MaxAttack;
	public readonly int[] MaxDefense;

	// レベルMAX値
	public readonly int MaxLevel;
	public readonly int GearSeriesId;

	public readonly int AvatarPoint;

	public readonly float ScoreAddRate;

	public readonly int Cost;

	public readonly int MaxLimitExpansion;

	public readonly int SellPrice;

	public GearData(DataEntry entry)
	{
		this.Id = entry.getNumber("GearId");
		this.NameId = entry.getNumber("GearNameId");
		this.Name = entry.getLocalizedText("Name");
		this.Description = entry.getLocalizedText("Description");

		GearRarity gearRarity = (GearRarity)entry.getNumber("Rarity");
		this.RarityData = Database.Instance.getGearRarityData(gearRarity);
			
		this.Category = (GearCategory)entry.getNumber("Category");
		this.Attribute = (UserData.ElementalAttribute)entry.getNumber("Attribute");

		// Each parsed pair becomes one passive skill lookup, with its key and value passed in that
		// order, so the array has one entry per pair.
		KeyValuePair<int, int>[] passiveskills = Database.ParsePairNumberList(entry.getText("PassiveSkills"));
		this.PassiveSkills = new PassiveSkillData[passiveskills.Length];
		for (int i = 0; i<passiveskills.Length; i++) {
			this.PassiveSkills[i] = Database.Instance.getPassiveSkillData(passiveskills[i].Key,passiveskills[i].Value);
		}

		int skill_id = entry.getNumber("SpecialSkill");
		SpecialSkill = Database.Instance.getActiveSkillData(skill_id);

		this.Attack = entry.getNumber("Attack");
		this.Defense = entry.getNumber("Defense");

		this.StunAmount = entry.getNumber("StunValue");

		this.MaxAttack = entry.getNumbers ("MaxAttack");
		this.MaxDefense = entry.getNumbers ("MaxDefense");

		this.MaxLevel = entry.getNumber("MaxLevel");
		this.GearSeriesId = entry.getNumber ("GearSeriesId");

		this.AvatarPoint = entry.getNumber ("AvatarPoint");

		this.ScoreAddRate = entry.getFloat ("ScoreAddRate");

		this.Cost = entry.getNumber ("Cost");

		this.MaxLimitExpansion = entry.getNumber ("MaxLimitExpansion");

		this.SellPrice = entry.getNumber ("SellPrice");

		// The paths are fixed at construction; for Id 105 the prefab path is "Prefabs/Gears/105"
		// and the card path is "Textures/GearCards/105".
		m_gearItemPath = RESOURCE_PATH + Id.ToString ();
		m_bigGearItemPath = BIG_RESOURCE_PATH + Id.ToString ();

		m_gearCardPath = CARD_PATH + Id.ToString ();
		m_gearPath = GEAR_PATH + Id.ToString ();
	}

	/// <summary>
	/// WEAPON_END shares the value 4 with SHIELD, so shield gear maps to Type.SHIELD and
	/// accessories map to ACCESSORY. Every other category, including the three weapon kinds, maps
	/// to WEAPON.
	/// </summary>
	public GearData.Type MapType()
	{
		switch (this.Category) {
			case GearCategory.ACCESSORY:
				return GearData.Type.ACCESSORY;
			case GearCategory.WEAPON_END:
				return GearData.Type.SHIELD;
			default:
				return GearData.Type.WEAPON;
		}
	}

	/// <summary>
	/// Enum-valued properties are returned as their underlying integers. COUNT and any unlisted
	/// value give 0.
	/// </summary>
	public int GetProperty(PropertyType type)
	{
		switch(type)
		{
		case PropertyType.RARITY:
			return (int)RarityData.Rarity;
		case PropertyType.TYPE:
			return (int)MapType ();
		case PropertyType.CATEGORY:
			return (int)Category;
		case PropertyType.ATTRIBUTE:
			return (int)Attribute;
		case PropertyType.ATTACK:
			return Attack;
		case PropertyType.DEFENSE:
			return Defense;
		case PropertyType.STUN_AMOUNT:
			return StunAmount;
		case PropertyType.COST:
			return Cost;
		}
		return 0;
	}

	/// <summary>
	/// Comes from the rarity row resolved in the constructor.
	/// </summary>
	public float GetAttributeAddRate()
	{
		return RarityData.AttributeAddRate;
	}

	#region GearItem

	/// <summary>
	/// Type is the coarse kind produced by MapType and tested in GetIconTexture, while GearCategory
	/// is the finer kind stored in the data row.
	/// </summary>
	public enum Type {
		NONE = 0,
		WEAPON,
		SHIELD,
		ACCESSORY,
		COUNT,
	}

	/// <summary>
	/// WEAPON_START and WEAPON_END are aliases of SLASHING and SHIELD, marking weapons as 1 to 3,
	/// with 4 as the end of that range.
	/// </summary>
	public enum GearCategory{
		WEAPON_START = 1,		//武器の始め、
		SLASHING = 1,			/// 剣
		BASHING = 2,			/// 槍
		STABBING = 3,			/// 弓
		WEAPON_END = 4,			//武器と盾の区切り
		SHIELD = 4,				/// シールド
		ACCESSORY = 5,			/// アクセサリ
		COUMT = 6,				/// 要素数
	};

	public enum PropertyType {
		ATTACK = 0,
		DEFENSE,
		STUN_AMOUNT,
		RARITY,
		TYPE,
		CATEGORY,
		ATTRIBUTE,
		COST,
		COUNT,
	}

	public enum GearRarity{
		NORMAL = 1,
		RARE = 2,
		S_RARE = 3,
		SS_RARE = 4,
		LEGEND_RARE = 5,
	}
		
	/*
	 * とりあえず武器とシールドのパスは同じにする
	 * */
	public const int SPECIAL_SKILL_LEVEL_UP_PCT = 20;

	public const string RESOURCE_PATH = "Prefabs/Gears/";
	public const string BIG_RESOURCE_PATH = "Prefabs/Gears/big/";

	public const string CARD_PATH = "Textures/GearCards/";
	public const string GEAR_PATH = "Textures/Gears/";

	//リソースパス
	string m_gearItemPath;	
	string m_bigGearItemPath;
	string m_gearCardPath;	
	string m_gearPath;

	public enum FusionResult {
		SUCCESS = 1,
		BIG_SUCCESS,
		HUGE_SUCCESS,
	};

	#region icon

	/// <summary>
	/// The name is built once and cached; for a FIRE, RARE, BASHING gear it is
	/// "Gear_Fire_R_Assault". An attribute or rarity that its switch does not list contributes an
	/// empty part.
	/// </summary>
	public string IconSpriteName {
		get {
			if (iconSpriteName == null) {
				iconSpriteName = string.Format(
					"Gear_{0}_{1}_{2}",
					GetGearIconAttributeName(Attribute),
					GetGearIconRarityName(RarityData.Rarity),
					GetGearIconCategoryName(Category));
			}
			return iconSpriteName;
		}
	}
	string iconSpriteName;

	/// <summary>
	/// The gear type comes in as an int compared with Type.SHIELD. Shields use sprite 1 of the
	/// loaded GearItem and everything else uses sprite 0; a missing GearItem gives null.
	/// </summary>
	public void GetIconTexture(int gearType, Action<Texture> cb)
	{
		GetGearItem(gearItem =>
		{
			if (gearItem == null)
			{
			cb(null);
			}
			else if (gearType==(int)Type.SHIELD) //シールドだったら
			{
			cb(gearItem.GetSprite(1).texture);
			}
			else
			{
			cb(gearItem.GetSprite(0).texture);
			}
		});
	}

	private static string GetGearIconAttributeName(UserData.ElementalAttribute attr)
	{
		string name = string.Empty;
		switch (attr)
		{
			case UserData.ElementalAttribute.NONE:
				name = "Nothing";
				break;
			case UserData.ElementalAttribute.FIRE:
				name = "Fire";
				break;
			case UserData.ElementalAttribute.WATER:
				name = "Water";
				break;
			case UserData.ElementalAttribute.WOOD:
				name= "Tree";
				break;
			case UserData.ElementalAttribute.LIGHT:
				name = "Light";
				break;
			case UserData.ElementalAttribute.DARK:
				name = "Darkness";
				break;
			default:
				break;
		}
		return name;
	}

	private static string GetGearIconRarityName(GearData.GearRarity rarity)
	{
		string name = string.Empty;
		switch (rarity)
		{
			case GearRarity.NORMAL:
				name = "N";
				break;
			case GearRarity.RARE:
				name = "R";
				break;
			case GearRarity.S_RARE:
				name = "SR";
				break;
			case GearRarity.SS_RARE:
				name = "SSR";
				break;
			case GearRarity.LEGEND_RARE:
				name = "LR";
				break;
			default:
				break;
		}
		return name;
	}

	/// <summary>
	/// Only STABBING and BASHING have their own names; every other category, shields and
	/// accessories included, falls through to "Cut".
	/// </summary>
	private static string GetGearIconCategoryName(GearData.GearCategory category)
	{
		string name = string.Empty;
		switch (category)
		{
			case GearData.GearCategory.STABBING:
				name = "Poke";
				break;
			case GearData.GearCategory.BASHING:
				name = "Assault";
				break;
			default: // slashing
				name = "Cut";
				break;
		}
		return name;
	}


	/// <summary>
	/// GearItemを取り出します
	/// </summary>
	/// <param name="cb">Cb.</param>
	public void GetGearItem(System.Action<GearItem> cb)
	{
		// The loaded asset is cast to GearItem. A missing or differently typed asset is logged,
		// and the callback still runs with null; the loaders below follow the same pattern.
		ExtraResourcesLoader.Load(m_gearItemPath, (UnityEngine.Object asset) => 
			{
				GearItem item = asset as GearItem;
				if (item == null){
					Debug.Log(string.Format("GearItem not found: {0}, {1}", Id, m_gearItemPath));
				}
				cb(item);
			}, false);
	}
	/// <summary>
	/// 進化後の装備用
	/// </summary>
	/// <param name="cb">Cb.</param>
	public void GetBigGearItem(System.Action<GearItem> cb)
	{
		ExtraResourcesLoader.Load(m_bigGearItemPath, (UnityEngine.Object asset) => 
			{
				GearItem item = asset as GearItem;
				if (item == null){
					Debug.Log(string.Format("GearItem not found: {0}, {1}", Id, m_bigGearItemPath));
				}
				cb(item);
			}, false);
	}

	#endregion

	#region card

	public void UnloadGearCard()
	{
	}

	/// <summary>
	/// カード画像を読み込みます
	/// </summary>
	/// <param name="cb">Cb.</param>
	public void GetGearCard(System.Action<UnityEngine.Texture> cb)
	{
		ExtraResourcesLoader.Load(m_gearCardPath, (UnityEngine.Object asset) => 
			{
				Texture card = asset as Texture;
				if (card == null){
					Debug.Log(string.Format("GearCard not found: {0}, {1}", Id, m_gearCardPath));
				}
				cb(card);
			}, false);
	}


	#endregion


	#region gear

	public void GetGearImage(System.Action<UnityEngine.Texture> cb)
	{
		ExtraResourcesLoader.Load(m_gearPath, (UnityEngine.Object asset) => 
			{
				Texture card = asset as Texture;
				if (card == null){
					Debug.Log(string.Format("GearImage not found: {0}, {1}", Id, m_gearPath));
				}
				cb(card);
			}, false);
	}

	/// <summary>
	/// This static form serves callers that have only an id; it builds the same path as m_gearPath
	/// without needing a GearData.
	/// </summary>
	public static void GetGearImage(int gearId, System.Action<UnityEngine.Texture> cb)
	{
		var gearPath = GEAR_PATH + gearId;
		ExtraResourcesLoader.Load(gearPath, (UnityEngine.Object asset) => 
			{
				Texture card = asset as Texture;
				if (card == null){
					Debug.Log(string.Format("GearImage not found: {0}, {1}", gearId, gearPath));
				}
				cb(card);
			}, false);
	}

	public string GetGearItemPath()
	{
		return m_gearItemPath;
	}
	public string GetBigGearItemPath()
	{
		return m_bigGearItemPath;
	}
	public string GetGearCardPath()
	{
		return m_gearCardPath;
	}
	public string GetGearImagePath()
	{
		return m_gearPath;
	}
	#endregion
}

#endregion
