/// <summary>
/// Holds one avatar group row from a DataEntry: master bonus floats for HP, SP, attack, defense and
/// score, the rank and attack type cast into AvatarData's enums, and a maximum level. AvatarData
/// looks up its group by AvatarGroupId.
/// </summary>
public class AvatarGroupData
{
	public readonly int AvatarGroupId;

	public readonly float HpMasterBonus;
	public readonly float SpMasterBonus;
	public readonly float AttackMasterBonus;
	public readonly float DefenseMasterBonus;
	public readonly float ScoreMasterBonus;
	public readonly AvatarData.AvatarRank Rank;
	public readonly AvatarData.AvatarType Type;
	public readonly int MaxLevel;

	public AvatarGroupData(DataEntry e)
	{
		AvatarGroupId = e.getNumber("AvatarGroupId");

        HpMasterBonus = e.getFloat("HpMasterBonus");
        SpMasterBonus = e.getFloat("SpMasterBonus");
        AttackMasterBonus = e.getFloat("AttackMasterBonus");
        DefenseMasterBonus = e.getFloat("DefenseMasterBonus");
        ScoreMasterBonus = e.getFloat("ScoreMasterBonus");
        // These enum casts are unchecked, so a number outside the listed members is stored as is.
        Rank = (AvatarData.AvatarRank)e.getNumber("Rank");
		Type = (AvatarData.AvatarType)e.getNumber("Type");
		MaxLevel = e.getNumber("MaxLevel");
	}
}
