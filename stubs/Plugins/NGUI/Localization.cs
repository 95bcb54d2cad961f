// Stand-in for the NGUI 2.x localization: the key -> text dictionary of the current language; setting
// it tells every UI object (OnLocalize) to take its text again.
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

	public void Set(string languageName, Dictionary<string, string> dictionary)
	{
		mDictionary = dictionary;
		currentLanguage = languageName;
		foreach (GameObject root in Engine.Roots()) root.BroadcastMessage("OnLocalize", this, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>The text of a key, or the key itself when there is none.</summary>
	public string Get(string key)
	{
		string value;
		return key != null && mDictionary.TryGetValue(key, out value) ? value : key;
	}
}
