/*
 * Subclasses supply the prefab that GUIManager instantiates, cached per subclass.
 */
using UnityEngine;

namespace Sydaza {
    public abstract class PrefabLoader {
        public Object LoadPrefab()
        {
            return Load();
        }

        protected abstract Object Load();
    }
}
