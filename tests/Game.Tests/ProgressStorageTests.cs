using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Progress and game number kept in the Steam cloud folder: pulled at start, pushed on change, not with sync off.</summary>
	public class ProgressStorageTests
	{
		private static int[] Cloud(string folder)
		{
			var bytes = File.ReadAllBytes(Path.Combine(folder, "cloud", "steam_data.dat"));
			return new[] { BitConverter.ToInt32(bytes, 0), BitConverter.ToInt32(bytes, 4) };
		}

		[Fact]
		public void ProgressGoesToTheCloudComesBackAndStaysLocalWithSyncOff()
		{
			var folder = TestGame.NewFolder();
			var scene = TestGame.Start(folder);
			scene.LevelController.SetGameProgressForTestImmediate(10);
			Assert.Equal(new[] { 10, 0 }, Cloud(folder));

			File.Delete(Path.Combine(folder, "prefs.json"));
			scene = TestGame.Start(folder);
			Assert.Equal(10, scene.GameProgress.Progress);

			Host.Click("OpenSettings");
			Host.Click("RestartGame");
			Assert.Equal(new[] { 0, 1 }, Cloud(folder));
			Assert.Equal(1, scene.GameProgress.GameNumber);

			Host.Click("SyncToggle");
			scene.LevelController.SetGameProgressForTestImmediate(15);
			Assert.Equal(new[] { 0, 1 }, Cloud(folder));
		}

		/// <summary>
		/// At start the higher progress wins, a newer game in the cloud wins outright, cloud progress at
		/// the end wraps to the endless level's start (78 of 87), sync off ignores the cloud, and a
		/// progress override is pushed.
		/// </summary>
		[Theory]
		[InlineData(10, 0, 0, 0, 20, 0, 20, 0, 20)]
		[InlineData(20, 0, 0, 0, 10, 0, 20, 0, 10)]
		[InlineData(20, 0, 0, 0, 10, 1, 10, 1, 10)]
		[InlineData(20, 0, 0, 0, 90, 0, 78, 0, 78)]
		[InlineData(10, 0, 1, 0, 20, 0, 10, 0, 20)]
		[InlineData(10, 0, 0, 30, 20, 0, 30, 0, 30)]
		public void TheStartMergesLocalAndCloudProgress(int progress, int game, int dontSync, int overwrite,
			int cloudProgress, int cloudGame, int expectedProgress, int expectedGame, int expectedCloud)
		{
			var folder = TestGame.NewFolder();
			File.WriteAllText(Path.Combine(folder, "prefs.json"), "{\"int\":{\"PlayerPrefsVersion\":2,"
				+ "\"GameProgress.Progress\":" + progress + ",\"GameProgress.GameNumber\":" + game
				+ ",\"GameProgress.DontSync\":" + dontSync + ",\"GameProgress.OwerwriteProgress\":" + (overwrite > 0 ? 1 : 0)
				+ ",\"GameProgress.InitialProgress\":" + overwrite + "}}");
			Directory.CreateDirectory(Path.Combine(folder, "cloud"));
			var data = new byte[8];
			BitConverter.GetBytes(cloudProgress).CopyTo(data, 0);
			BitConverter.GetBytes(cloudGame).CopyTo(data, 4);
			File.WriteAllBytes(Path.Combine(folder, "cloud", "steam_data.dat"), data);

			var scene = TestGame.Start(folder, 1f);
			Assert.Equal(expectedProgress, scene.GameProgress.Progress);
			Assert.Equal(expectedGame, scene.GameProgress.GameNumber);
			Assert.Equal(expectedCloud, Cloud(folder)[0]);
			// The merged progress is saved.
			Assert.Equal(expectedProgress, PlayerPrefs.GetInt("GameProgress.Progress"));
		}
	}
}
