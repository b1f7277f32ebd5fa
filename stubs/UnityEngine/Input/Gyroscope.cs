// Stand-in for the Unity engine's Gyroscope.
namespace UnityEngine
{
	// The device's gyroscope: off until turned on, and it only keeps that setting.
	public class Gyroscope
	{
		internal Gyroscope() { }

		public bool enabled { get; set; }
	}
}
