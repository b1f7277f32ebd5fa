// Stand-in for the Unity engine's SphereCollider.
using System;

namespace UnityEngine
{
	// A sphere around center (local space), scaled by the largest axis of the transform's lossy scale.
	public class SphereCollider : Collider
	{
		float m_Radius = 0.5f;
		Vector3 m_Center;

		public float radius
		{
			get { return m_Radius; }
			set { m_Radius = value; }
		}

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		Vector3 WorldCenter { get { return transform.TransformPoint(m_Center); } }

		float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return Math.Abs(m_Radius) * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		internal override bool OverlapsSphere(Vector3 point, float radius)
		{
			float reach = WorldRadius + radius;
			return (point - WorldCenter).sqrMagnitude <= reach * reach;
		}

		internal override bool Intersects(Ray ray, out float distance)
		{
			distance = 0f;
			float r = WorldRadius;
			Vector3 oc = ray.origin - WorldCenter;
			float b = Vector3.Dot(oc, ray.direction);
			float c = oc.sqrMagnitude - r * r;
			if (c <= 0f) return false;
			if (b > 0f) return false;
			float disc = b * b - c;
			if (disc < 0f) return false;
			distance = -b - (float)Math.Sqrt(disc);
			return distance >= 0f;
		}
	}
}
