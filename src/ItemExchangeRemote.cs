/*
 * Declares the data shapes and request setup for two item-exchange server calls: a GET that
 * returns exchange items, remaining exchange details, exchange event models and available event
 * materials, and a POST that runs an exchange and returns materials, remaining details and a
 * reward. Each nested Request fixes its entry point, feature type, mode, ordering and HTTP method
 * in its constructor, typed by its sibling Send and Receive classes.
 */
using System;
using System.Collections.Generic;
using Sydaza;
using UnityEngine;

public static class ItemExchangeRemote
{
	public class GetList
	{
		public class Send
		{
			public override String ToString ()
			{
				return String.Format ("");
			}
		}

		public class Receive
		{
			public List<ExchangeItemEquipModel> UserExchangeItems;
			public List<ItemExchangeDetailModel> ItemExchangeRemain;
			public List<ItemExchangeEventModel> ItemExchangeMaster;
			public AvailableExchangeEventMaterialsModel[] AvailableExchangeEventMaterials;
		}

		public class Request : DataRetrieveRemoteFeature<Send, Receive>
		{
			public Request () : base ()
			{
				entryPoint = "api/ItemExchange/Get";
				type = FeatureTypes.PreValidated;
				mode = FeatureModes.SingleAction;
				orderingPolicy = OrderingPolicies.ProcessUnordered;

				config.requestType = HttpRequest.RequestTypes.GET;
			}
		}
	}

	public class ExecuteExchange
	{
		public class Send
		{
			public int ExchangeEventId;
			public int ExchangeId;
			public int ExchangeNum;
		}

		public class Receive
		{
			public List<UserExchangeMaterial> UserExchangeMaterials;
			/// <summary>
			/// Uses the same element type as GetList's ItemExchangeRemain.
			/// </summary>
			public List<ItemExchangeDetailModel> ItemExchangeRemain;
			public ExchangeReward Reward;
		}

		public class Request : DataRetrieveRemoteFeature<Send, Receive>
		{
			public Request () : base ()
			{
				entryPoint = "api/ItemExchange/Exchange";
				type = FeatureTypes.PreValidated;
				mode = FeatureModes.SingleAction;
				orderingPolicy = OrderingPolicies.ProcessUnordered;

				config.requestType = HttpRequest.RequestTypes.POST;
			}
		}
	}

	public class UserExchangeMaterial
	{
		public DropCategory ItemCategory;
		public int ItemId;
		public int ItemNum;
	}

	/// <summary>
	/// Adds no fields, so a reward has the same category, id and number fields as a material.
	/// </summary>
	public class ExchangeReward : UserExchangeMaterial
	{
	}
}
