// The start's scene list: for each scene name the game loads, the objects that carry its controller.
using Edge.Scene;
using UnityEngine;
using UnityEngine.Host;

namespace PlayerStart
{
	public static class Scenes
	{
		public static void Register()
		{
			Engine.RegisterScene("root", () => {
				var camera = new GameObject("UICamera");
				camera.AddComponent<Camera>();
				camera.AddComponent<UICamera>();
				var root = new GameObject("Root");
				var logo = new GameObject("CriWareLogo");
				logo.transform.parent = root.transform;
				root.AddComponent<AlertDialog>();
				root.AddComponent<RootSceneController>().CriWareLogoView = logo;
				Object.Instantiate(Resources.Load("CriWare/CriSoundManager")).name = "CriSoundManager";
			});
			Engine.RegisterScene("bootstrap", () => {
				var bootstrap = new GameObject("BootstrapSceneController");
				bootstrap.AddComponent<Sydaza.SceneNode>();
				bootstrap.AddComponent<BootstrapSceneController>();
				new GameObject("GameFlowManager").AddComponent<GameFlowManager>().bootOnStart = true;
			});
			Engine.RegisterScene("home", () => new GameObject("HomeSceneController").AddComponent<HomeSceneController>());
			Engine.RegisterScene("play", () => Object.Instantiate(Resources.Load("Battle/PlayScene")).name = "PlayScene");
			Engine.RegisterScene("giftbox", () => new GameObject("GiftboxSceneController").AddComponent<GiftboxSceneController>());
			Engine.RegisterScene("equipment", () => new GameObject("EquipmentSceneController").AddComponent<EquipmentSceneController>());
		}
	}
}
