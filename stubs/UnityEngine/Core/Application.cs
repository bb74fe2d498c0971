// Stand-in for UnityEngine.Application (Unity engine): frame rate setting, data folder, URLs and quitting (logged).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static int targetFrameRate { get; set; } = -1;

		// GAME_DATA_DIR, default ./data; created on first use.
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				dir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? "data" : dir);
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static void OpenURL(string url)
		{
			Debug.Log("[url] " + url);
		}

		public static void Quit()
		{
			Debug.Log("[app] quit");
			Host.QuitRequested = true;
		}
	}
}
