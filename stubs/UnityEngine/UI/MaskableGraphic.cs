// Stand-in for the Unity engine's MaskableGraphic.
namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : Graphic
	{
	}
}
