/*
 * Hands screens placed under this object to GUIManager in ascending editorDepth, so the highest
 * value is shown last and ends on top. The listed cachedNodes are then cached under their object
 * names, and the loader destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Sydaza {
    [RequireComponent(typeof(UICamera))]
    public class GUISceneLoader : MonoBehaviour {

        public List<GUINode> cachedNodes;

        void Start()
        {
            DoLoad();
        }

        void DoLoad()
        {
            GUINode[] nodes = GetComponentsInChildren<GUINode>();
            List<GUINode> nodesList = new List<GUINode>(nodes);
            nodesList.Sort(delegate(GUINode x,GUINode y) 
            { 
                return x.editorDepth - y.editorDepth;   
            });
            foreach(GUINode gui in nodesList){
                GUIManager.Instance.Show(gui);
            }
            foreach (GUINode gui in cachedNodes)
            {
                GUIManager.Instance.Cache(gui, gui.gameObject.name);
            }
            Destroy(gameObject);
        }
    }
}
