// Stand-in for the engine's particle system and 2D box collider: the values the game sets and reads,
// nothing simulated or drawn.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float playbackSpeed = 1f;
	}

	public class ParticleSystemRenderer : Renderer
	{
		public float lengthScale = 2f;
	}

	public class BoxCollider2D : Collider
	{
		public Vector2 center;
		public Vector2 size = Vector2.one;
	}
}
