using UnityEngine;

namespace Sydaza {
    /// <summary>
    /// A component that exists once. Instance finds it in the scene or makes it under the persistent
    /// object holder; Init runs once, on first access.
    /// </summary>
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T> {
        private static T m_instance;
        private bool m_initialized;

        public static T Instance {
            get {
                if (m_instance == null) {
                    m_instance = FindObjectOfType(typeof(T)) as T;
                    if (m_instance == null) { m_instance = GameManagers.Instance.AddPersistentObject<T>(); }
                }
                if (!m_instance.m_initialized) {
                    m_instance.m_initialized = true;
                    m_instance.Init();
                }
                return m_instance;
            }
        }

        protected virtual void Init() {}
    }
}
