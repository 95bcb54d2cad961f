// Stand-in for the MiniJSON parser: JSON to Dictionary<string, object>, List<object>, string, long,
// double, bool and null, parsed by Newtonsoft.Json.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>The value of the JSON text, or null when it is not JSON.</summary>
		public static object Deserialize(string json)
		{
			try { return ToObject(JToken.Parse(json)); }
			catch (Newtonsoft.Json.JsonReaderException) { return null; }
		}

		static object ToObject(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object: return ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToObject(p.Value));
				case JTokenType.Array: return token.Select(ToObject).ToList();
				case JTokenType.Integer: return (long)token;
				case JTokenType.Float: return (double)token;
				case JTokenType.Boolean: return (bool)token;
				case JTokenType.Null: return null;
				default: return (string)token;
			}
		}
	}
}
