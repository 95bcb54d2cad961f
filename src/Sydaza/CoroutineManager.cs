using System;
using System.Collections;
using UnityEngine;

namespace Sydaza {
    /// <summary>
    /// Runs coroutines for code that is not a MonoBehaviour; lives under the persistent object holder.
    /// </summary>
    public class CoroutineManager : MonoBehaviour {
        private static CoroutineManager m_instance;

        public static CoroutineManager instance {
            get {
                if (m_instance == null) { m_instance = GameManagers.Instance.AddPersistentObject<CoroutineManager>(); }
                return m_instance;
            }
        }

        public void waitAFrameThenCallback(Action callback) {
            StartCoroutine(WaitAFrame(callback));
        }

        private IEnumerator WaitAFrame(Action callback) {
            yield return null;
            callback();
        }
    }
}
