// Stand-in for the Unity engine's Renderer: nothing is drawn; it keeps its material, visibility and
// sorting order. Reading material gives this renderer its own copy of the shared material on first
// access; a material assigned through material is used as it is; sharedMaterial is the shared one.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material m_Material;
		int m_MaterialOwner; // instance id of the renderer that owns m_Material as its own copy; 0 when shared

		public bool enabled { get; set; } = true;

		public int sortingOrder { get; set; }

		public Material material
		{
			get
			{
				if (IsNull(m_Material)) m_Material = new Material { name = "Default-Material (Instance)" };
				else if (m_MaterialOwner != GetInstanceID()) m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
				m_MaterialOwner = GetInstanceID();
				return m_Material;
			}
			set
			{
				m_Material = value;
				m_MaterialOwner = GetInstanceID();
			}
		}

		public Material sharedMaterial
		{
			get { return m_Material; }
			set
			{
				m_Material = value;
				m_MaterialOwner = 0;
			}
		}

		// The world-space box around what the renderer draws.
		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				Bounds local = LocalBounds();
				if (t == null) return local;
				Vector3 min = local.min, max = local.max;
				Bounds world = new Bounds(t.TransformPoint(min), Vector3.zero);
				for (int i = 1; i < 8; i++)
					world.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
				return world;
			}
		}

		internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }
	}
}
