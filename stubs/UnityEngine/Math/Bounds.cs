// Stand-in for the Unity engine's Bounds.
using System;

namespace UnityEngine
{
    // An axis-aligned box kept as its center and half-size.
    public struct Bounds
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Extents * 2f; }
            set { m_Extents = value * 0.5f; }
        }

        /// <summary>
        /// extents can only be read in this stub, while Unity's Bounds.extents can also be set.
        /// </summary>
        public Vector3 extents { get { return m_Extents; } }

        public Vector3 min { get { return m_Center - m_Extents; } }

        public Vector3 max { get { return m_Center + m_Extents; } }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        public void Encapsulate(Vector3 point)
        {
            SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        }

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.center - bounds.extents);
            Encapsulate(bounds.center + bounds.extents);
        }

        // The squared distance from point to the box; 0 inside it.
        public float SqrDistance(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            float dx = Outside(point.x, lo.x, hi.x);
            float dy = Outside(point.y, lo.y, hi.y);
            float dz = Outside(point.z, lo.z, hi.z);
            return dx * dx + dy * dy + dz * dz;
        }

        private static float Outside(float v, float lo, float hi)
        {
            if (v < lo)
                return lo - v;
            if (v > hi)
                return v - hi;
            return 0f;
        }

        public override string ToString()
        {
            return String.Format("Center: {0}, Extents: {1}", m_Center, m_Extents);
        }
    }
}
