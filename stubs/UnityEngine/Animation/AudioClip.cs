// Stand-in for the Unity engine's AudioClip: a blank, silent clip of no length.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		internal AudioClip() { }

		public float length { get { return 0f; } }
	}
}
