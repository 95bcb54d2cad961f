/*
 * Turns master-data rows, each a DataEntry read by column name, into typed records for monster AI,
 * monster attacks, clans and monsters. MonsterData fetches its AI parameters and clan from
 * Database.Instance while it is being built. So a monster row can only be parsed once those
 * records can be looked up. Level-dependent stats are computed on request from a base value and a
 * per-level revision. Static string tables turn the stored rank, category, attribute and weakness
 * numbers into display names or localization keys.
 */
using UnityEngine;
using System;

/// <summary>
/// Splits an AI's actions into groups, one more group than there are action-type values for its
/// ActionType. Each group holds the number of patterns given by ActionPatternCount.
/// </summary>
public class MonsterAIParamsData
{
	public int actionType;
	public float frontVisibleRange;
	public float backVisibleRange;
	public float topVisibleRange;
	public int actionGroupCount;
	public int[] actionPatternCount;
	public int[] actionTypeValues; // not a data entry.
	public string[][][] actionTable;
	public int[][] actionRates;

	public MonsterAIParamsData(DataEntry entry)
	{
		int actionId = entry.getNumber("BaseAIMonsterId");
		
		actionType = entry.getNumber("ActionType");
		frontVisibleRange = entry.getFloat("FrontVisibleRange");
		backVisibleRange = entry.getFloat("BackVisibleRange");
		topVisibleRange = entry.getFloat("TopVisibleRange");
		actionPatternCount = Database.ParseNumberList(entry.getText("ActionPatternCount"));

		actionTypeValues = Database.Instance.getMonsterActionTypeValues(actionType);
		// For example, three type values give four groups, so ActionPatternCount must list at
		// least four counts for the loop below to stay in range.
		actionGroupCount = actionTypeValues.Length + 1;

		actionTable = new string[actionGroupCount][][];
		actionRates = new int[actionGroupCount][];
		for (int i = 0; i < actionGroupCount; ++i)
		{
			int patternCount = actionPatternCount[i];
			actionTable[i] = new string[patternCount][];
			actionRates[i] = new int[patternCount];
			for (int j = 0; j < patternCount; ++j)
			{
				// The group and pattern numbers passed to the lookup are 1-based, while the arrays
				// are 0-based. The pattern's rate comes back through the out parameter straight
				// into actionRates.
				actionTable[i][j] = Database.Instance.getMonsterActions(actionId, i + 1, j + 1, out actionRates[i][j]);
			}
		}
	}
}

#pragma warning disable 0649 // disable warning assignment field never used!
public class MonsterAttackData
{
	public int baseAIMonsterId;
	public string name;
	public bool receiveDamage1;
	public bool receiveDamage2;
	public bool stunned;
	public float attackMultiplier;
	public float weakenTime;
	public int weakenRate;

	public MonsterAttackData(DataEntry entry)
	{
		baseAIMonsterId = entry.getNumber("BaseAIMonsterId");
		name = entry.getText("Name");
		// Flags are stored as numbers, and any value above zero counts as true.
		receiveDamage1 = entry.getNumber("ReceiveDamage1") > 0;
		receiveDamage2 = false;
		stunned = entry.getNumber("Stunned") > 0;
		attackMultiplier = entry.getFloat("AttackMultiplier");
		weakenTime = entry.getFloat("WeakenTime");
		weakenRate = entry.getNumber("WeakenRate");
	}
}

public class MonsterClanData
{
	public int id;
	public string name;

	public MonsterClanData(DataEntry entry)
	{		
		id = entry.getNumber("MonsterClanId");
		name = entry.getLocalizedText("Name");
	}
}

/// <summary>
/// Holds one monster's master row. HP, attack, defense and stun resistance grow by a percentage per
/// level, while stun recovery and avatar exp grow by a flat amount per level.
/// </summary>
public class MonsterData
{
	/// <summary>
	/// Index 0 is a placeholder, so a Rank value, which starts at 1, can index this table directly.
	/// </summary>
	private static string[] Rank2String =
	{
		"None",
		"E",
		"E+",
		"D",
		"D+",
		"C",
		"C+",
		"B",
		"B+",
		"A",
		"A+",
		"S",
		"S+",
	};

	/// <summary>
	/// There is no placeholder here for the Category enum, which starts at 1, so CategoryName
	/// subtracts one.
	/// </summary>
	private static string[] Category2String =
	{
		"Regular",
		"Boss",
		"Big Boss",
	};

	private static string[] WeaknessToName =
	{
		"MONSTER_WEEKNESS_NONE_TXT",
		"MONSTER_WEEKNESS_SLASH_TXT",
		"MONSTER_WEEKNESS_BASH_TXT",
		"MONSTER_WEEKNESS_STAB_TXT",
	};

	/// <summary>
	/// Indexed by the raw Attribute number, so only 0 to 5 can be read; any other value throws
	/// IndexOutOfRangeException.
	/// </summary>
	private static string[] AttributeToName =
	{
		"None",
		"Fire",
		"Water",
		"Tree",
		"Light",
		"Dark",
	};

	private static string[] AttributeSpriteName =
	{
		"Atr_Nothing",
		"Atr_Fire",
		"Atr_Water",
		"Atr_Tree",
		"Atr_Light",
		"Atr_Dark",
	};

	public string GetAttributeSpriteName()
	{
		return AttributeSpriteName[Attribute];
	}

	public enum Rank
	{
		E = 1,
		E_PLUS,
		D,
		D_PLUS,
		C,
		C_PLUS,
		B,
		B_PLUS,
		A,
		A_PLUS,
		S,
		S_PLUS,
	}

	public enum Category
	{
		REGULAR = 1,
		BOSS,
		BIG_BOSS,
	}

	public string RankName
	{
		get
		{
			// Indexed by rank value like RankNameForMonsterIcon, e.g. E (1) gives "E".
			return Rank2String[(int)rank];
		}
	}

	public string RankNameForMonsterIcon
	{
		get
		{
			return Rank2String[(int)rank];
		}
	}

	public string CategoryName
	{
		get
		{
			// For example, BOSS (2) reads index 1, "Boss".
			return Category2String[(int)category-1];
		}
	}

	public string AttributeName
	{
		get
		{
			return AttributeToName[Attribute];
		}
	}

	public string WeaknessName
	{
		get
		{
			return WeaknessToName[WeaknessTo];
		}
	}

	public int MonsterId;
	public int ResourceId;
	public int BaseAIMonsterId;
	public string Name;
	public Rank rank;
	public Category category;
	public int Attribute;
	public int WeaknessTo;
	public int CapturePoints;
	public int MaxLevel;
	private int BaseHP;
	private int HPLevelRevision;
	private int BaseAttack;
	private int AttackLevelRevision;
	private int BaseDefense;
	private int DefenseLevelRevision;
	private int StunResistance;
	private int StunLevelRevision;
	private int StunRecoveryStand;
	private int StunRecoveryStandLevelRevision;
	private int StunRecoveryDown;
	private int StunRecoveryDownLevelRevision;
	private int AvatarExp;
	private int AvatarExpLevelRevision;
	public int InitialScore;
	public string Description;
	public bool AffectedByActiveSkill;
	// FK reference to monster AI parameters
	private MonsterAIParamsData AIParamsData;
	// FK reference to clan
	private MonsterClanData ClanData;
	public int MonsterSize; // label for SE
	public int MonsterType; // label for SE
	public string IdleSFXName;
	public string AttackSFXName;

	public string IconResource()
	{
		// For example, ResourceId 1203 gives "Textures/Monsters/1203".
		return string.Format("Textures/Monsters/{0}", ResourceId);
	}

	public MonsterData(DataEntry entry)
	{
		MonsterId = entry.getNumber("MonsterId");
		ResourceId = entry.getNumber("ResourceId");
		// A zero ResourceId means the row names no resource of its own, so the monster id is used
		// in its place.
		if (ResourceId == 0)
		{
			ResourceId = MonsterId;
		}
		
		BaseAIMonsterId = entry.getNumber("BaseAIMonsterId");
		// Both lookups run during construction, so the clan getters and GetAIParams return
		// whatever Database gave at this moment.
		AIParamsData = Database.Instance.getMonsterAIParamsData(BaseAIMonsterId);

		int clanId = entry.getNumber("ClanId");
		ClanData = Database.Instance.getMonsterClanData(clanId);

		rank = (Rank)(entry.getNumber("Rank"));
		// The category comes from the Size column, while MonsterSize below comes from SizeSe.
		category = (Category)(entry.getNumber("Size"));
		Name = entry.getLocalizedText("MonsterName");
		Attribute = entry.getNumber("Attribute");
		WeaknessTo = entry.getNumber("WeaknessTo");
		CapturePoints = entry.getNumber("CapturePoints");
		MaxLevel = entry.getNumber("MaxLevel");
		BaseHP = entry.getNumber("Hp");
		HPLevelRevision = entry.getNumber("HpLevelRevision");
		BaseAttack = entry.getNumber("Attack");
		AttackLevelRevision = entry.getNumber("AttackLevelRevision");
		BaseDefense = entry.getNumber("Defense");
		DefenseLevelRevision = entry.getNumber("DefenseLevelRevision");
		StunResistance = entry.getNumber("StunResistance");
		StunLevelRevision = entry.getNumber("StunLevelRevision");
		StunRecoveryStand = entry.getNumber("StunRecoveryStand");
		StunRecoveryStandLevelRevision = entry.getNumber("StunRecoveryStandLevelRevision");
		StunRecoveryDown = entry.getNumber("StunRecoveryDown");
		StunRecoveryDownLevelRevision = entry.getNumber("StunRecoveryDownLevelRevision");
		AvatarExp = entry.getNumber("AvatarExp");
		AvatarExpLevelRevision = entry.getNumber("AvatarExpLevelRevision");
		InitialScore = entry.getNumber("InitialScore");
		Description = entry.getLocalizedText("Description");
		AffectedByActiveSkill = (entry.getNumber("AffectedByActiveSkill") > 0);

		MonsterSize = entry.getNumber("SizeSe");
		MonsterType = entry.getNumber("TypeSe");
		IdleSFXName = entry.getText("IdleSe");
		AttackSFXName = entry.getText("AttackSe");

	}

	public int HpMax(int level)
	{
		// The result is base times (1 + (level-1) * revision / 100), truncated by the int cast.
		// For example, BaseHP 1000, revision 5 and level 11 give 1000 * 1.5 = 1500. Attack,
		// defense and stun resistance below follow the same rule.
		return (int)(BaseHP * ((level-1) * HPLevelRevision / 100.0f + 1));
	}

	public int Attack(int level)
	{
		return (int)(BaseAttack * ((level-1) * AttackLevelRevision / 100.0f + 1));
	}

	public int Defense(int level)
	{
		return (int)(BaseDefense * ((level-1) * DefenseLevelRevision / 100.0f + 1));
	}

	public int GetStunResistance(int level)
	{
		return (int)(StunResistance * ((level-1) * StunLevelRevision / 100.0f + 1));
	}

	public int GetStunRecoveryStand(int level)
	{
		// This grows linearly: base 30, revision 2 and level 6 give 30 + 5 * 2 = 40.
		return StunRecoveryStand + (level-1) * StunRecoveryStandLevelRevision;
	}

	public int GetStunRecoveryDown(int level)
	{
		return StunRecoveryDown + (level-1) * StunRecoveryDownLevelRevision;
	}

	public int GetAvatarExp(int level)
	{
		return AvatarExp + (level-1) * AvatarExpLevelRevision;
	}

	public int CorrectionRange()
	{
		// Uses base values only, ignoring level: HP 100, stun resistance 20 and defense 5 give
		// 600.
		return (BaseHP + StunResistance) * BaseDefense;
	}

	public MonsterAIParamsData GetAIParams()
	{
		return AIParamsData;
	}

	public int GetClanId()
	{
		return ClanData.id;
	}

	public string GetClanName()
	{
		return ClanData.name;
	}

}

#pragma warning restore 0649
