using System;
using System.Text.RegularExpressions;

public partial class Utility
{
	/// <summary>
	/// Guid.TryParse for the engine's .NET 3.5 profile: 32 hex digits, plain or in 8-4-4-4-12 groups,
	/// the grouped form optionally in braces or parentheses.
	/// </summary>
	public static bool TryParseStrToGuid(string str, out Guid guid)
	{
		guid = Guid.Empty;
		if (string.IsNullOrEmpty(str))
			return false;

		string s = str.Trim();
		if (!Regex.IsMatch(s, @"^([0-9A-Fa-f]{32}|[0-9A-Fa-f]{8}(-[0-9A-Fa-f]{4}){3}-[0-9A-Fa-f]{12}|\{[0-9A-Fa-f]{8}(-[0-9A-Fa-f]{4}){3}-[0-9A-Fa-f]{12}\}|\([0-9A-Fa-f]{8}(-[0-9A-Fa-f]{4}){3}-[0-9A-Fa-f]{12}\))$"))
			return false;

		guid = new Guid(s);
		return true;
	}
}
