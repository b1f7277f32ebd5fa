// Stand-in for the Unity engine's UnityEngine.Rendering.ShadowCastingMode. The scripts only import the
// namespace (nothing casts shadows here), so this is its one type.
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
