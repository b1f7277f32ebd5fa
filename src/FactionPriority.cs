/// <summary>
/// Texture priority values named from the faction's side. Building compares
/// IsometricObject.PriorityOfTextures (an EPriorityOfTextures) with FactionPriority.Ninja, so the value
/// is an EPriorityOfTextures constant rather than a separate enum.
/// </summary>
public static class FactionPriority
{
	public const EPriorityOfTextures Ninja = EPriorityOfTextures.Ninja;
}
