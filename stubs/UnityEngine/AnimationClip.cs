// Stand-in for the engine's AnimationClip: a clip's name and length (seconds), as the Animator's state of that name lists them.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get; set; }
	}
}
