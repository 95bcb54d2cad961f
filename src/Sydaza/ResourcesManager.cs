using UnityEngine;

namespace Sydaza {
    /// <summary>
    /// The resources manager of the game's manager set; GameManagers makes it with Create.
    /// </summary>
    public class ResourcesManager : MonoBehaviour {
        public static ResourcesManager Create() {
            ResourcesManager mgr = FindObjectOfType(typeof(ResourcesManager)) as ResourcesManager;
            if (mgr == null) { mgr = new GameObject(typeof(ResourcesManager).ToString()).AddComponent<ResourcesManager>(); }
            return mgr;
        }
    }
}
