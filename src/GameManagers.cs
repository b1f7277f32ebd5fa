using UnityEngine;

/// <summary>
/// Регистрация синглтонов, которые необходимо уничтожать при переходе со сцены на сцену
/// </summary>
public class GameManagers : SingletonMonoBehaviour<GameManagers>
{
	/// <summary>
	/// Each flag compares the loaded scene name with a fixed string, so renaming a scene makes its
	/// flag always false.
	/// </summary>
	public bool isPreloader
	{
		get { return Application.loadedLevelName == "Preloader"; }
	}

	public bool isBattle
	{
		get { return Application.loadedLevelName == "WarScene"; }
	}

	public bool isEditor
	{
		get { return Application.loadedLevelName == "EditorScene"; }
	}

	public bool isVillage
	{
		get { return Application.loadedLevelName == "GameScene"; }
	}
}
