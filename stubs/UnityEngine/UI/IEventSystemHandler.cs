// Stand-in for the Unity engine's IEventSystemHandler.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
}
