// Stand-in for the Unity engine's AudioSource: nothing is heard; the clip, volume, loop flag and
// playing state are kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;

		/// <summary>Not a Unity API: the names of the clips played so far, in order, for tests to read.</summary>
		public static readonly List<string> PlayedClips = new List<string>();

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
			if (clip != null) PlayedClips.Add(clip.name);
		}

		public void Stop() { m_Playing = false; }
	}
}
