// Stand-in for the Unity engine's GUIUtility.
namespace UnityEngine
{
	public static class GUIUtility
	{
		// The system clipboard, kept in memory.
		public static string systemCopyBuffer { get; set; } = "";
	}
}
