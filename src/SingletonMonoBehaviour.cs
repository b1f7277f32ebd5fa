/*
 * Lazy singleton for MonoBehaviours. Instance reuses a scene object of type T, or creates one on a
 * new persistent GameObject. Once any singleton sees the application quit, every Instance getter
 * returns null.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour 
	where T : MonoBehaviour 
{
	private static T instance;

    private static object _lock = new object();


  public static T Instance
    {
        get 
        {
            if (ConstConfig.applicationIsQuitting) 
            {
                Debug.LogWarning("[Singleton] Instance '"+ typeof(T) +"' already destroyed on application quit." +
                    " Won't create again - returning null.");
                return default (T);
            }

            lock(_lock)
            {
                // Unity's overloaded equality makes a destroyed instance compare equal to null, so
                // it triggers a fresh lookup.
                if (instance == null)
                {
                    instance = (T) FindObjectOfType(typeof(T));

                    if ( instance != null )
                    {
                        DontDestroyOnLoad(instance.gameObject);
                    }

                    // When there are duplicates, the first object found is returned after the
                    // error and no new object is created.
                    if ( FindObjectsOfType(typeof(T)).Length > 1 )
                    {
                        Debug.LogError("[Singleton] Something went really wrong " +
                                       " - there should never be more than 1 singleton!" +
                                       " Reopening the scene might fix it.");
                        return instance;
                    }

                    if (instance == null) 
                    {
                        GameObject singleton = new GameObject();
                        instance = singleton.AddComponent<T>();
                        singleton.name = "(singleton) " + typeof(T).ToString();

                        DontDestroyOnLoad(singleton);
                    } 
                }

                return instance;
            }
        }
    }

    public virtual void OnApplicationQuit()
    {
        // The flag lives in ConstConfig, so it is shared by all singleton types, not just T.
        ConstConfig.applicationIsQuitting = true;
        instance = null;
    }

    public static void Set(T type)
    {
        // Replaces the cached instance directly, without the lock or DontDestroyOnLoad.
        instance = type;
    }

    public static void ResetInstance ()
    {
        // Nothing happens when no instance is cached.
        if (instance != null && instance.gameObject != null)
        {
            DestroyObject(instance.gameObject);
            instance = null;
        }
    }
}
