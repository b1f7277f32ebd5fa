// Stand-in for the Unity engine's AudioSource: nothing is heard; the clip, volume, loop flag and
// playing state are kept.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;

		public AudioClip clip { get; set; }

		public float volume { get; set; } = 1f;

		public bool loop { get; set; }

		public bool isPlaying { get { return m_Playing && isActiveAndEnabled; } }

		public void Play()
		{
			if (!isActiveAndEnabled)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			m_Playing = true;
		}

		public void Stop() { m_Playing = false; }
	}
}
