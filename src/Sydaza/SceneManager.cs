/*
 * Runs scene changes as a coroutine on the manager's own object, with m_currentScene as the
 * handshake between the loader and the scenes. DoLoadScene clears the field before loading, then
 * polls it each frame until SceneWasLoaded fills it with the arriving node. The transition-in
 * steps therefore start only after the new scene has reported. If no node in the loaded scene
 * reports in, the coroutine keeps waiting.
 */
using System.Collections;
using UnityEngine;

namespace Sydaza {
    /// <summary>
    /// Knows the node of the loaded scene. LoadScene leaves it (OnSceneExit) and loads the next one,
    /// driving a transition controller's hooks in order: out, wait, OnDoLoadScene, load, in, CleanUp.
    /// SceneNode.Awake reports each loaded scene (SceneWasLoaded), which then gets OnSceneEnter.
    /// </summary>
    public class SceneManager : MonoBehaviour {
        private static SceneManager instance;
        private SceneNode m_currentScene;

        public static SceneManager Instance {
            get { return instance; }
        }

        /// <summary>
        /// Reuses a manager already in the scene, else makes a new object named after the type;
        /// Instance stays null until that manager's Awake has run.
        /// </summary>
        public static SceneManager Create() {
            SceneManager sMgr = FindObjectOfType(typeof(SceneManager)) as SceneManager;
            if (sMgr == null) { sMgr = new GameObject(typeof(SceneManager).ToString()).AddComponent<SceneManager>(); }
            return sMgr;
        }

        void Awake() {
            instance = this;
        }

        public void LoadScene(string sceneName, SceneTransitionController transition = null) {
            StartCoroutine(DoLoadScene(sceneName, transition));
        }

        private IEnumerator DoLoadScene(string sceneName, SceneTransitionController transition) {
            // Kept because m_currentScene is cleared below, and OnSceneExit must still reach the
            // old node.
            SceneNode leaving = m_currentScene;
            if (transition != null) {
                if (transition.TranstionOutShouldStart(leaving)) {
                    transition.TransitionOutDoStart(leaving);
                    while (!transition.IsTransitionOutDidFinish(leaving)) { yield return null; }
                    transition.StopTransitionOut();
                }
                // Both waits run as one pause, e.g. 0.2 s and 0.3 s give a single 0.5 s wait, even
                // when no transition-out played.
                yield return new WaitForSeconds(transition.waitTimeAfterTransitionOut + transition.waitTimeBeforeLoadNextScene);
                transition.OnDoLoadScene();
            }
            m_currentScene = null;
            if (leaving != null) { leaving.OnSceneExit(); }
            Application.LoadLevel(sceneName);
            while (m_currentScene == null) { yield return null; }
            if (transition != null) {
                yield return new WaitForSeconds(transition.waitTimeBeforeTransitionIn);
                if (transition.TransitionInShouldStart(m_currentScene)) {
                    transition.TransitionInDoStart(m_currentScene);
                    while (!transition.IsTransitionInDidFinish(m_currentScene)) { yield return null; }
                    transition.StopTransitionIn();
                }
                transition.CleanUp();
            }
        }

        private void SceneWasLoaded(SceneNode node) {
            // A node that reports while another is current, as when a level loads outside
            // LoadScene, makes the old node exit first; the same node reporting again only
            // re-enters.
            if (m_currentScene != null && m_currentScene != node) { m_currentScene.OnSceneExit(); }
            m_currentScene = node;
            node.OnSceneEnter();
        }
    }
}
