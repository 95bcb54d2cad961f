/*
 * Marks the root of one NGUI screen for GUIManager. Awake finds the UIRoot on the node and its
 * DepthTransform child with a RootTransform grandchild, logging an error for each one missing.
 * GUIManager writes stacking z to depthTransform. For nodes flagged useSelfCamera, GUIManager
 * skips depth and layer handling. That flag changes only in the editor outside play mode, and
 * setting it toggles selfCamera.
 */
using UnityEngine;

namespace Sydaza {
    public class GUINode : MonoBehaviour {

        [SerializeField]
        private bool isUseSelfCamera;
        public Camera selfCamera;

        public UIRoot root2D { get; private set; }

        public Transform depthTransform { get; private set; }
        public Transform rootTransform { get; private set; }

        public int editorDepth;
		
		public bool useSelfCamera{
			get{ return isUseSelfCamera; }
			set { 
				if(isUseSelfCamera != value) {
					if(!Application.isPlaying && Application.isEditor){
						isUseSelfCamera = value;
						if(selfCamera != null){ selfCamera.enabled = isUseSelfCamera; }
						if(isUseSelfCamera && selfCamera == null){
							Debug.LogWarning("GUI uses its own Camera, but Camera is not set yet!");
						}
					}
				}
			}
		}

        protected virtual void Awake()
        {
            //Check or Init variables
			if(root2D == null){ root2D = GetComponent<UIRoot>(); }
			if(root2D == null){
				Debug.LogError("Every GUINode need UIRoot component!");
			}
            if (depthTransform == null) { depthTransform = transform.FindChild("DepthTransform"); }
            if (depthTransform == null)
            {
                Debug.LogError("Every GUINode need DepthTransform child!");
            }
            else if (rootTransform == null) { rootTransform = depthTransform.FindChild("RootTransform"); }
            if (rootTransform == null)
            {
                Debug.LogError("Every GUINode need RootTransform as a child of DepthTransform!");
            }
        }
    }
}
