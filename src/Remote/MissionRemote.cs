using System.Collections.Generic;
using Sydaza;

namespace MissionRemote
{
	/// <summary>A mission of the player: its master row, progress, whether it is cleared and its reward claimed.</summary>
	public class Mission
	{
		public int MissionId;
		public int CurrentNum;
		public long EndTime;
		public bool IsClear;
		public bool IsGetReward;
		public RewardModel Reward;
	}

	public class MissionBulkRewardSend
	{
		public List<int> MissionIds;
	}

	/// <summary>What claiming missions changed, as a gift claim answers it (no gift ids), and the missions claimed.</summary>
	public class MissionRewards : GiftboxRemote.GiftboxClaimReceiveType
	{
		public List<int> MissionIds;
	}

	public class MissionBulkRewardResponse
	{
		public MissionRewards MissionReward;
	}

	public class MissionBulkRewardRequest : DataRetrieveRemoteFeature<MissionBulkRewardSend, MissionBulkRewardResponse>
	{
		public MissionBulkRewardRequest() : base()
		{
			entryPoint = "api/Mission/BulkReward";
			type = FeatureTypes.PreValidated;
			mode = FeatureModes.SingleAction;
			orderingPolicy = OrderingPolicies.ProcessUnordered;
			config.requestType = HttpRequest.RequestTypes.POST;
		}
	}
}
