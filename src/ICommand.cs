/// <summary>
/// A reversible client action: ClientServerManager keeps a list of them and runs or undoes the last.
/// </summary>
public interface ICommand
{
	void Execute();
	void UnExecute();
}
