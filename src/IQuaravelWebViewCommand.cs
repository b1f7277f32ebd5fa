/// <summary>
/// A step-by-step command of the chat web view; Cancel lets a newer command win.
/// </summary>
public interface IQuaravelWebViewCommand
{
	void Execute();
	void Cancel();
}
