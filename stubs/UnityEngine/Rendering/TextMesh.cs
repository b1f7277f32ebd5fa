// Stand-in for the Unity engine's TextMesh: keeps its text, colour and size; nothing is drawn.
namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";

		public Color color { get; set; } = Color.white;

		// 0 means the font's own size.
		public int fontSize { get; set; }
	}
}
