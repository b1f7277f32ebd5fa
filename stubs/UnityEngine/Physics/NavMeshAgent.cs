// Stand-in for the Unity engine's NavMeshAgent.
using System.Collections.Generic;

namespace UnityEngine
{
	// Walks straight to its destination at its speed, once a frame, with no path-finding and no
	// off-mesh links. The path is kept from SetDestination until the agent reaches the destination,
	// ResetPath is called or the agent is disabled; Stop halts it on the path and Resume walks on.
	public sealed class NavMeshAgent : Behaviour
	{
		static readonly List<NavMeshAgent> s_All = new List<NavMeshAgent>();

		bool m_HasPath;
		bool m_Stopped;
		Vector3 m_Destination;
		float m_Speed = 3.5f;
		float m_StoppingDistance;
		bool m_UpdateRotation = true;
		int m_AvoidancePriority = 50;

		static NavMeshAgent() { Engine.FrameUpdate += Step; }

		public NavMeshAgent() { s_All.Add(this); }

		public float speed
		{
			get { return m_Speed; }
			set { m_Speed = value; }
		}

		public float stoppingDistance
		{
			get { return m_StoppingDistance; }
			set { m_StoppingDistance = value; }
		}

		public bool updateRotation
		{
			get { return m_UpdateRotation; }
			set { m_UpdateRotation = value; }
		}

		public int avoidancePriority
		{
			get { return m_AvoidancePriority; }
			set { m_AvoidancePriority = value; }
		}

		public bool hasPath { get { return m_HasPath && isActiveAndEnabled; } }

		// Without a path the agent's own position, as in the engine.
		public Vector3 destination { get { return hasPath ? m_Destination : transform.position; } }

		public bool isOnOffMeshLink { get { return false; } }

		public OffMeshLinkData currentOffMeshLinkData { get { return default(OffMeshLinkData); } }

		public OffMeshLinkData nextOffMeshLinkData { get { return default(OffMeshLinkData); } }

		public bool SetDestination(Vector3 target)
		{
			if (!isActiveAndEnabled)
			{
				Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
				return false;
			}
			m_Destination = target;
			m_HasPath = true;
			return true;
		}

		public void ResetPath() { m_HasPath = false; }

		public void Stop() { m_Stopped = true; }

		public void Stop(bool stopUpdates) { m_Stopped = true; }

		public void Resume() { m_Stopped = false; }

		static void Step()
		{
			s_All.RemoveAll(a => a.m_Destroyed);
			float dt = Time.deltaTime;
			foreach (NavMeshAgent agent in s_All.ToArray())
			{
				if (agent.m_Destroyed) continue;
				if (!agent.isActiveAndEnabled)
				{
					// A disabled agent leaves the NavMesh and loses its path.
					agent.m_HasPath = false;
					agent.m_Stopped = false;
					continue;
				}
				if (agent.m_HasPath && !agent.m_Stopped) agent.Walk(dt);
			}
		}

		void Walk(float dt)
		{
			Transform t = transform;
			Vector3 from = t.position;
			float remaining = Vector3.Distance(from, m_Destination);
			if (remaining > 0f && remaining <= m_StoppingDistance) return;
			Vector3 to = Vector3.MoveTowards(from, m_Destination, m_Speed * dt);
			if (m_StoppingDistance > 0f && Vector3.Distance(to, m_Destination) < m_StoppingDistance)
				to = m_Destination + (from - m_Destination).normalized * m_StoppingDistance;
			t.position = to;
			Vector3 flat = new Vector3(to.x - from.x, 0f, to.z - from.z);
			if (m_UpdateRotation && flat.sqrMagnitude > 1e-8f) t.rotation = Quaternion.LookRotation(flat);
			if (to == m_Destination) m_HasPath = false;
		}
	}
}
