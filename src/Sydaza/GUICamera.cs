/*
 * Builds an orthographic camera that draws only one layer and sends UICamera events only to that
 * layer. Create must be called to set that layer and the listener. When forceUpdateDepth is set,
 * the next pre-render passes the layer to the listener once and then clears the flag.
 */
using UnityEngine;

namespace Sydaza
{
	public class GUICamera : MonoBehaviour
	{
		[SerializeField][HideInInspector] int _renderLayer;
		public bool forceUpdateDepth;
		private GUIRenderListener renderListener;

		public GUICamera()
		{
		}

		public static GUICamera Create(int layer, GUIRenderListener renderListener)
		{
			var camera = new GameObject ("Camera");
			var cameraComponent = camera.AddComponent<Camera> ();
			cameraComponent.depth = 10f;
			cameraComponent.backgroundColor = Color.grey;
			// Turns the layer index into a one-bit mask: for example, layer 8 gives 256.
			cameraComponent.cullingMask = (1 << layer);
			cameraComponent.orthographicSize = 1f;
			cameraComponent.orthographic = true;
			// A negative near plane with a far plane of 2 keeps objects up to two units in front
			// of or behind the camera.
			cameraComponent.nearClipPlane = -2f;
			cameraComponent.farClipPlane = 2f;
			// Only depth is cleared, so this camera at depth 10 draws over cameras with a lower
			// depth.
			cameraComponent.clearFlags = CameraClearFlags.Depth;
			cameraComponent.useOcclusionCulling = false;
			var ngui = camera.AddComponent<UICamera> ();
			ngui.eventReceiverMask = (1 << layer);

			GUICamera guiCamera = camera.AddComponent<GUICamera> ();
			guiCamera.renderLayer = layer;
			guiCamera.renderListener = renderListener;
			return guiCamera;
		}

		
		public int renderLayer {
			get { return _renderLayer; }
			private set { _renderLayer = value; }
		}

		public void SetGUIRenderListener(GUIRenderListener renderListener)
		{
			this.renderListener = renderListener;
		}

		// Use this for initialization
		void Start ()
		{
		
		}
		
		
		// Update is called once per frame
		void Update ()
		{
		
		}

		void OnPreRender ()
		{
			// The flag is reset after one call, so each request causes a single depth update.
			if (renderListener != null && forceUpdateDepth) {
				renderListener.OnGUICameraUpdateDepth(renderLayer);
				forceUpdateDepth = false;
			}
		}
	}
}
