using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Key parts matched on the desk open the level's keys, and the last key completes the level.</summary>
	public class KeyTests
	{
		private static Level Level(GameScene scene, int number) =>
			scene.LevelController.GetComponentsInChildren<Level>(true).First(l => l.Number == number);

		/// <summary>A saved board of the given rows ('A' 'B' 'C' tiles, lower case a key part, '.' empty) for
		/// board k of level n (the boards' group n + 1).</summary>
		private static PersistentDeskSettings Map(int progress, int level, int board, params string[] rows) => new PersistentDeskSettings
		{
			Progress = progress, DeskGroup = level + 1, Desk = board,
			Layout = string.Concat(rows).Select(c => new CellSettings
			{
				TileType = c == '.' ? TileType.None : TileType.First + (char.ToUpperInvariant(c) - 'A'),
				Bonus = char.IsLower(c) ? Bonus.Special : Bonus.None
			}).ToArray()
		};

		/// <summary>Restarts on the progress with level 2's board k saved so that slides left, left and down match
		/// its key part twice (the first match breaks its ice), then enters the level.</summary>
		private static GameScene EnterLevel2(string folder, int progress, int board)
		{
			var scene = GameScene.Instance;
			PlayerPrefs.SetInt("GameProgress.Progress", progress);
			scene.SettingsController.SaveTileMap(Map(progress, 2, board, ".....", "A....", "A....", ".....", "a.A.A"));
			scene = TestGame.Start(folder);
			Host.Click("Door2");
			TestGame.Run(5f);
			while (Host.Click("Continue"))
				TestGame.Run(3f);
			TestGame.Run(5f);
			foreach (var key in new[] { KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.DownArrow })
			{
				Host.PressKey(key);
				TestGame.Run(2f);
			}
			return scene;
		}

		[Fact]
		public void MatchedKeyPartsOpenTheKeysAndTheLastKeyCompletesTheLevel()
		{
			var folder = TestGame.NewFolder();
			var scene = TestGame.Start(folder);
			var level = Level(scene, 2);
			var log = new List<string>();
			Host.Logged += log.Add;
			try
			{
				scene = EnterLevel2(folder, level.Progress(true, 0, 1), 0);
				level = Level(scene, 2);
				Assert.Equal(level.Progress(true, 0, 2), scene.GameProgress.Progress);
				Assert.Contains("[audio] play KeyCollected on Sound KeyCollected", log);
				TestGame.Run(5f);
				Assert.Equal(1, scene.DeskController.GetPersistentDeskSettings().Desk);
				Assert.NotEmpty(scene.DeskController.Tiles);
				var slot = scene.UIManager.KeysParent.GetChild(0);
				Assert.Equal(3, Enumerable.Range(0, slot.childCount).Count(i => slot.GetChild(i).gameObject.activeSelf));

				scene = EnterLevel2(folder, level.Progress(true, 1, 1), 1);
				TestGame.Run(10f);
			}
			finally
			{
				Host.Logged -= log.Add;
			}
			Assert.True(Level(scene, 2).IsOpened);
			Assert.Contains("[analytics] Passed Level 2", log);
			Assert.Contains("[steam] achievement grp.kensho.Level2 set", log);
			Assert.Contains("grp.kensho.Level2", File.ReadAllLines(Path.Combine(folder, "cloud", "achievements.txt")));
			Assert.Equal(CameraPoint.Puzzle3, scene.CameraController.CurrentPoint);
			Assert.Equal(3, scene.LevelController.CurrentLevel.Number);
			var puzzle = Level(scene, 3).Puzzle.GetComponent<DeskController>();
			Assert.True(puzzle.IsPlaying && !puzzle.IsPaused);
			Assert.Equal(2, puzzle.Tiles.Count(t => t.gameObject.activeSelf));
		}

		/// <summary>Level 2 (two keys of three parts) some steps past its puzzle: the last collected and the
		/// expected key part.</summary>
		[Theory]
		[InlineData(0, -1, -1, false, false, 0, 0, false, false)]
		[InlineData(2, 0, 1, false, false, 0, 2, false, true)]
		[InlineData(3, 0, 2, false, true, 1, 0, true, false)]
		[InlineData(5, 1, 1, true, false, 1, 2, true, true)]
		[InlineData(6, 1, 2, true, true, -1, -1, false, false)]
		public void TheLastCollectedAndTheExpectedKeyPartFollowTheProgress(int steps,
			int lastKey, int lastPart, bool lastIsLastKey, bool lastIsLastPart,
			int nextKey, int nextPart, bool nextIsLastKey, bool nextIsLastPart)
		{
			var folder = TestGame.NewFolder();
			var scene = TestGame.Start(folder);
			PlayerPrefs.SetInt("GameProgress.Progress", Level(scene, 2).Puzzle.Progress + steps);
			var level = Level(TestGame.Start(folder), 2);

			var last = level.GetLastCollectedKeyPartInfo();
			Assert.Equal((lastKey, lastPart, lastIsLastKey, lastIsLastPart), (last.KeyNumber, last.PartNumber, last.IsLastKey, last.IsLastPart));
			Assert.Equal(lastKey >= 0, last.IsValid);
			var next = level.GetExpectedKeyPartInfo();
			Assert.Equal((nextKey, nextPart, nextIsLastKey, nextIsLastPart), (next.KeyNumber, next.PartNumber, next.IsLastKey, next.IsLastPart));
		}

		/// <summary>The progress step of the puzzle and of each key part, in play order; an index out of range
		/// falls back to the key's first part, or to the key being collected.</summary>
		[Fact]
		public void EachKeyPartHasTheNextProgressStepAfterThePuzzle()
		{
			var scene = TestGame.Start(TestGame.NewFolder());
			var level = Level(scene, 2);
			var puzzleProgress = level.Puzzle.Progress;
			Assert.Equal(puzzleProgress, level.Progress(false, 1, 1));
			Assert.Equal(puzzleProgress + 1, level.Progress(true, 0, 0));
			Assert.Equal(puzzleProgress + 6, level.Progress(true, 1, 2));
			Assert.Equal(level.Progress(true, 1, 2) + 1, Level(scene, 3).Progress(false, 0, 0));
			Assert.Equal(puzzleProgress + 4, level.Progress(true, 1, 9));
			Assert.Equal(puzzleProgress + 2, level.Progress(true, -1, 1));
		}

		/// <summary>Level 1's tutorial key opens once seven tiles are matched, marks the keys' intro played,
		/// grants the first key a part and deals that key's board.</summary>
		[Fact]
		public void Level1sTutorialKeyOpensAfterSevenMatchedTilesThenItsFirstKeyGetsAPart()
		{
			var folder = TestGame.NewFolder();
			var scene = TestGame.Start(folder);
			var level = Level(scene, 1);
			PlayerPrefs.SetInt("GameProgress.Progress", level.Puzzle.Progress);
			scene = TestGame.Start(folder);
			level = Level(scene, 1);
			Host.Click("Door1");
			TestGame.Run(5f);
			while (Host.Click("Continue"))
				TestGame.Run(3f);
			TestGame.Run(5f);

			// A known board in place of the tutorial's random one: three tiles match, then six.
			var desk = scene.DeskController;
			desk.RemoveTilesImmediate();
			scene.SettingsController.SaveTileMap(Map(level.Puzzle.Progress, 1, 0, ".....", ".....", "C.CC.", "B.B.B", "A.A.A"));
			desk.LoadTileMap();
			desk.ShowDesk();
			TestGame.Run(3f);
			Host.PressKey(KeyCode.LeftArrow);
			TestGame.Run(2f);
			Assert.Equal(level.Puzzle.Progress, scene.GameProgress.Progress);
			Host.PressKey(KeyCode.LeftArrow);
			TestGame.Run(2f);
			Assert.Equal(level.Progress(true, 0, 0), scene.GameProgress.Progress);
			Assert.Equal(1, PlayerPrefs.GetInt("IntroducingController_IsPlayed_Keys"));

			TestGame.Run(5f);
			while (Host.Click("Continue"))
				TestGame.Run(3f);
			Assert.Equal(TileType.Stone, desk.Cells[desk.Cols + 1].Tile.Type);
		}
	}
}
