/*
 * Base behaviour for a scene's root object: on Awake it initializes the managers, runs
 * OnSceneLoad, then notifies SceneManager with itself.
 */
using UnityEngine;
 
namespace Sydaza
{
	public class SceneNode : MonoBehaviour
	{
		public bool disableCommonCamera = false;

		private void Awake()
		{
			GameManagers.CheckInitialized();

			OnSceneLoad();
			
			SceneManager.Instance.SendMessage("SceneWasLoaded", this, SendMessageOptions.DontRequireReceiver);
		}

		public virtual void OnSceneLoad() {}
		public virtual void OnSceneEnter() {}
		public virtual void OnSceneExit() {}
	}
}
