// Stand-in for the Unity engine's Touch.
namespace UnityEngine
{
	// One finger on the screen, in pixels.
	public struct Touch
	{
		public int fingerId { get; set; }

		public Vector2 position { get; set; }

		public Vector2 deltaPosition { get; set; }

		public TouchPhase phase { get; set; }
	}
}
