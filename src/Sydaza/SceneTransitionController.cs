/*
 * Coordinates one out-transition and one in-transition component on its own GameObject. Begin<T,U>
 * fetches or adds both, leaves them disabled, and raises the start flags that the should-start
 * hooks report. The DoStart methods then enable each transition and start it with the scene node.
 * A phase counts as finished when its transition is absent, or is enabled and reports done, so
 * disabling one through Stop leaves its phase unfinished. CleanUp destroys both components.
 */
using UnityEngine;
using Sydaza;

namespace Sydaza
{
	public class SceneTransitionController : MonoBehaviour
	{
		[Header("Additional time for the controller")]
		public float waitTimeAfterTransitionOut = 0;
		public float waitTimeBeforeTransitionIn = 0;

		[Header("Enable/Disable features during transition")]
		public float waitTimeBeforeLoadNextScene = 0;
		public bool disableDefaultScreenDuringTransition = false;
		public bool cleanUpBeforeLoadAdditive = false;

		public SceneTransition transitionOut {get; private set;} 
		public SceneTransition transitionIn  {get; private set;} 

		private bool transitionOutShouldStart;
		private bool transitionInShouldStart;

		public static T BeginTransition<T> (GameObject go) where T : SceneTransitionController
		{
			var transition  = go.GetComponent<T>();

			if(transition == null)
			{
				transition = go.AddComponent<T>();
			}

			return transition;
		}
			
		public static SceneTransitionController BeginTransition (GameObject go)
		{
			return SceneTransitionController.BeginTransition<SceneTransitionController>(go);
		}
			
		public void Begin<T,U>() where T : SceneTransition where U : SceneTransition
		{
			transitionOut = BeginSceneTransition<T>();
			transitionIn = BeginSceneTransition<U>();
			this.Begin();
		}

		public void Begin()
		{
			// Nothing in this class clears these flags, so the should-start hooks keep returning
			// true after Begin.
			transitionOutShouldStart = true;
			transitionInShouldStart = true;
		}


		public virtual void StopTransitionOut()
		{
			if(transitionOut != null)
			{
				transitionOut.enabled = false;
			}
		}

		public virtual void StopTransitionIn()
		{
			if(transitionIn != null)
			{
				transitionIn.enabled = false;
			}
		}

		public virtual void CleanUp()
		{
			if(transitionOut != null)
			{
				Destroy(transitionOut);
			}

			if(transitionIn != null)
			{
				Destroy(transitionIn);
			}
		}

		public virtual bool TranstionOutShouldStart (SceneNode sceneNode) 
		{ 
			return transitionOutShouldStart;
		}

		public virtual bool TransitionInShouldStart(SceneNode sceneNode) 
		{
			return transitionInShouldStart;
		}

		public virtual void TransitionOutDoStart(SceneNode sceneNode)
		{
			if(transitionOut != null)
			{
				this.transitionOut.enabled = true;
				this.transitionOut.TransitionDoStart(sceneNode);
			}
		}
		
		public virtual void TransitionInDoStart(SceneNode sceneNode)
		{
			if(transitionIn != null)
			{
				this.transitionIn.enabled = true;
				this.transitionIn.TransitionDoStart(sceneNode);
			}
		}

		public virtual void OnDoLoadScene()
		{
			
		}

		public virtual bool IsTransitionOutDidFinish (SceneNode sceneNode)
		{
			// Example: after StopTransitionOut the component is disabled, so this returns false
			// even if its effect reports done; with no transition set it returns true.
			return transitionOut == null || (transitionOut.enabled && transitionOut.IsTransitionDidFinish(sceneNode));
		}

		public virtual bool IsTransitionInDidFinish (SceneNode sceneNode)
		{
			return transitionIn == null || (transitionIn.enabled && transitionIn.IsTransitionDidFinish(sceneNode));

		}


		private T BeginSceneTransition<T>() where T : SceneTransition
		{
			var c = gameObject.GetComponent<T>();

			if(c == null)
			{
				c = gameObject.AddComponent<T>();
			}
			
			// Kept disabled so the effect stays idle until TransitionOutDoStart or
			// TransitionInDoStart enables it.
			c.enabled = false;
			return c;
		}
	}
}
