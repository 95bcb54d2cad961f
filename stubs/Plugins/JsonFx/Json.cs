// Stand-in for the JsonFx JSON library: JsonReader/JsonWriter over public fields and properties, handed
// on to Newtonsoft.Json; members marked [JsonIgnore] are left out.
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class JsonIgnoreAttribute : Attribute { }

	class IgnoringResolver : DefaultContractResolver
	{
		internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new IgnoringResolver() };

		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty property = base.CreateProperty(member, memberSerialization);
			if (member.IsDefined(typeof(JsonIgnoreAttribute), true)) property.Ignored = true;
			return property;
		}
	}

	public static class JsonReader
	{
		/// <summary>The value the JSON text holds; no text holds nothing (default).</summary>
		public static T Deserialize<T>(string value)
		{
			return string.IsNullOrEmpty(value) ? default(T) : JsonConvert.DeserializeObject<T>(value, IgnoringResolver.Settings);
		}
	}

	public static class JsonWriter
	{
		public static string Serialize(object value) { return JsonConvert.SerializeObject(value, IgnoringResolver.Settings); }
	}
}
