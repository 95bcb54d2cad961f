/*
 * Manages the NGUI screens. Each screen prefab is loaded through a PrefabLoader type, instantiated
 * once and cached by name, and visible nodes are kept in an ordered list whose index is the
 * stacking order, last on top. Screens use the GUI layer and popups the GUIPopup layer, each drawn
 * by its own GUICamera. Per-layer visible counters switch those cameras on and off and block GUI
 * input while any popup shows. The cameras call back through GUIRenderListener, and RefreshDepth
 * then spaces nodes along z by list order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Sydaza {
    public class GUIManager : MonoBehaviour, GUIRenderListener {

		private const string GUI_LAYER_NAME = "GUI";
		private const string POPUP_LAYER_NAME = "GUIPopup";

		private static GUIManager instance = null;

		public static int layerGUI
		{
			get
			{
				// NameToLayer yields -1 when the project lacks the layer; the error is logged but
				// -1 is still returned.
				int layer = LayerMask.NameToLayer(GUI_LAYER_NAME);
				if (layer == -1){
					Debug.LogError(string.Format("Please create a Layer with name \"{0}\"", GUI_LAYER_NAME));
				}
				return layer;
			}
		}
		public static int layerPopup
		{
			get
			{
				int layer = LayerMask.NameToLayer(POPUP_LAYER_NAME);
				if (layer == -1){
					Debug.LogError(string.Format("Please create a Layer with name \"{0}\"", POPUP_LAYER_NAME));
				}
				return layer;
			}
		}
		
		[SerializeField]
		[HideInInspector]
		private Transform m_GUIRoots;
		
		[HideInInspector]
		[SerializeField]
		private GUICamera m_cameraGUI;
		[HideInInspector]
		[SerializeField]
		private GUICamera m_cameraPopup;
		
		[SerializeField]
		private float m_zStepBetweenGUIs = 0.2f;
		
		/// <summary>
		/// Keyed by the name given at load or Cache time, which also becomes the GameObject name.
		/// </summary>
		private Dictionary<string, GUINode> m_cachedNodes = new Dictionary<string, GUINode>();
		
		/// <summary>
		/// Keyed by the PrefabLoader subclass name, so each loader type's prefab is loaded once.
		/// </summary>
		private Dictionary<string, Object> m_cachedPrefabs = new Dictionary<string, Object>();
		
		/// <summary>
		/// Holds both layers in one list, bottom to top; GetDepth returns indexes into it.
		/// </summary>
		private List<GUINode> m_visibleNodes = new List<GUINode>();
		private int m_numberOfVisibleGUIs;
		private int m_numberOfVisiblePopups;
		
		#region Property
		public Transform GUIRoots{
			get { return m_GUIRoots; }
			private set { m_GUIRoots = value; }
		}
		
		public GUICamera cameraGUI{
			get { return m_cameraGUI; }
			private set { m_cameraGUI = value; }
		}
		
		public GUICamera cameraPopup{
			get { return m_cameraPopup; }
			private set { m_cameraPopup = value; }
		}
		
		#endregion
		
		public static GUIManager Instance{
			get{ 
				// Only logs; callers still get null before Create or Awake has run.
				if(instance == null){
					Debug.LogError("GUIManager is not initialized yet!");
				}
				return instance; 
			}
		}
		
		public static GUIManager Create(){
			// Any GUIManager already in the scene is reused as is. Otherwise AddComponent runs
			// Awake, which registers the instance, and the cameras and GUIRoots are built and
			// assigned before Start configures them.
			GUIManager gMgr = FindObjectOfType(typeof(GUIManager)) as GUIManager;
			if(gMgr == null){
                
					//Root Object
					GameObject goMgr = new GameObject(typeof(GUIManager).ToString());
					gMgr = goMgr.AddComponent<GUIManager>();
                
					GUICamera camForGUI = GUICamera.Create(layerGUI, gMgr);
					camForGUI.name = "CameraGUI";
					camForGUI.transform.parent = goMgr.transform;
					camForGUI.transform.localPosition = Vector3.zero;
					camForGUI.transform.localScale = Vector3.one;

					GUICamera camForPopup = GUICamera.Create(layerPopup, gMgr);
					camForPopup.name = "CameraPopup";
					camForPopup.transform.parent = goMgr.transform;
					camForPopup.transform.localPosition = Vector3.zero;
					camForPopup.transform.localScale = Vector3.one;
                
					//GUIRoots
					GameObject goGUIRoots = new GameObject("GUIRoots");
					goGUIRoots.transform.parent = goMgr.transform;
					goGUIRoots.transform.localPosition = Vector3.zero;
					goGUIRoots.transform.localScale = Vector3.one;
					
					gMgr.GUIRoots = goGUIRoots.transform;
					gMgr.cameraGUI = camForGUI;
					gMgr.cameraPopup = camForPopup;
				}
			return gMgr;
		}
		
		public void SetZStepBetweemGUI(float step){
			m_zStepBetweenGUIs = step;
		}
		
		public void MakeGUICameraOnTop(){
			// Any camera except the popup camera feeds the highest depth unless it carries
			// IgnoreCameraDepth, and clearAll stays true only if none of them is enabled and
			// active. Every camera besides the two GUI cameras loses the GUI and popup layers from
			// its culling mask; with layerGUI 8 the mask is ANDed with ~256. Example: highest
			// depth 2 gives the GUI camera 3 and the popup camera 4.
			Camera[] cams = FindObjectsOfType(typeof(Camera)) as Camera[];
			float highestDepth = -1;
			bool clearAll = true;
			
			Camera popupCam = cameraPopup.GetComponent<Camera>();
			Camera guiCam = cameraGUI.GetComponent<Camera>();
			
			foreach(Camera cam in cams){
				if(cam != popupCam){
					if(cam.gameObject.GetComponent<IgnoreCameraDepth>() == null){
						highestDepth = Mathf.Max(highestDepth, cam.depth);
					}
					if(cam.enabled && NGUITools.GetActive(cam.gameObject)){ clearAll = false; }

                    if (cam.gameObject != cameraGUI.gameObject)
                    {
                        cam.cullingMask = cam.cullingMask & ~(1 << (GUIManager.layerGUI % 32));
                        cam.cullingMask = cam.cullingMask & ~(1 << (GUIManager.layerPopup % 32));
                    }
				}
			}
			if(guiCam != null){
				guiCam.depth = highestDepth + 1;
				guiCam.clearFlags = clearAll? CameraClearFlags.SolidColor: CameraClearFlags.Depth;
			}
			else{
				Debug.LogError("Missing NGUI Camera! Something went wrong!!");
			}
			if(popupCam != null){
				popupCam.depth = highestDepth + 2;
				popupCam.clearFlags = CameraClearFlags.Depth;
			}
			else{
				Debug.LogError("Missing NGUI Camera for popup! Something went wrong!!");
			}
		}
		
		public void SetActiveUIInteraction(bool active){
			UICamera guiCam = cameraGUI.GetComponent<UICamera>();
			// A mask of 0 makes the NGUI camera deliver no events to that layer.
			guiCam.eventReceiverMask = active? (1 << layerGUI): 0;
			
			UICamera popupCam = cameraPopup.GetComponent<UICamera>();
			popupCam.eventReceiverMask = active? (1 << layerPopup): 0;
		}
		
		//Try to load GUINode with GUI name from cache
		//if not cached yet, try to load prefab with prefabName and instantiate as a new GameObject
		//guiName is the name of GameObject
		//prefabName is the class name of PrefabLoader used to load the GUI
		public T Load<T, U>(string guiName) where T : GUINode where U : PrefabLoader, new()
		{
			// Show here always brings the node to the top, even if it was already visible.
			T instanceNode = LoadNodeAndCache<T, U>(guiName);
			
			if(instanceNode != null){
				Show(instanceNode);
			}
			
			return instanceNode;
		}

		public T LoadPopup<T, U>(string popupName) where T : GUINode where U : PrefabLoader, new()
		{
			T instanceNode = LoadNodeAndCache<T, U>(popupName);
			
			//Try to find the node in visible list, and bring the node to top
			if(instanceNode != null){
				ShowPopup(instanceNode);
			}
			
			return instanceNode;
		}
		
		public void Show(GUINode gui, bool showTop)
		{
			bool alreadyVisible = ShowNode(gui);
			// A newly shown node always goes to the top; an already visible one moves only when
			// showTop is set.
			if(!alreadyVisible || showTop){
				ShowOnTop(gui);
			}
		}
		
		public void Show(GUINode gui)
		{
			Show(gui, true);
		}
		
		public void ShowPopup(GUINode popup, bool showTop)
		{
			bool alreadyVisible = ShowNode(popup, true);
			if(!alreadyVisible || showTop){
				ShowOnTop(popup);
			}
		}
		
		public void ShowPopup(GUINode popup)
		{
			ShowPopup(popup, true);
		}
		
		public void Hide(GUINode gui, bool destroy)
		{
			// Destroying also drops the node from the cache, so a later Load creates a new
			// instance.
			if(destroy) { Destroy(gui); } 
			else {
			 	bool removed = m_visibleNodes.Remove(gui);
				// Nodes that were not visible are left untouched. Any node not on the GUI layer
				// counts as a popup.
				if(removed){
					gui.gameObject.SetActive(false);
					if(gui.gameObject.layer == GUIManager.layerGUI){
						m_numberOfVisibleGUIs --;
						if(m_numberOfVisibleGUIs == 0) { cameraGUI.gameObject.SetActive(false); }
					}
					else{
						m_numberOfVisiblePopups --;
						// When the last popup goes, GUI input comes back and the popup camera is
						// turned off.
						if(m_numberOfVisiblePopups == 0){
							UICamera guiCam = m_cameraGUI.GetComponent<UICamera>();
							guiCam.eventReceiverMask = 1 << GUIManager.layerGUI;
							cameraPopup.gameObject.SetActive(false);
						}
					}
				}
			}
		}

		public void Destroy(GUINode gui)
		{
			// Unity's null check also catches nodes whose object is already destroyed.
			if(gui == null || gui.transform == null){ return; }

			bool removedVisible = ReleaseGUI(gui);
		
			if(removedVisible){
				gui.gameObject.SetActive(false);
				if(gui.gameObject.layer == GUIManager.layerGUI){
					m_numberOfVisibleGUIs --;
				}
				else{
					m_numberOfVisiblePopups --;
					if(m_numberOfVisiblePopups == 0){
						UICamera guiCam = m_cameraGUI.GetComponent<UICamera>();
						guiCam.eventReceiverMask = 1 << GUIManager.layerGUI;
					}
				}
			}
			// Object.Destroy is named explicitly because this class's own Destroy overloads would
			// otherwise be chosen.
			if(gui.transform != null){ Object.Destroy(gui.gameObject); }
		}
		
		public void Destroy(string guiName)
		{
			GUINode gui;
			// Only cached nodes can be destroyed by name.
			if(m_cachedNodes.TryGetValue(guiName, out gui)){
				Destroy(gui);
			}
		}
		
		public void Hide(GUINode gui)
		{
			Hide(gui, true);
		}
		
		//Get and hide
		public void Hide(string guiName, bool destroy)
		{
			GUINode gui = GetVisible(guiName);
			if(gui != null){
				Hide(gui, destroy);
			}
		}
		
		public void HideAll(bool destroy = true)
		{
            // Iterates backwards because Hide removes entries from the list being walked.
            for (int i = m_visibleNodes.Count - 1; i >= 0; i--)
            {
                GUINode node = m_visibleNodes[i];
                Hide(node, destroy);
            }
		}
		
		public void Hide(string guiName)
		{
			Hide(guiName, true);
		}
		
		public T GetVisible<T>(string guiName) where T : GUINode
		{
			// Returns the first visible node with that object name that is also a T, or null.
			return m_visibleNodes.Find(
				delegate(GUINode obj) {
					return obj is T && obj.name.Equals(guiName);
				}
			) as T;
		}
		
		public GUINode GetVisible(string guiName)
		{
			return m_visibleNodes.Find(
				delegate(GUINode obj) {
					return obj.name.Equals(guiName);
				}
			);
		}
		
		public GUINode GetCached(string guiName)
		{
			GUINode gui = null;
			m_cachedNodes.TryGetValue(guiName, out gui);
			return gui;
		}
		
		public int GetDepth(GUINode gui)
		{
			// Nodes with their own camera report -1, as do nodes that are not visible.
			if(gui.useSelfCamera) { return -1; }
			
			return m_visibleNodes.FindIndex(
				delegate(GUINode obj) {
					return obj == gui;
				}
			);
		}
		
		//gui must be on here
		public void ShowOnTop(GUINode gui)
		{
			int depth = GetDepth(gui);
			if(depth >= 0){
				int lastIndex = m_visibleNodes.Count - 1;
				if(lastIndex != depth){
					// A null placeholder keeps the old index valid while the node is appended.
					// Example: [A,B,C] with B at 1 becomes [A,null,C,B], then [A,C,B].
					m_visibleNodes[depth] = null;
					m_visibleNodes.Add(gui);
					m_visibleNodes.RemoveAt(depth);
				}
				GUICamera gCam = gui.gameObject.layer == GUIManager.layerGUI ? m_cameraGUI : m_cameraPopup;
				// The flag is set on the camera of the node's layer.
				gCam.forceUpdateDepth = true;
			}
		}
		
		//both gui must be on here
		public void ShowAbove(GUINode guiAbove, GUINode guiBellow)
		{
			if(guiAbove.gameObject.layer != guiBellow.gameObject.layer){
				return;
			}
			
			int depthZAbove = GetDepth(guiAbove);
			int depthZBelow = GetDepth(guiBellow);
			// Nothing moves if the node is already above, not visible, or has its own camera.
			// Example: [A,B,C] with A above C becomes [null,B,C], then [null,B,C,A] after the
			// insert at 3, then [B,C,A].
			if(depthZAbove < depthZBelow && depthZAbove >= 0){
				m_visibleNodes[depthZAbove] = null;
				m_visibleNodes.Insert(depthZBelow + 1, guiAbove);
				m_visibleNodes.RemoveAt(depthZAbove);
				
				GUICamera gCam = guiAbove.gameObject.layer == GUIManager.layerGUI ? m_cameraGUI : m_cameraPopup;
				gCam.forceUpdateDepth = true;
			}
		}
		
		public void Cache(GUINode gui, string guiName)
		{
			GUINode cachedGUI;
			bool contained = m_cachedNodes.TryGetValue(guiName, out cachedGUI);
			if(contained){
				// Re-caching the same node under its name is a no-op; a different node replaces
				// the entry.
				if(gui != cachedGUI){
					Debug.LogWarning(string.Format("GUI cached: an entry with key {0} is going to be overwriten!", guiName));
					m_cachedNodes[guiName] = gui;
				}
			}
			else{
				m_cachedNodes.Add(guiName, gui);
			}
		}
		
		public void RefreshDepth(int layer)
		{
			int zIndex = 0;
			GUINode gui = null;
			// zIndex counts only nodes of the given layer without their own camera. Example:
			// [G1,P1,G2] on the GUI layer gives G1 z index 0 and G2 z index 1.
			for(int i = 0, iMax = m_visibleNodes.Count; i < iMax; i++){
				gui = m_visibleNodes[i];
				if(gui.useSelfCamera) { continue; }
				
				if(gui.gameObject.layer == layer){
					DepthUpdate(m_visibleNodes[i], zIndex);
					zIndex ++;
				}
			}
		}
		
		public void OnGUICameraUpdateDepth(int layer)
		{
			RefreshDepth(layer);
		}
		
		//LoadNodeAndCache will be used to load node, cache (if not cached before) and do nothing
		//The GUINode will return as a result with cast type T
		//T is the type of GUI node
		//U is the type of PrefabLoader to load the prefab
		private T LoadNodeAndCache<T, U>(string guiName) where T : GUINode where U : PrefabLoader, new()
		{
			GUINode cachedGUI;
			T instanceGUI = null;
			bool cached = m_cachedNodes.TryGetValue(guiName, out cachedGUI);
			if(cached){
				// The as-cast yields null when the cached node is not a T.
				instanceGUI = cachedGUI as T;
			}
			else{
				string prefabName = typeof(U).Name;
				Object prefabInstantiable;
				bool cachedPrefab = m_cachedPrefabs.TryGetValue(prefabName, out prefabInstantiable);
				if(!cachedPrefab){
					//Prefab not cached, will load prefab and cache it
					prefabInstantiable = new U().LoadPrefab();
					m_cachedPrefabs.Add(prefabName, prefabInstantiable);
				}
				//Instantiate as GO and check if is a legal GUI node
				GameObject go = Object.Instantiate(prefabInstantiable) as GameObject;
				// The prefab root must carry a T. Otherwise the instance is destroyed, nothing is
				// cached and null is returned.
				instanceGUI = go.GetComponent<T>();
				if(instanceGUI != null){
					go.name = guiName;
					DontDestroyOnLoad(go);
					m_cachedNodes.Add(guiName, instanceGUI);
				}
				else{
					Destroy(go);
				}
			}
			return instanceGUI;
		}
		
		public void ClearCachedPrefabs()
		{
			// Already instantiated nodes stay cached; only the next load of a new name reloads its
			// prefab.
			m_cachedPrefabs.Clear();
		}
		
		private bool ShowNode(GUINode gui, bool popup)
		{
			//Check if it has already been child of GUIRoots
			if(gui.transform.parent != GUIRoots){
				Vector3 scale = gui.transform.localScale;
				// Assigning parent keeps the world scale, so the local scale is restored
				// afterwards.
				gui.transform.parent = GUIRoots;
				gui.transform.localScale = scale;
				gui.transform.localPosition = Vector3.zero;
			}
			bool alreadyVisible = m_visibleNodes.Contains(gui);
			if(!alreadyVisible){
				m_visibleNodes.Add(gui);
				if(popup){ 
					m_numberOfVisiblePopups ++;
					// The first popup blocks GUI input and activates the popup camera.
					// MakeGUICameraOnTop runs only when the other camera had nothing visible, so
					// the first visible node of either kind places the cameras above the scene.
					if(m_numberOfVisiblePopups == 1){
						UICamera guiCam = m_cameraGUI.GetComponent<UICamera>();
						guiCam.eventReceiverMask = 0; // not receive any event when popup is showing
						
						cameraPopup.gameObject.SetActive(true);
						if(m_numberOfVisibleGUIs < 1) { MakeGUICameraOnTop(); }
					}
				}
				else { 
					m_numberOfVisibleGUIs ++;
					if(m_numberOfVisibleGUIs == 1) {
						cameraGUI.gameObject.SetActive(true);
						if(m_numberOfVisiblePopups < 1) { MakeGUICameraOnTop(); }
					}
				}
			}
			// Nodes with their own camera keep their layers.
			if(!gui.useSelfCamera) { UpdateLayer(gui, popup); }
			gui.gameObject.SetActive(true);
			UIPanel[] panels = gui.gameObject.GetComponentsInChildren<UIPanel>();
			foreach(UIPanel p in panels){ p.Refresh(); }
			
			return alreadyVisible;
		}
		
		private bool ShowNode(GUINode gui)
		{
			return ShowNode(gui, false);
		}
	
		//Update Layer for all child transform of gui
		private void UpdateLayer(GUINode gui, bool popup)
		{
			int layer = popup? GUIManager.layerPopup: GUIManager.layerGUI;
			// Passing true includes inactive children, so hidden parts also get the layer.
			Transform[] children = gui.GetComponentsInChildren<Transform>(true);
			foreach(Transform t in children){
				t.gameObject.layer = layer;
			}
		}
		
		private void UpdateLayer(GUINode gui)
		{
			UpdateLayer(gui, false);
		}
		
		//Do z-position update to gui.transform and depthTransform
		private void DepthUpdate(GUINode gui, int depth)
		{
			Vector3 pos = gui.transform.localPosition;
			// The node's own local z is zeroed, and depthTransform's world z then carries the
			// stacking. Step 0.2 at depth 2 gives -0.4.
			pos.z = 0;
			gui.transform.localPosition = pos;
				
			pos = gui.depthTransform.position;
			pos.z = -m_zStepBetweenGUIs * depth;
			gui.depthTransform.position = pos;
		}
		
		//Return if gui removed from visible nodes
		//Ever cached GUI will be released
		//Could be destroy after calling this function!!!
		private bool ReleaseGUI(GUINode gui)
		{
			bool removedVisible = m_visibleNodes.Remove(gui);
			
			//Cached nodes will be released
			m_cachedNodes.Remove(gui.name);
			return removedVisible;
		}
		
		private void SetupGUICamera(GUICamera cam, int layer)
		{
			cam.SetGUIRenderListener(this);
			
			UICamera guiCam = cam.GetComponent<UICamera>();
			if(guiCam == null){
				Debug.LogError("GUIManager missing NGUI Camera! Do setup again!");
				return;
			}
			// Both the event mask and the culling mask are limited to that single layer.
			guiCam.eventReceiverMask = 1 << layer;
			
			Camera nguiCam = guiCam.GetComponent<Camera>();
			if(nguiCam != null){ nguiCam.cullingMask = 1 << layer; } 
			else {
				Debug.LogError("GUIManager missing NGUI Camera! Do setup again!");
			}
		}
		
		void Awake()
		{
			DontDestroyOnLoad(gameObject);
			// A newer manager replaces an older one and destroys the older one's object.
			if(instance != null){
				Debug.LogWarning("An instance of GUIManager is already created! Destroy now!!");
				DestroyImmediate(instance.gameObject);
			}
			instance = this;
		}
		
		void Start () {
			if(cameraGUI != null){ 
				SetupGUICamera(cameraGUI, layerGUI); 
				// Cameras start switched off when nothing on their layer is visible yet.
				if(m_numberOfVisibleGUIs < 1){ cameraGUI.gameObject.SetActive(false); }
			}
			else {
				Debug.LogError("GUIManager missing NGUI Camera! Do setup again!");
			}
			if(cameraPopup != null){ 
				SetupGUICamera(cameraPopup, layerPopup); 
				if(m_numberOfVisiblePopups < 1){ cameraPopup.gameObject.SetActive(false); }
			}
			else {
				Debug.LogError("GUIManager missing NGUI Camera for popup! Do setup again!");
			}
			SetZStepBetweemGUI(m_zStepBetweenGUIs);
			if(GUIRoots != null){
				DontDestroyOnLoad(GUIRoots.gameObject);
			}
			else {
				Debug.LogError("GUIManager missing GUIRoot! Do setup again!");
			}
			
			MakeGUICameraOnTop();
		}
		
		void OnDestroy()
		{
			m_visibleNodes.Clear();
			m_cachedNodes.Clear();
		}

        public int NumberOfVisiblePopups
        {
            get { return m_numberOfVisiblePopups; }
        }

        public int NumberOfVisibleGUIs
        {
            get { return m_numberOfVisibleGUIs; }
        }
	}
}
