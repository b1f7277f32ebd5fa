// Stand-in for the Unity engine's RaycastHit.
namespace UnityEngine
{
    // Filled by Physics.Raycast.
    public struct RaycastHit
    {
        private Vector3 m_Point;
        private Collider m_Collider;

        public Vector3 point
        {
            get { return m_Point; }
            set { m_Point = value; }
        }

        public Collider collider
        {
            get { return m_Collider; }
            internal set { m_Collider = value; }
        }
    }
}
