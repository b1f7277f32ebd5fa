// Stand-in for the Unity engine's RectOffset.
namespace UnityEngine
{
	// Offsets from the edges of a rectangle, in pixels (a layout group's padding).
	public class RectOffset
	{
		public int top { get; set; }

		public int bottom { get; set; }
	}
}
