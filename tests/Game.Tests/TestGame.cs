using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Starts the game as the example does: the start class's scene, run by the host loop.</summary>
	internal static class TestGame
	{
		public const float FrameTime = 1f / 60f;

		/// <summary>A fresh folder for the prefs file, the data folder and the Steam cloud of one test.</summary>
		public static string NewFolder()
		{
			var folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>Starts the main scene on the settings in the folder and runs it past the intro.</summary>
		public static GameScene Start(string folder, float seconds = 12f)
		{
			Environment.SetEnvironmentVariable("GAME_PREFS_FILE", Path.Combine(folder, "prefs.json"));
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(folder, "data"));
			Environment.SetEnvironmentVariable("GAME_STEAM_CLOUD_DIR", Path.Combine(folder, "cloud"));
			Host.Reset();
			// The same draws on every run, so a test does not depend on luck.
			UnityEngine.Random.InitState(1);
			// A static of the game's that a new process starts with.
			Fentalia.ButtonClickController.IsEnabled = true;
			MainScene.Register();
			Host.LoadScene(MainScene.Name);
			Host.Run(seconds, FrameTime);
			// The shop prompt that a later start in the room shows is closed, as a player would.
			Host.Click("ShopClose");
			return GameScene.Instance;
		}

		public static void Run(float seconds)
		{
			Host.Run(seconds, FrameTime);
		}
	}
}
