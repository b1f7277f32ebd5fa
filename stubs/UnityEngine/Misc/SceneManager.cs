// Stand-in for the Unity engine's SceneManager.
namespace UnityEngine.SceneManagement
{
	// The scripts only import this namespace and load scenes through Application.LoadLevel.
	public static class SceneManager
	{
	}
}
