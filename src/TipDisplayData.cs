using UnityEngine;

/// <summary>
/// Places a tip by its main screen (category) and the position within that screen (subcategory).
/// </summary>
public class TipDisplayData
{
	//This category should be the main screen where the tip is displayed.
	public enum TipCategory
	{
		Unknown = 0,
		Equipment = 1,
		Home = 2,
		Quest = 3,
		Friend = 4,
		BlackSmith = 5,
		Summon = 6,
		Shop = 7,
		Others = 8, //Option screen might be included...
		News = 9,
		Present = 10, //Present and supply mixed here.
		Mission = 11, //Mission reward etc
		Arena = 12,

		//Special category to display at the very first game load...
		Startup = 99,
	}
	
	public enum TipSubCategory
	{
		/// <summary>
		/// Apart from Startup, the hundreds of each subcategory match its category value, e.g. 302
		/// belongs to Quest (3) and 1101 to Mission (11).
		/// </summary>
		Unknown = 0,
		Startup = 1,
		
		Equipmentchange = 101,
		Avatarchange = 102,
		
		Home = 201,
		
		QuestTop = 302,
		RentalWeaponSelection = 303,
		GoingQuest = 304,
		InterruptionTimeUp = 305,
		
		FriendTop = 401,
		FriendList = 402,
		RequestList = 403,
		Approvalrequest = 404,
		Cancelrequest = 405,
		InputInvitationCode = 406,
		
		BlackSmithTop = 501,
		Doingfusion = 502,
		Evolustion = 503,
		Selling = 504,
		
		GearsummonTOP = 601,
		GemsSummon = 602,
		GemsSummonBundle = 603,
		FriendSummon = 604,
		FriendSummonBundle = 605,
		
		ShopTop = 701,
		PurchaseGems = 702,
		StaminaLifeRecovery = 703,
		Expansion = 704,
		
		OtherTop = 801,
		Encyclopedia = 802,
		GameDataTransfer = 803,
		InputPromotionCode = 804,
		
		NewTop = 901,
		
		ReceiveAtBundle = 1001,
		
		RewardsClaim = 1101,
	}
	
	public readonly int tipId;
	public readonly TipSubCategory subcategoryId;
	public readonly TipCategory categoryId;
	
	public TipDisplayData(DataEntry e)
	{
		tipId = e.getNumber("TipId");
		// Values are cast without a check, so unlisted ids pass through as bare numbers.
		categoryId = (TipCategory)e.getNumber("TipGroupId");
		subcategoryId = (TipSubCategory)e.getNumber("DisplayPositionId");
	}
}
