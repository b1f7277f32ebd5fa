// Stand-in for the Unity engine's BoxCollider.
using System;

namespace UnityEngine
{
	// A box of size around center (local space), turned with the transform's rotation and scaled by its
	// lossy scale.
	public class BoxCollider : Collider
	{
		Vector3 m_Center;
		Vector3 m_Size = Vector3.one;

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public Vector3 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		// The box in world space: its center, its half sizes and its three unit axes.
		void World(out Vector3 center, out Vector3 half, out Vector3[] axes)
		{
			Transform t = transform;
			center = t.TransformPoint(m_Center);
			Vector3 s = Vector3.Scale(m_Size, t.lossyScale) * 0.5f;
			half = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
			Quaternion r = t.rotation;
			axes = new Vector3[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward };
		}

		static float Axis(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

		internal override bool OverlapsSphere(Vector3 point, float radius)
		{
			Vector3 center, half;
			Vector3[] axes;
			World(out center, out half, out axes);
			Vector3 d = point - center;
			float sqr = 0f;
			for (int i = 0; i < 3; i++)
			{
				float p = Vector3.Dot(d, axes[i]);
				float h = Axis(half, i);
				float outside = p > h ? p - h : p < -h ? -h - p : 0f;
				sqr += outside * outside;
			}
			return sqr <= radius * radius;
		}

		internal override bool Intersects(Ray ray, out float distance)
		{
			distance = 0f;
			Vector3 center, half;
			Vector3[] axes;
			World(out center, out half, out axes);
			Vector3 o = ray.origin - center;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float p = Vector3.Dot(o, axes[i]);
				float d = Vector3.Dot(ray.direction, axes[i]);
				float h = Axis(half, i);
				if (Math.Abs(d) < 1e-8f)
				{
					if (p < -h || p > h) return false;
					continue;
				}
				float t1 = (-h - p) / d, t2 = (h - p) / d;
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
				if (t1 > near) near = t1;
				if (t2 < far) far = t2;
				if (near > far) return false;
			}
			if (near < 0f) return false;
			distance = near;
			return true;
		}
	}
}
