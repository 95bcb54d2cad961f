using System.Collections.Generic;
using UnityEngine;

/// <summary>An avatar of the list: its name, icon and points toward its series' need, and the lock mark.</summary>
public class AvatarItems : EncyclopediaItems
{
	public UILabel nameLabel;
	public UITexture iconTexture;
	public UILabel pointLabel;
	public GameObject lockObj;

	public void SetData(DataEntry entry, bool isLock, Dictionary<string, int> userAvatar, bool showPoint)
	{
		this.entry = entry;
		this.isLock = isLock;
		AvatarData avatar = new AvatarData(entry);
		nameLabel.text = avatar.Name;
		avatar.GetIcon(texture => iconTexture.mainTexture = texture);
		int point = userAvatar != null ? userAvatar["AvatarPoint"] : 0;
		pointLabel.gameObject.SetActive(showPoint);
		pointLabel.text = string.Format("{0}/{1}", point, Database.Instance.GetGearSeriesAvatarPoint(avatar.AvatarId));
		lockObj.SetActive(isLock);
	}
}
