// Stand-in for the Unity engine's KeyCode.
namespace UnityEngine
{
	// The keys the scripts ask for, with the engine's numbers.
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		F = 102,
		I = 105,
		R = 114,
		S = 115,
		U = 117
	}
}
