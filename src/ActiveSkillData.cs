/// <summary>
/// Holds one active skill row read from a DataEntry. The constructor copies each column into a
/// field and resolves the skill type through Database.Instance. CreateSkill wraps a row in an
/// ActiveSkill and returns null for null input.
/// </summary>
public class ActiveSkillData
{
	public int id;
	public string name;
	public string description;
	public int spCost;
	public string motion;
	public ActiveSkillTypeData activeSkillType;
	public int[] activeSkillValues;
	public int screenEffect;
	public bool ifImpact;
	public string sound;
	public ActiveSkillData (DataEntry e)
	{
		id = e.getNumber ("ActiveId");
		name = e.getLocalizedText ("Name");
		description = e.getLocalizedText ("Description");
		spCost = e.getNumber ("SPCost");
		motion = e.getText ("Motion");
		activeSkillType = Database.Instance.getActiveSkillTypeData (e.getNumber ("ActiveSkillType"));
		activeSkillValues = e.getNumbers ("ActiveSkillValues");
		screenEffect = e.getNumber ("ScreenEffect");
		// Any nonzero IfImpact value counts as true.
		ifImpact = e.getNumber ("IfImpact") != 0;
        sound = e.getText("Sound");
	}

	public static ActiveSkill CreateSkill(ActiveSkillData data)
	{
		if (data == null)
		{
			return null;
		}
		return new ActiveSkill (data);
	}
}
