using System.Collections.Generic;

/// <summary>What the home screen shows of the player's state: unread gifts, the rookie login bonus.</summary>
public class HomeInfo
{
	public int NewGiftNum;
	public RookieLoginBonusInfo RookieLoginBonus;

	/// <summary>The rookie login bonus: the days' rewards, today's day, the texts and the deluxe banner's URL.</summary>
	public class RookieLoginBonusInfo
	{
		public List<RookieRewardInfo> Rewards;
		public int CurrentDayId;
		public string Desc;
		public string TomorrowDesc;
		public string DeluxeRewardsImage;
	}

	public class RookieRewardInfo
	{
		public int DayId;
		public bool IsDeluxeReward;
		public List<RewardModel> Reward;
	}
}

/// <summary>A reward: a drop category, an id in it and how many; on the board, its kind (1 a tile, 2 the goal), text and a gear's avatar points.</summary>
public class RewardModel
{
	public int EquipCategory;
	public int EquipId;
	public int EquipNum;
	public int Type;
	public string Description;
	public RewardAvatar Avatar;

	public class RewardAvatar
	{
		public int AvatarId;
		public int AvatarPoint;
		public int AddAvatarPoint;
		public int NeedAvatarPoint;
	}
}
