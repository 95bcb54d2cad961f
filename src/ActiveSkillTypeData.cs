/// <summary>
/// Holds one active skill type row from a DataEntry: a damage dealer, a validator and an effect,
/// each given as a type number plus a list of value ids, together with an icon type.
/// </summary>
public class ActiveSkillTypeData
{
	public int id;
	public string description;
	public int damageDealerType;
	public int[] damageDealterValueIds;
	public int validatorType;
	public int[] validatorValueIds;
	public int effectType;
	public int[] effectValueIds;
	public readonly byte iconType;
	public ActiveSkillTypeData (DataEntry e)
	{
		id = e.getNumber ("ActiveSkillType");
		description = e.getText ("Description");
		damageDealerType = e.getNumber ("DamageDealerType");
		damageDealterValueIds = e.getNumbers ("DamageDealerValueIds");
		validatorType = e.getNumber ("ValidatorType");
		validatorValueIds = e.getNumbers ("ValidatorValueIds");
		effectType = e.getNumber ("EffectType");
		effectValueIds = e.getNumbers ("EffectValueIds");
		// The cast to byte is unchecked, so only the low eight bits of IconType are kept.
		this.iconType = (byte)e.getNumber ("IconType");
	}
}
