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

		/// <summary>Enters level 2's door past its explanations.</summary>
		private static void EnterLevel2()
		{
			Host.Click("Door2");
			TestGame.Run(5f);
			while (Host.Click("Continue"))
				TestGame.Run(3f);
			TestGame.Run(3f);
		}

		[Fact]
		public void BoardScoreLevelAndProgressComeBackAndAResetBoardStartsFresh()
		{
			var folder = TestGame.NewFolder();
			// A game quit inside level 0 replays it from its start.
			File.WriteAllText(Path.Combine(folder, "prefs.json"), "{\"int\":{\"GameProgress.Progress\":5,\"PlayerPrefsVersion\":2}}");
			var scene = TestGame.Start(folder);
			Assert.Equal(4, scene.GameProgress.Progress);
			// Level 2 with a board whose top row matches after two slides left.
			PlayerPrefs.SetInt("GameProgress.Progress", 15);
			var layout = Enumerable.Range(0, 25).Select(i => new CellSettings { TileType = i == 0 || i == 2 || i == 4 ? TileType.First : TileType.None });
			scene.SettingsController.SaveTileMap(new PersistentDeskSettings { Progress = 15, DeskGroup = 3, Layout = layout.ToArray() });

			scene = TestGame.Start(folder);
			EnterLevel2();
			Assert.Equal("1.1.1", Board(scene).Substring(0, 5));
			Host.PressKey(KeyCode.LeftArrow);
			TestGame.Run(2f);
			Host.PressKey(KeyCode.LeftArrow);
			TestGame.Run(2f);
			var board = Board(scene);
			var score = scene.SettingsController.Score;
			Assert.True(score >= 3);

			scene = TestGame.Start(folder);
			Assert.Equal(15, scene.GameProgress.Progress);
			Assert.Equal(2, scene.LevelController.CurrentLevel.Number);
			EnterLevel2();
			Assert.Equal(board, Board(scene));
			Assert.Equal(score, scene.SettingsController.Score);
			Host.Click("Pause");
			Host.Click("ResetDesk");
			TestGame.Run(2f);
			var fresh = Board(scene);
			Assert.NotEqual(board, fresh);
			scene = TestGame.Start(folder);
			EnterLevel2();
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
