// Stand-in for the JSONObject plug-in: parses JSON through Newtonsoft.Json and exposes the members the
// game reads (GetField, b, str).
using Newtonsoft.Json.Linq;

public class JSONObject
{
	readonly JToken m_Token;

	public JSONObject(string json) : this(JToken.Parse(json)) { }
	JSONObject(JToken token) { m_Token = token; }

	/// <summary>The named field of an object, or null when there is none.</summary>
	public JSONObject GetField(string name)
	{
		JObject obj = m_Token as JObject;
		JToken field;
		return obj != null && obj.TryGetValue(name, out field) ? new JSONObject(field) : null;
	}

	public bool b { get { return m_Token.Type == JTokenType.Boolean && (bool)m_Token; } }
	public string str { get { return m_Token.Type == JTokenType.String ? (string)m_Token : null; } }
}
