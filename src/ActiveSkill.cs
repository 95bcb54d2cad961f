/// <summary>
/// A skill used in battle, made from its master row (ActiveSkillData.CreateSkill).
/// </summary>
public class ActiveSkill : Skill
{
	public readonly ActiveSkillData data;

	public ActiveSkill(ActiveSkillData data)
	{
		this.data = data;
	}
}
