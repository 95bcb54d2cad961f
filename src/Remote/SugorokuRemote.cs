using System.Collections.Generic;
using Sydaza;

namespace UserInfoRemote.Sugoroku
{
	/// <summary>The board event's current cycle: its layout, tiles with their rewards, dates (ms) and the player's state on it.</summary>
	public class CycleModel
	{
		public List<CycleComponent> Components;
		public int LastSequence;
		public List<CycleSequence> Sequences;
		public long FromDate;
		public long ToDate;
		public long NextFreeResetDate;
		public int BackgroundImageId;
		public int TableImageId;
		public int RemainFreeNum;
		public int GemNum;
		public bool IsFree;
	}

	/// <summary>A part of the board's screen placed by the server (SugorokuPopup.ComponentId).</summary>
	public class CycleComponent
	{
		public int ComponentId;
		public float LocationX;
		public float LocationY;
		public string Resource;
	}

	/// <summary>A tile: its place, image and reward.</summary>
	public class CycleSequence
	{
		public int Sequence;
		public float LocationX;
		public float LocationY;
		public string Resource;
		public RewardModel Reward;
	}

	/// <summary>A roll: sent with UseGemConfirm; answered with the player's new state, whether it was free and the rewards.</summary>
	public class CycleExecuteModel
	{
		public bool UseGemConfirm;
		public int RemainFreeNum;
		public int GemNum;
		public int LastSequence;
		public bool IsFree;
		public List<RewardModel> Rewards;
	}

	public class CycleExecuteRequest : DataRetrieveRemoteFeature<CycleExecuteModel, CycleExecuteModel>
	{
		public CycleExecuteRequest() : base()
		{
			entryPoint = "api/Sugoroku/Execute";
			type = FeatureTypes.PreValidated;
			mode = FeatureModes.SingleAction;
			orderingPolicy = OrderingPolicies.ProcessUnordered;
			config.requestType = HttpRequest.RequestTypes.POST;
		}
	}
}
