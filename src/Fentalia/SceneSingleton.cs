using UnityEngine;

namespace Fentalia
{
	/// <summary>
	/// One instance per scene. Instance is set in Awake; read before that Awake, it is looked up in
	/// the scene. A destroyed instance reads as null.
	/// </summary>
	public abstract class SceneSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<T>();
				}
				return _instance;
			}
		}

		protected virtual void Awake()
		{
			_instance = this as T;
		}
	}
}
