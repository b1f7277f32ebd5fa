// Stand-in for the Unity engine's ParticleSystem: emits nothing; keeps its playing state and speed.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		internal bool m_Playing;

		public float playbackSpeed { get; set; } = 1f;

		public void Play() { m_Playing = true; }
	}
}
