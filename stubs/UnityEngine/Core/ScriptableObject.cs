// Stand-in for UnityEngine.ScriptableObject (Unity engine): assets created in code, with Awake/OnEnable at load.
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
			ScriptableObject asset = (ScriptableObject)SerializationRules.New(type);
			EngineLoop.AddAsset(asset);
			return asset;
		}
	}
}
