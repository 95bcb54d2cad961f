/// <summary>What an active skill's hit deals: by default the normal hit's damage and attribute benefit, unchanged.</summary>
public class ActiveSkillDamageDealer
{
	public virtual float GetDamage(Player player, int baseDamage)
	{
		return baseDamage;
	}

	public virtual float GetAttributeBenefit(Player player, float baseAttributeBenefit)
	{
		return baseAttributeBenefit;
	}
}
