// Stand-in for Steamworks.NET (Steam API bindings): SteamAPI, remote storage on a local folder, achievements recorded in that folder.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Steamworks
{
	public static class SteamAPI
	{
		/// <summary>The cloud folder: GAME_STEAM_CLOUD_DIR, else steam-cloud under persistentDataPath.</summary>
		internal static string CloudDir
		{
			get
			{
				var dir = Environment.GetEnvironmentVariable("GAME_STEAM_CLOUD_DIR");
				return string.IsNullOrEmpty(dir) ? Path.Combine(Application.persistentDataPath, "steam-cloud") : dir;
			}
		}

		public static bool Init()
		{
			Directory.CreateDirectory(CloudDir);
			return true;
		}

		/// <summary>Nothing of this stand-in runs asynchronously, so no callback is ever pending.</summary>
		public static void RunCallbacks()
		{
		}

		public static void Shutdown()
		{
		}
	}

	public static class SteamRemoteStorage
	{
		public static bool FileExists(string fileName)
		{
			return File.Exists(Path.Combine(SteamAPI.CloudDir, fileName));
		}

		/// <summary>Reads up to dataSize bytes into data; returns the count read.</summary>
		public static int FileRead(string fileName, byte[] data, int dataSize)
		{
			var bytes = File.ReadAllBytes(Path.Combine(SteamAPI.CloudDir, fileName));
			int count = Math.Min(Math.Min(dataSize, data.Length), bytes.Length);
			Array.Copy(bytes, data, count);
			return count;
		}

		public static bool FileWrite(string fileName, byte[] data, int dataSize)
		{
			var path = Path.Combine(SteamAPI.CloudDir, fileName);
			Directory.CreateDirectory(SteamAPI.CloudDir);
			using (var stream = File.Create(path))
			{
				stream.Write(data, 0, dataSize);
			}
			Debug.Log("[file] " + path + " written (" + dataSize + " bytes)");
			return true;
		}
	}

	/// <summary>
	/// Set achievements are held in memory until StoreStats commits them to achievements.txt in the
	/// cloud folder (one name a line).
	/// </summary>
	public static class SteamUserStats
	{
		private const string AchievementsFile = "achievements.txt";

		private static readonly HashSet<string> _achievements = new HashSet<string>();

		public static bool SetAchievement(string name)
		{
			_achievements.Add(name);
			Debug.Log("[steam] achievement " + name + " set");
			return true;
		}

		public static bool StoreStats()
		{
			var path = Path.Combine(SteamAPI.CloudDir, AchievementsFile);
			var all = new SortedSet<string>(_achievements);
			if (File.Exists(path))
			{
				all.UnionWith(File.ReadAllLines(path));
			}
			Directory.CreateDirectory(SteamAPI.CloudDir);
			File.WriteAllLines(path, all);
			Debug.Log("[steam] stats stored");
			return true;
		}
	}
}
