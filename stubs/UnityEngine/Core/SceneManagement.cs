// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes built by Host-registered builders, loaded on the next frame.
using System;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		readonly int m_Handle;

		internal Scene(int handle)
		{
			m_Handle = handle;
		}

		SceneData Data
		{
			get { return m_Handle == 0 ? null : EngineLoop.SceneByHandle(m_Handle); }
		}

		public string name
		{
			get { return Data?.Name; }
		}

		public bool isLoaded
		{
			get { return Data != null && Data.IsLoaded; }
		}

		public int buildIndex
		{
			get { return Data?.BuildIndex ?? -1; }
		}

		public GameObject[] GetRootGameObjects()
		{
			SceneData data = Data;
			return data == null ? new GameObject[0] : EngineLoop.RootsOf(data).ToArray();
		}
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene()
		{
			return new Scene(EngineLoop.ActiveScene.Handle);
		}

		// A scene that is loaded or about to be; an invalid Scene otherwise.
		public static Scene GetSceneByName(string name)
		{
			SceneData data = EngineLoop.Scenes.Find(s => s.Name == name);
			return new Scene(data == null ? 0 : data.Handle);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			EngineLoop.RequestLoad(sceneName, mode);
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			string name = EngineLoop.SceneNameOf(sceneBuildIndex);
			if (name == null)
			{
				Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded.");
				return null;
			}
			return EngineLoop.RequestLoad(name, LoadSceneMode.Single);
		}

		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
		{
			SceneData data = EngineLoop.Scenes.Find(s => s.BuildIndex == sceneBuildIndex && s.IsLoaded);
			return data == null ? null : EngineLoop.RequestUnload(data);
		}

		[Obsolete("Use SceneManager.UnloadSceneAsync.")]
		public static bool UnloadScene(string sceneName)
		{
			SceneData data = EngineLoop.Scenes.Find(s => s.Name == sceneName && s.IsLoaded);
			if (data == null)
			{
				return false;
			}
			EngineLoop.UnloadSceneNow(data);
			return true;
		}
	}
}
