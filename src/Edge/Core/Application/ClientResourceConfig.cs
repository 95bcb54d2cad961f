/*
 * Reads the build's version and environment from a JSON text asset on the first GetInstance call,
 * then hands back that same object on every later call, so the asset is parsed only once per run.
 */
using UnityEngine;

namespace Edge.Core.Application {
	/// <summary>
	/// The build's own settings (version and environment), read once from the settings asset
	/// Resources/ClientResourceConfig.
	/// </summary>
	public class ClientResourceConfig {
		private static ClientResourceConfig instance;

		public string BuildVersion { get; private set; }
		public GameSetting.BuildEnvironmentType BuildEnvironment { get; private set; }

		public static ClientResourceConfig GetInstance() {
			if (instance == null) {
				var asset = Resources.Load<TextAsset>("ClientResourceConfig");
				var json = new JSONObject(asset.text);
				instance = new ClientResourceConfig();
				instance.BuildVersion = json.GetField("BuildVersion").str;
				// Enum.Parse matches the text against the member names of BuildEnvironmentType,
				// case-sensitively, and throws on any other text.
				instance.BuildEnvironment = (GameSetting.BuildEnvironmentType)System.Enum.Parse(
					typeof(GameSetting.BuildEnvironmentType), json.GetField("BuildEnvironment").str);
			}
			return instance;
		}
	}
}
