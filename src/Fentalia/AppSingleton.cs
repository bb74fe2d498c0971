using UnityEngine;

namespace Fentalia
{
	/// <summary>
	/// One instance for the whole run: the first read finds it or creates its GameObject, which
	/// survives scene loads.
	/// </summary>
	public static class AppSingleton<T> where T : MonoBehaviour
	{
		private static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = Object.FindObjectOfType<T>();
				}
				if (_instance == null)
				{
					var go = new GameObject(typeof(T).Name);
					Object.DontDestroyOnLoad(go);
					_instance = go.AddComponent<T>();
				}
				return _instance;
			}
		}
	}
}
