using System.Collections.Generic;
using Sydaza;

namespace UserInfoRemote
{
	/// <summary>The player's data as the API server holds it.</summary>
	public class UserInfo
	{
		public int Gold;
		public int Gems;
		public int FriendPoints;
		public int MainAvatarId;
		public List<AvatarModel> Avatar;
		public List<Deck> Decks;
		public List<GearModel> Gears;
		public List<ItemModel> Items;
		public List<ItemExchangeRemote.UserExchangeMaterial> ExchangeMaterials;
		public List<EvolutionItemModel> EvolutionItems;
		public HomeInfo HomeInfo;
		public List<MissionRemote.Mission> Missions;
		public int TutorialStatus;
		/// <summary>How many gears the gear box holds, and the most of each item id the player may hold.</summary>
		public int MaxGearBoxNum;
		/// <summary>The most that the gears of one deck may cost together.</summary>
		public int CostLimit;
		public Dictionary<int, int> ItemLimits;
		/// <summary>The board event's current cycle (none when no event runs).</summary>
		public Sugoroku.CycleModel SugorokuCycle;
	}

	/// <summary>One deck of an avatar: its slot (BackpackItem.EquipSlotType) and the user gears in it.</summary>
	public class Deck
	{
		public int AvatarId;
		public int Slot;
		public int MainUserGearId;
		public int[] SubUserGearIds;
	}

	public class GetUserInfoRequest : DataRetrieveRemoteFeature<object, UserInfo>
	{
		public GetUserInfoRequest() : base()
		{
			entryPoint = "api/User/Get";
			type = FeatureTypes.PreValidated;
			mode = FeatureModes.SingleAction;
			orderingPolicy = OrderingPolicies.ProcessUnordered;
			config.requestType = HttpRequest.RequestTypes.GET;
		}
	}

	public class UpdateMainAvatarRequest : DataRetrieveRemoteFeature<AvatarModel, object>
	{
		public UpdateMainAvatarRequest() : base()
		{
			entryPoint = "api/User/UpdateMainAvatar";
			type = FeatureTypes.PreValidated;
			mode = FeatureModes.SingleAction;
			orderingPolicy = OrderingPolicies.ProcessUnordered;
			config.requestType = HttpRequest.RequestTypes.POST;
		}
	}

	/// <summary>An avatar's decks, which replace those the server holds.</summary>
	public class UpdateDecksSendType
	{
		public int AvatarId;
		public List<Deck> Decks;
	}

	public class UpdateDecksRequest : DataRetrieveRemoteFeature<UpdateDecksSendType, object>
	{
		public UpdateDecksRequest() : base()
		{
			entryPoint = "api/User/UpdateDecks";
			type = FeatureTypes.PreValidated;
			mode = FeatureModes.SingleAction;
			orderingPolicy = OrderingPolicies.ProcessUnordered;
			config.requestType = HttpRequest.RequestTypes.POST;
		}
	}
}
