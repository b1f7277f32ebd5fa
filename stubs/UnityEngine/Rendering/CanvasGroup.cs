// Stand-in for the Unity engine's CanvasGroup: keeps its alpha and interactable flag.
namespace UnityEngine
{
	public sealed class CanvasGroup : Component
	{
		public float alpha { get; set; } = 1f;

		public bool interactable { get; set; } = true;
	}
}
