// Stand-in for the NGUI 2.x localization: a key = value dictionary loaded from a text asset; a load
// tells every UI object (OnLocalize) to take its text again.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Host;

public class Localization : MonoBehaviour
{
	static Localization mInstance;
	Dictionary<string, string> mDictionary = new Dictionary<string, string>();

	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = FindObjectOfType<Localization>();
				if (mInstance == null)
				{
					GameObject go = new GameObject("_Localization");
					DontDestroyOnLoad(go);
					mInstance = go.AddComponent<Localization>();
				}
			}
			return mInstance;
		}
	}

	public string currentLanguage { get; private set; }

	/// <summary>Reads "KEY = value" lines ("\n" in a value is a new line); other lines are skipped.</summary>
	public void Load(TextAsset asset)
	{
		var dictionary = new Dictionary<string, string>();
		foreach (string line in asset.text.Split('\n'))
		{
			int eq = line.IndexOf('=');
			if (eq <= 0 || line.StartsWith("//")) continue;
			dictionary[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
		mDictionary = dictionary;
		currentLanguage = asset.name;
		foreach (GameObject root in Engine.Roots()) root.BroadcastMessage("OnLocalize", this, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>The text of a key, or the key itself when there is none.</summary>
	public string Get(string key)
	{
		string value;
		return key != null && mDictionary.TryGetValue(key, out value) ? value : key;
	}
}
