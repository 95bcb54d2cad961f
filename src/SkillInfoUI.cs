using UnityEngine;

/// <summary>A gear's passive skill: its name and description, empty without one.</summary>
public class PassiveSkillInfoUI : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel descriptionLabel;

	public void SetSkillData(PassiveSkillData data, int level = 0)
	{
		nameLabel.text = data != null ? data.name : string.Empty;
		descriptionLabel.text = data != null ? data.description : string.Empty;
	}
}

/// <summary>A gear's special skill: its name and description, empty without one.</summary>
public class ActiveSkillInfoUI : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel descriptionLabel;

	public void SetActiveSkillData(ActiveSkillData data, float levelUpRate = 0f)
	{
		nameLabel.text = data != null ? data.name : string.Empty;
		descriptionLabel.text = data != null ? data.description : string.Empty;
	}
}
