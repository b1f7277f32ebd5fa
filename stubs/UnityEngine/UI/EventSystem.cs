// Stand-in for the Unity engine's EventSystem.
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		static EventSystem s_Current;

		// The first enabled EventSystem becomes current, until it is disabled or destroyed.
		public static EventSystem current
		{
			get { return s_Current; }
			set { s_Current = value; }
		}

		internal override bool requiresRectTransform { get { return false; } }

		protected override void OnEnable()
		{
			base.OnEnable();
			if (s_Current == null) s_Current = this;
			else if (s_Current != this) Debug.LogWarning("Multiple EventSystems in scene... this is not supported");
		}

		protected override void OnDisable()
		{
			if (ReferenceEquals(s_Current, this)) s_Current = null;
			base.OnDisable();
		}

		// No pointer is ever over the UI on this device: there are no touches and no mouse.
		public bool IsPointerOverGameObject() { return false; }

		public bool IsPointerOverGameObject(int pointerId) { return false; }
	}
}
