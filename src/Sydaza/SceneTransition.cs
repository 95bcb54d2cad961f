/*
 * Base transition effect component; Begin reuses or adds one on the given object, and the default
 * finish check reports done at once.
 */
using UnityEngine;

namespace Sydaza
{
	public class SceneTransition : MonoBehaviour
	{
		public static T Begin<T> (GameObject transitionPlayer) where T : SceneTransition
		{
			var t = transitionPlayer.GetComponent<T>();

			if(t == null)
			{
				t = transitionPlayer.AddComponent<T>();
			}

			return t;
		}

		public virtual void TransitionDoStart(SceneNode sceneNode) 
		{
		}

		public virtual bool IsTransitionDidFinish (SceneNode sceneNode)
		{
			return true;
		}
	}
}
