// Stand-in for the Unity engine's CharacterInfo: the metrics of one glyph of a font.
namespace UnityEngine
{
	public struct CharacterInfo
	{
		public int advance { get; set; }
		public int minX { get; set; }
		public int maxX { get; set; }
		public int minY { get; set; }
		public int maxY { get; set; }
		public Vector2 uvBottomLeft { get; set; }
		public Vector2 uvBottomRight { get; set; }
		public Vector2 uvTopLeft { get; set; }
		public Vector2 uvTopRight { get; set; }
	}
}
