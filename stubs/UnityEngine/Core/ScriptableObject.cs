// Stand-in for the Unity engine's ScriptableObject: a data asset with serialized fields.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			Serialization.InitCollections(so);
			return so;
		}
	}
}

namespace UnityEngine
{
	// Stand-in for the Unity engine's ISerializationCallbackReceiver: called around (de)serialization,
	// which this engine does not do from files.
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}
}
