/*
 * Checks the GUI manager, screen stack and scene manager through the running player loop. It
 * covers boot order, the back key, popup input blocking, node caching, depth order, transition
 * call order, scene-placed nodes and camera depths. Small subclasses count prefab loads or log
 * scene and transition calls into one shared static list, so the order of manager calls can be
 * asserted. The static counter and list are reset in the tests that read them.
 */
using System.Collections.Generic;
using System.Linq;
using Sydaza;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Game.Tests
{
	public class ScreenTests : PlayerLoop
	{
		static GUIManager Gui { get { return GUIManager.Instance; } }

		[Fact]
		public void BootstrapShowsTheLoadingViewThenTheHomeScreenUnderTheHud()
		{
			StartServer();
			Engine.LoadScene("root");
			// From the root scene the loading view shows first and is gone once home is visible.
			// The HUD has a greater depth than the home screen, and HomeGUI is on top of the
			// stack.
			Assert.True(RunUntil(() => Gui != null && Gui.GetVisible(LoadingViewController.GUI_NAME) != null));
			Assert.True(RunUntil(() => Application.loadedLevelName == "home" && Gui.GetVisible(HomeGUI.GUI_NAME) != null));
			Assert.Null(Gui.GetVisible(LoadingViewController.GUI_NAME));
			Assert.False(LoadingViewController.Instance.tipController.gameObject.activeSelf);
			LabyrinthHUD hud = (LabyrinthHUD)Gui.GetVisible("LabyrinthHUD");
			Assert.True(hud.gameObject.activeInHierarchy && hud.backButton.activeSelf && hud.homeButton.activeSelf);
			Assert.IsType<HomeGUI>(StackControllerGenerics.PeekTop());
			Assert.True(Gui.GetDepth(hud) > Gui.GetDepth(Gui.GetVisible(HomeGUI.GUI_NAME)));
		}

		[Fact]
		public void BackKeyPopsTheTopScreenAndLeavesTheLastOne()
		{
			BootToHome();
			LabyrinthHUD hud = (LabyrinthHUD)Gui.GetVisible("LabyrinthHUD");
			// Pushing a second screen hides the home screen. A back press right after the push
			// leaves the new screen on top.
			HomeGUI second = hud.Push<HomeGUI, HomeGUILoader>("SecondScreen", 0);
			Assert.Null(Gui.GetVisible(HomeGUI.GUI_NAME));
			PressBack();
			Assert.Same(second, StackControllerGenerics.PeekTop());

			// Three frames pass before each later press. Back then pops the second screen, and
			// back on the last screen leaves it visible.
			for (int i = 0; i < 3; i++) Engine.Step(1f / 30f);
			PressBack();
			Assert.Null(Gui.GetVisible("SecondScreen"));
			Assert.Equal(HomeGUI.GUI_NAME, StackControllerGenerics.PeekTop().name);
			for (int i = 0; i < 3; i++) Engine.Step(1f / 30f);
			PressBack();
			Assert.NotNull(Gui.GetVisible(HomeGUI.GUI_NAME));
		}

		/// <summary>
		/// Presses Escape and steps one frame so the press is processed.
		/// </summary>
		static void PressBack()
		{
			Input.Press(KeyCode.Escape);
			Engine.Step(1f / 30f);
		}

		[Fact]
		public void PopupBlocksGuiInputUntilTheLastPopupGoes()
		{
			BootToHome();
			UICamera guiCamera = Gui.cameraGUI.GetComponent<UICamera>();
			// The GUI camera receives only the GUI layer. While any popup is shown its mask is 0,
			// and the mask comes back only after the second popup hides.
			Assert.Equal(1 << GUIManager.layerGUI, (int)guiCamera.eventReceiverMask);

			MessageBoxUI first = MessageBoxUI.ShowMessage("first", MessageBoxUI.Style.OkOnly);
			MessageBoxUI second = MessageBoxUI.ShowMessage("second", MessageBoxUI.Style.OkOnly);
			Assert.Equal(0, (int)guiCamera.eventReceiverMask);
			Assert.Equal(GUIManager.layerPopup, first.gameObject.layer);
			first.Hide();
			Assert.Equal(0, (int)guiCamera.eventReceiverMask);
			second.Hide();
			Assert.Equal(1 << GUIManager.layerGUI, (int)guiCamera.eventReceiverMask);
		}

		class CountingLoader : PrefabLoader
		{
			/// <summary>
			/// Static, so the count covers every CountingLoader instance and must be reset before
			/// use.
			/// </summary>
			public static int loads;
			protected override Object Load() { loads++; return Resources.Load("UI/Home/HomeGUI"); }
		}

		[Fact]
		public void CachedNodeIsReusedAndEachLoaderLoadsItsPrefabOnce()
		{
			BootToHome();
			CountingLoader.loads = 0;
			// Two names share one loader type, yet the prefab is loaded once. Hidden node A comes
			// back from the cache by name, and only after Destroy does Load build a new node.
			HomeGUI a = Gui.Load<HomeGUI, CountingLoader>("A");
			HomeGUI b = Gui.Load<HomeGUI, CountingLoader>("B");
			Gui.Hide(a, false);
			Assert.Same(a, Gui.Load<HomeGUI, CountingLoader>("A"));
			Assert.Same(a, Gui.GetCached("A"));
			Assert.NotSame(a, b);
			Assert.Equal(1, CountingLoader.loads);
			Gui.Destroy("A");
			Assert.Null(Gui.GetCached("A"));
			Assert.NotSame(a, Gui.Load<HomeGUI, CountingLoader>("A"));
		}

		[Fact]
		public void DepthOrderFollowsShowOrder()
		{
			BootToHome();
			HomeGUI a = Gui.Load<HomeGUI, HomeGUILoader>("A");
			HomeGUI b = Gui.Load<HomeGUI, HomeGUILoader>("B");
			Engine.Step(1f / 30f);
			// The node shown later has the smaller z. ShowOnTop and ShowAbove each change that
			// order by the next frame.
			Assert.True(b.depthTransform.position.z < a.depthTransform.position.z);
			Gui.ShowOnTop(a);
			Engine.Step(1f / 30f);
			Assert.True(a.depthTransform.position.z < b.depthTransform.position.z);
			Gui.ShowAbove(b, a);
			Engine.Step(1f / 30f);
			Assert.True(b.depthTransform.position.z < a.depthTransform.position.z);
		}

		class RecordingNode : SceneNode
		{
			public static List<string> calls = new List<string>();
			public override void OnSceneEnter() { calls.Add("enter " + name); }
			public override void OnSceneExit() { calls.Add("exit " + name); }
		}

		class RecordingTransition : SceneTransitionController
		{
			public override void TransitionOutDoStart(SceneNode node) { RecordingNode.calls.Add("out " + node.name); }
			public override void OnDoLoadScene() { RecordingNode.calls.Add("load"); }
			public override void TransitionInDoStart(SceneNode node) { RecordingNode.calls.Add("in " + node.name); }
			public override void CleanUp() { RecordingNode.calls.Add("cleanup"); }
		}

		[Fact]
		public void SceneManagerLeavesEntersAndDrivesTheTransitionInOrder()
		{
			Engine.RegisterScene("a", () => new GameObject("A").AddComponent<RecordingNode>());
			Engine.RegisterScene("b", () => new GameObject("B").AddComponent<RecordingNode>());
			RecordingNode.calls.Clear();
			Engine.LoadScene("a");
			// DontDestroyOnLoad keeps the transition alive across the load. The expected order
			// runs out-transition and load before the old node exits, and the new node enters
			// before the in-transition and cleanup.
			var keep = new GameObject("Transition");
			Object.DontDestroyOnLoad(keep);
			var transition = keep.AddComponent<RecordingTransition>();
			transition.Begin();
			SceneManager.Instance.LoadScene("b", transition);
			Assert.True(RunUntil(() => RecordingNode.calls.Contains("cleanup")));
			Assert.Equal(new[] { "enter A", "out A", "load", "exit A", "enter B", "in B", "cleanup" }, RecordingNode.calls);
		}

		[Fact]
		public void SceneLoaderShowsItsNodesInEditorDepthOrder()
		{
			// Two HomeGUI nodes are placed under a GUISceneLoader with editor depths 2 and 1, in
			// that child order.
			Engine.RegisterScene("placed", () => {
				var loader = new GameObject("GUISceneLoader");
				loader.AddComponent<UICamera>();
				loader.AddComponent<GUISceneLoader>();
				foreach (int depth in new[] { 2, 1 })
				{
					var node = (GameObject)Object.Instantiate(Resources.Load("UI/Home/HomeGUI"));
					node.name = "Placed" + depth;
					node.GetComponent<HomeGUI>().editorDepth = depth;
					node.transform.parent = loader.transform;
				}
			});
			Assert.NotNull(GameManagers.Instance);
			Engine.LoadScene("placed");
			// After two frames the loader object is gone, and depth follows editorDepth rather
			// than child order.
			Engine.Step(1f / 30f);
			Engine.Step(1f / 30f);
			Assert.Null(GameObject.Find("GUISceneLoader"));
			Assert.True(Gui.GetDepth(Gui.GetVisible("Placed2")) > Gui.GetDepth(Gui.GetVisible("Placed1")));
		}

		[Fact]
		public void CamerasGoOnTopAndInteractionAndHideAllWork()
		{
			BootToHome();
			// With a scene camera at depth 3, MakeGUICameraOnTop puts the GUI camera at 4 and the
			// popup camera at 5.
			new GameObject("SceneCamera").AddComponent<Camera>().depth = 3;
			Gui.MakeGUICameraOnTop();
			Assert.Equal(4f, Gui.cameraGUI.GetComponent<Camera>().depth);
			Assert.Equal(5f, Gui.cameraPopup.GetComponent<Camera>().depth);

			Gui.SetActiveUIInteraction(false);
			Assert.Equal(0, (int)Gui.cameraGUI.GetComponent<UICamera>().eventReceiverMask);
			Gui.SetActiveUIInteraction(true);
			Assert.Equal(1 << GUIManager.layerGUI, (int)Gui.cameraGUI.GetComponent<UICamera>().eventReceiverMask);

			// HideAll leaves no visible GUI and deactivates the GUI camera object, but the home
			// node stays cached.
			Gui.HideAll(false);
			Assert.Equal(0, Gui.NumberOfVisibleGUIs);
			Assert.False(Gui.cameraGUI.gameObject.activeSelf);
			Assert.NotNull(Gui.GetCached(HomeGUI.GUI_NAME));
		}
	}
}
