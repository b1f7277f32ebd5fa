/// <summary>
/// Which faction's textures a building shows regardless of its own faction. None (0): no
/// priority; Ninja: always the ninja set (Building.TexturesInit).
/// </summary>
public enum EPriorityOfTextures
{
	None = 0,
	Ninja = 1,
}
