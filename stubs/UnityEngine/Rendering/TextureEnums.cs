// Stand-in for the Unity engine's TextureFormat, RenderTextureFormat and FilterMode.
namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }

	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
}
