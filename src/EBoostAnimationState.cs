/// <summary>
/// States of the boost effect animation.
/// </summary>
public enum EBoostAnimationState
{
	Hide,
	Show,
	Idle,
}
