// Stand-in for the Unity engine's Button. Clicks are wired in scenes, not in the scripts.
namespace UnityEngine.UI
{
	public class Button : Selectable
	{
	}
}
