using System.Collections.Generic;
using Sydaza;

namespace OthersRemote
{
	/// <summary>The encyclopedia's view of the player: the server's time and each avatar's points (AvatarId, AvatarPoint).</summary>
	public class EncyclopediaReceiveType
	{
		public string Now;
		public List<Dictionary<string, int>> Avatars;
	}

	public class EncyclopediaRequest : DataRetrieveRemoteFeature<object, EncyclopediaReceiveType>
	{
		public EncyclopediaRequest() : base()
		{
			entryPoint = "api/Others/Encyclopedia";
			type = FeatureTypes.PreValidated;
			mode = FeatureModes.SingleAction;
			orderingPolicy = OrderingPolicies.ProcessUnordered;
			config.requestType = HttpRequest.RequestTypes.GET;
		}
	}
}
