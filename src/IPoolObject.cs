/// <summary>
/// An object kept by an IPool (MPoolObject).
/// </summary>
public interface IPoolObject
{
	string Name { get; set; }
	IPool PullSource { get; set; }
	bool Used { get; set; }

	void Init();
	void OnPop();
	void BeforeRelease();
	void AfterRelease();
	void FreeObject();
	void DestroyObject();
	object Clone();
}
