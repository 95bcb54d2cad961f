/// <summary>
/// A skill used in battle, made from its master row (ActiveSkillData.CreateSkill), with the damage
/// dealer its type names (damageDealerType 1: percent with percent attribute benefit, from the values
/// at damageDealterValueIds; else the base dealer).
/// </summary>
public class ActiveSkill : Skill
{
	public readonly ActiveSkillData data;
	public readonly ActiveSkillDamageDealer damageDealer;

	public ActiveSkill(ActiveSkillData data)
	{
		this.data = data;
		ActiveSkillTypeData type = data.activeSkillType;
		if (type != null && type.damageDealerType == 1) {
			int[] ids = type.damageDealterValueIds;
			damageDealer = new ActiveSkillPercentWithPercentAttributeBenefitDamageDealder(data.activeSkillValues[ids[0]], data.activeSkillValues[ids[1]]);
		} else {
			damageDealer = new ActiveSkillDamageDealer();
		}
	}
}
