// Stand-in for the Unity engine's GUIUtility.
namespace UnityEngine
{
	public static class GUIUtility
	{
		static string s_CopyBuffer = "";

		// The system clipboard, kept in memory; what is copied is logged.
		public static string systemCopyBuffer
		{
			get { return s_CopyBuffer; }
			set { s_CopyBuffer = value; Debug.Log("Copied: " + value); }
		}
	}
}
