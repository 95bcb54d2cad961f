using System.Collections.Generic;
using Sydaza;

namespace GiftboxRemote
{
	/// <summary>A gift in the player's box: what it holds, when it arrived (ms since 1970) and its message.</summary>
	public class GiftItem
	{
		public int GiftId;
		public int EquipCategory;
		public int EquipId;
		public int EquipNum;
		public long ArrivedDate;
		public string Message;

		/// <summary>The message arrives as a text key; it is replaced by its text in the current language.</summary>
		public void SelfLocalize()
		{
			if (!string.IsNullOrEmpty(Message)) Message = Localizer.Instance.Get(Message);
		}
	}

	public class GiftboxReceiveType
	{
		public List<GiftItem> ClaimedGifts;
		public List<GiftItem> UnclaimedGifts;
	}

	public class GiftListRequest : DataRetrieveRemoteFeature<object, GiftboxReceiveType>
	{
		public GiftListRequest() : base()
		{
			entryPoint = "api/Gift/Get";
			type = FeatureTypes.PreValidated;
			mode = FeatureModes.SingleAction;
			orderingPolicy = OrderingPolicies.ProcessUnordered;
			config.requestType = HttpRequest.RequestTypes.GET;
		}
	}

	public class GiftboxClaimSendType
	{
		public List<int> GiftIds;
	}

	/// <summary>What a claim changed: the holdings of each kind touched, the new totals of the currencies.</summary>
	public class GiftboxClaimReceiveType
	{
		public List<int> ClaimedGiftIds;
		public List<ItemModel> UserItems;
		public List<AvatarModel> UserAvatars;
		public List<object> UserMonsters;
		public List<EvolutionItemModel> UserEvolutionItems;
		public List<ItemExchangeRemote.UserExchangeMaterial> CollectExchangeItem;
		public object AvatarMasterBonus;
		public List<GearModel> UserGears;
		public int Gold;
		public int Gem;
		public int FriendPoint;
		public List<GearSummonRemote.ResultAvatar> AvatarPoints;
	}

	public class GiftClaimRequest : DataRetrieveRemoteFeature<GiftboxClaimSendType, GiftboxClaimReceiveType>
	{
		public GiftClaimRequest() : base()
		{
			entryPoint = "api/Gift/Claim";
			type = FeatureTypes.PreValidated;
			mode = FeatureModes.SingleAction;
			orderingPolicy = OrderingPolicies.ProcessUnordered;
			config.requestType = HttpRequest.RequestTypes.POST;
		}
	}
}
