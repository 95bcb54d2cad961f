/*
 * Scales an active skill's damage and its attribute benefit by two separate percentages given at
 * construction, overriding the ActiveSkillDamageDealer hooks.
 */
using UnityEngine;

public class ActiveSkillPercentWithPercentAttributeBenefitDamageDealder : ActiveSkillDamageDealer
{

    private int pct;
    private int benefit_pct;

    public ActiveSkillPercentWithPercentAttributeBenefitDamageDealder(int _pct, int _benefit_pct)
    {
        pct = _pct;
        benefit_pct = _benefit_pct;
    }

    public override float GetDamage(Player player, int baseDamage)
    {
        // Example: baseDamage 250 and pct 40 give 10000 / 100f = 100.
        return baseDamage * pct / 100f;
    }

    public override float GetAttributeBenefit(Player player, float baseAttributeBenefit)
    {
        return baseAttributeBenefit * benefit_pct / 100;
    }
}
