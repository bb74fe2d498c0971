using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The game remembers: board, score, level and progress come back on the next start; older prefs migrate.</summary>
	public class SaveTests
	{
		private static string Board(GameScene scene)
		{
			return new string(scene.DeskController.Cells.Select(c => c.Tile == null ? '.' : (char)('0' + (int)c.Tile.Type)).ToArray());
		}

		[Fact]
		public void BoardScoreLevelAndProgressComeBackAndAResetBoardStartsFresh()
		{
			var folder = TestGame.NewFolder();
			var scene = TestGame.Start(folder);
			Host.Click("Continue");
			// One key part of level 0 collected, and a board whose top row matches after two slides left.
			scene.LevelController.SetGameProgressForTestImmediate(5);
			var map = scene.DeskController.GetPersistentDeskSettings();
			for (var i = 0; i < map.Layout.Length; i++)
				map.Layout[i].TileType = i == 0 || i == 2 || i == 4 ? TileType.First : TileType.None;
			scene.SettingsController.SaveTileMap(map);

			scene = TestGame.Start(folder);
			Assert.Equal("1.1.1", Board(scene).Substring(0, 5));
			Host.PressKey(KeyCode.LeftArrow);
			TestGame.Run(2f);
			Host.PressKey(KeyCode.LeftArrow);
			TestGame.Run(2f);
			var board = Board(scene);
			var score = scene.SettingsController.Score;
			Assert.True(score >= 3);

			scene = TestGame.Start(folder);
			Assert.Equal(board, Board(scene));
			Assert.Equal(score, scene.SettingsController.Score);
			Assert.Equal(5, scene.GameProgress.Progress);
			Assert.Equal(0, scene.LevelController.CurrentLevel.Number);

			Host.Click("Pause");
			Host.Click("ResetDesk");
			TestGame.Run(2f);
			var fresh = Board(scene);
			Assert.NotEqual(board, fresh);
			scene = TestGame.Start(folder);
			Assert.Equal(fresh, Board(scene));
		}

		/// <summary>Version 0 prefs are wiped, version 1 graphics quality 2+ becomes 1, current prefs stay.</summary>
		[Theory]
		[InlineData(0, 2, -1)]
		[InlineData(1, 2, 1)]
		[InlineData(2, 2, 2)]
		public void OlderPrefsVersionsMigrate(int version, int quality, int expected)
		{
			var folder = TestGame.NewFolder();
			File.WriteAllText(Path.Combine(folder, "prefs.json"),
				"{\"int\":{\"PlayerPrefsVersion\":" + version + ",\"GraphicsQuality\":" + quality + "}}");
			var scene = TestGame.Start(folder, 1f);
			Assert.Equal(expected, scene.SettingsController.GraphicsQualitySetting);
			Assert.Equal(2, PlayerPrefs.GetInt("PlayerPrefsVersion"));
		}
	}
}
