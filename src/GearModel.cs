/*
 * Holds one owned gear's level, experience, avatar points and passive skills; LoadMaster succeeds
 * without any lookup.
 */
using JsonFx.Json;

public class GearModel : AbstractModel
{
	public int GearId;
	public int UserGearId;
	public byte Level = 1;
	public int Exp;
	public int CurrentExp;
	public int AvatarPoint;
	public int MaxAvatarPoint;
	public int LimitExpansionNum;
	public long AddTime;
	public GearPassiveSkillModel[] PassiveSkills;

	public override bool LoadMaster()
	{
		return true;
	}
}
