/// <summary>
/// A storage texture that shows how full the storage is in a number of states.
/// </summary>
public interface StorageLevelTextureInterface
{
	void SetState(int index);
	int GetStatesCount();
}
