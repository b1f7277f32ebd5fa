/// <summary>
/// Base of IndexAnimator; nothing is called through it.
/// </summary>
public interface IIndexAnimator
{
}
