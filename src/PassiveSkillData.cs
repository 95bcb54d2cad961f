/*
 * Parses one passive-skill row, keyed by id and level, into enums. They describe what the skill
 * targets, which stat it changes, by how much, and under which trigger and duration. The
 * TargetType column is read as an avatar weapon type when the target is the avatar, and as an
 * elemental attribute otherwise. The helpers map that attribute filter onto
 * UserData.ElementalAttribute.
 */
using UnityEngine;

public class PassiveSkillData
{
	public enum Target
	{
		AVATAR   = 1,
		MONSTER  = 2,
		WEAPON   = 3,
		SHIELD   = 4,
		SUB_WEAPON = 5,
		SUB_SHIELD = 6,
	}

	public enum TargetAvatarType
	{
		ALL    = 0,
		SLASH  = 1,
		BASH   = 2,
		STAB   = 3,
	}

	public enum TargetAttributeType
	{
		ALL    = 0,
		FIRE   = 1,
		WATER  = 2,
		WOOD   = 3,
		LIGHT  = 4,
		DARK   = 5,
		/// <summary>
		/// NONE is 6 even though ALL is 0, so the helpers below match these values to
		/// ElementalAttribute by name, not by casting.
		/// </summary>
		NONE   = 6,
	}

	public enum PassiveType
	{
		ATK = 1,
		DEF = 2,
		MAX_HP = 3,
		MAX_SP = 4,
		CRITICAL = 5,
		HP_RECOVERED = 6,
		SP_RECOVERED = 7,
		SCORE_BONUS = 8,
		CHEST_PROBABILITY = 9,
		CAPTURE_PROBABILITY = 10,
		SP_CONSUMED = 11,
	}

	public enum Parameter
	{
		FIXED_INCREASE = 1,
		FIXED_DECREASE = 2,
		PERCENT_INCREASE = 3,
		PERCENT_DECREASE = 4,
		PERCENT_OF_MAX_HP = 5,
		PERCENT_OF_MAX_SP = 6,
	}

	public enum Reserve
	{
		NORMAL = 0,
		DEFEAT_MONSTER = 1,
		PERFECT_GUARD = 2,
		HP_LESS_THAN = 3,
		SP_LESS_THAN = 4,
		HP_FULL = 5,
		SP_FULL = 6,
	}

	public enum Term
	{
		NULL = 0,
		TIME_AFTER_EVENT = 1,
		TIME_LEFT = 2,
		TIME_AFTER_START = 3,
		EVENT_PROBABILITY = 4
	}

	// master data

	private int id;
	private int level;
	public string name;
	public string description;
	public Target target;
	public TargetAvatarType targetAvatarType;
	public TargetAttributeType targetAttributeType;
	public PassiveType passiveType;
	public Parameter parameter;
	public int parameterValue;
	public Reserve reserve;
	public int reserveValue;
	public Term term;
	public int termValue;

	
	public PassiveSkillData(DataEntry e)
	{
		id = e.getNumber("PassiveId");
		level = e.getNumber("Level");
		name = e.getLocalizedText("Name");
		description = e.getLocalizedText("Description");
		target = (Target)e.getNumber("Target");
		// Only one of the two target fields is set. The other keeps its default of 0, which is ALL
		// in both enums, so a skill aimed at the avatar always passes IsValidAttribute.
		if (target == Target.AVATAR)
			targetAvatarType = (TargetAvatarType)e.getNumber("TargetType");
		else
			targetAttributeType = (TargetAttributeType)e.getNumber("TargetType");
		passiveType = (PassiveType)e.getNumber("PassiveType");
		parameter = (Parameter)e.getNumber("Parameter");
		parameterValue = e.getNumber("ParameterValue");
		reserve = (Reserve)e.getNumber("Reserve");
		reserveValue = e.getNumber("ReserveValue");
		term = (Term)e.getNumber("Term");
		termValue = e.getNumber("TermValue");
	}
	
	public int Id { get { return id; } }
	public int Level { get { return level; } }

	public static PassiveSkill CreateSkill(PassiveSkillData data)
	{
		// Returns null for a missing row, so a lookup result can be passed in directly.
		if (data == null) return null;
		
		return new PassiveSkill(data);
	}

	public bool IsValidAttribute(UserData.ElementalAttribute attribute)
	{
		// ALL accepts every attribute, while a number outside the enum falls to default and
		// accepts none.
		switch (targetAttributeType)
		{
		case TargetAttributeType.ALL:
			return true;
		case TargetAttributeType.NONE:
			return attribute == UserData.ElementalAttribute.NONE;
		case TargetAttributeType.FIRE:
			return attribute == UserData.ElementalAttribute.FIRE;
		case TargetAttributeType.WATER:
			return attribute == UserData.ElementalAttribute.WATER;
		case TargetAttributeType.WOOD:
			return attribute == UserData.ElementalAttribute.WOOD;
		case TargetAttributeType.LIGHT:
			return attribute == UserData.ElementalAttribute.LIGHT;
		case TargetAttributeType.DARK:
			return attribute == UserData.ElementalAttribute.DARK;
		default:
			return false;
		}
	}

	public UserData.ElementalAttribute GetAttribute()
	{
		switch (targetAttributeType)
		{
		case TargetAttributeType.NONE:
			return UserData.ElementalAttribute.NONE;
		case TargetAttributeType.FIRE:
			return UserData.ElementalAttribute.FIRE;
		case TargetAttributeType.WATER:
			return UserData.ElementalAttribute.WATER;
		case TargetAttributeType.WOOD:
			return UserData.ElementalAttribute.WOOD;
		case TargetAttributeType.LIGHT:
			return UserData.ElementalAttribute.LIGHT;
		case TargetAttributeType.DARK:
			return UserData.ElementalAttribute.DARK;
		default:
			// ALL, like any unknown number, names no single attribute, so it gives COUNT.
			return UserData.ElementalAttribute.COUNT;
		}

	}
}
