// Stand-in for the Unity engine's UIBehaviour: the base of the UI components.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		// A UI object's transform is a RectTransform, as the engine makes it when the component is added.
		internal virtual bool requiresRectTransform { get { return true; } }

		protected virtual void Awake()
		{
			if (requiresRectTransform) EnsureRectTransform();
		}

		protected virtual void OnEnable() { }

		protected virtual void OnDisable() { }

		public virtual bool IsActive() { return isActiveAndEnabled; }

		internal RectTransform EnsureRectTransform()
		{
			if (gameObject == null) return null;
			return transform as RectTransform ?? (RectTransform)gameObject.AddComponent(typeof(RectTransform));
		}
	}
}
