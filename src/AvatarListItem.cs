using UnityEngine;

/// <summary>One avatar row of the main avatar picker: its name, level and icon, and a separator under it.</summary>
public class AvatarListItem : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel levelLabel;
	public UITexture iconTexture;
	public GameObject separatorObj;

	public UserAvatar Avatar { get; private set; }

	public void SetDetails(UserAvatar avatar)
	{
		Avatar = avatar;
		nameLabel.text = avatar.Data.Name;
		levelLabel.text = string.Format("{0}/{1}", avatar.Level, avatar.MaxLevel);
		avatar.GetIconTexture(texture => iconTexture.mainTexture = texture);
	}
}
