// Stand-in for the game engine's asset bundles. A bundle's content is one asset as Assets/Resources
// holds it: prefab JSON gives a GameObject, anything else a TextAsset.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly Object m_MainAsset;

		AssetBundle(byte[] content)
		{
			string text = new UTF8Encoding(false).GetString(content).TrimStart('\uFEFF');
			JObject prefab = null;
			if (text.TrimStart().StartsWith("{"))
				try { prefab = JObject.Parse(text); } catch (Exception) { }
			if (prefab != null && (prefab["components"] != null || prefab["children"] != null)) m_MainAsset = Prefab.Read(text, (string)prefab["name"]);
			else m_MainAsset = new TextAsset(content);
		}

		public static AssetBundle CreateFromMemoryImmediate(byte[] binary) { return binary == null ? null : new AssetBundle(binary); }
		public static AssetBundle CreateFromFile(string path) { return File.Exists(path) ? new AssetBundle(File.ReadAllBytes(path)) : null; }

		public Object mainAsset { get { return m_MainAsset; } }

		public Object[] LoadAll(Type type)
		{
			Object asset = m_MainAsset is GameObject && typeof(Component).IsAssignableFrom(type) ? ((GameObject)m_MainAsset).GetComponent(type) : m_MainAsset;
			return type.IsInstanceOfType(asset) ? new[] { asset } : new Object[0];
		}

		public void Unload(bool unloadAllLoadedObjects) { m_Destroyed = true; }
	}

	public enum SystemLanguage { English = 10, Japanese = 22 }

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	/// <summary>The device: STUB_DEVICE_ID names its unique id; memory is a phone's.</summary>
	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get { return Environment.GetEnvironmentVariable("STUB_DEVICE_ID") ?? "0f8fad5bd9cb469fa165f7c6fa3bd9d5"; }
		}
		public static int systemMemorySize { get { return 2048; } }
	}
}
