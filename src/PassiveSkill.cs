/// <summary>
/// A lasting skill of a gear or an avatar, made from its master row (PassiveSkillData.CreateSkill).
/// </summary>
public class PassiveSkill : Skill
{
	public readonly PassiveSkillData data;

	public PassiveSkill(PassiveSkillData data)
	{
		this.data = data;
	}
}
