// Stand-in for the Unity engine's AndroidJavaClass.
namespace UnityEngine
{
	// A Java class of a device plug-in (the local notifications); its static calls do nothing here.
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}
