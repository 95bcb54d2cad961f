using System;

/// <summary>A key and its value, as the inspector keeps them in a list.</summary>
[Serializable]
public class SerializablePairStringString
{
	public string key;
	public string value;
}
