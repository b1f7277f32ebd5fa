// Stand-in for the Unity engine's AndroidJavaClass.
namespace UnityEngine
{
	// A Java class of a device plug-in (the local notifications); its static calls are only recorded.
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { m_ClassName = className; }
	}
}
