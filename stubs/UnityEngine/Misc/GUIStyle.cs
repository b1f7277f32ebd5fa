// Stand-in for the Unity engine's GUIStyle.
namespace UnityEngine
{
	// Keeps its settings; nothing is drawn with it.
	public sealed class GUIStyle
	{
		public float fixedWidth { get; set; }
	}
}
