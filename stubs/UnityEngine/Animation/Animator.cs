// Stand-in for the Unity engine's Animator: no controller runs, but the parameters, the state played
// and the speed are kept. Like the engine, an Animator on an inactive or disabled object ignores them.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		internal readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		internal readonly HashSet<string> m_Triggers = new HashSet<string>();
		internal string m_State;
		internal float m_NormalizedTime;

		public float speed { get; set; } = 1f;

		public void SetTrigger(string name)
		{
			if (isActiveAndEnabled) m_Triggers.Add(name);
		}

		public void SetBool(string name, bool value)
		{
			if (isActiveAndEnabled) m_Bools[name] = value;
		}

		public void Play(string stateName) { Play(stateName, -1, 0f); }

		public void Play(string stateName, int layer, float normalizedTime)
		{
			if (!isActiveAndEnabled) return;
			m_State = stateName;
			m_NormalizedTime = normalizedTime;
		}
	}
}
