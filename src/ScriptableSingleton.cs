using UnityEngine;

/// <summary>
/// A settings asset with one shared instance. The instance is the asset named after the type in
/// Resources, or a fresh one with default values when no such asset exists.
/// </summary>
public class ScriptableSingleton<T> : ScriptableObject where T : ScriptableObject
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = Resources.Load(typeof(T).Name, typeof(T)) as T;
				if (_instance == null)
				{
					_instance = ScriptableObject.CreateInstance<T>();
					_instance.name = typeof(T).Name;
				}
			}
			return _instance;
		}
	}
}
