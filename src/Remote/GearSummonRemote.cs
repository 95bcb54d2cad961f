using System;
using System.Collections.Generic;
using Sydaza;

namespace GearSummonRemote
{
	/// <summary>
	/// An avatar as a summon result gives it: its level, experience and avatar points.
	/// </summary>
	public class ResultAvatar
	{
		public int AvatarId;
		public int Exp;
		public Int16 Level;
		public int AvatarPoint;
		public int NeedAvatarPoint;
	}

	/// <summary>A summon ticket the player holds: its name, sprite, validity text and count.</summary>
	public class Ticket
	{
		public string TicketName;
		public string SpriteName;
		public string FromTo;
		public int NumberOfTicket;
	}

	public class TicketListReceiveType
	{
		public List<Ticket> Tickets;
	}

	public class TicketListRequest : DataRetrieveRemoteFeature<object, TicketListReceiveType>
	{
		public TicketListRequest() : base()
		{
			entryPoint = "api/GearSummon/Tickets";
			type = FeatureTypes.PreValidated;
			mode = FeatureModes.SingleAction;
			orderingPolicy = OrderingPolicies.ProcessUnordered;
			config.requestType = HttpRequest.RequestTypes.GET;
		}
	}

	/// <summary>One summon result.</summary>
	public class ResultItem
	{
	}
}
