using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Playing a level's desk — slide, new tile, match, score, game over.</summary>
	public class DeskTests
	{
		/// <summary>Starts as a new player: level 0 deals its board once the intro's Continue is clicked.</summary>
		internal static GameScene StartFirstBoard()
		{
			var scene = TestGame.Start(TestGame.NewFolder());
			Host.Click("Continue");
			TestGame.Run(3f);
			return scene;
		}

		/// <summary>
		/// Deals a known board through the game's saved tile map (the board group's settings apply; new
		/// key parts are off until the first tutorial's match turns them on): rows of the example's
		/// letters (A B C tiles, a b c key parts, S X V H F L stones, t e i o # obstacle cells).
		/// </summary>
		internal static DeskController Deal(GameScene scene, int group, params string[] rows)
		{
			var layout = string.Concat(rows).Select(letter => new CellSettings
			{
				TileType = (TileType)Mathf.Max(0, Letters.IndexOf("abc".Contains(letter) ? char.ToUpperInvariant(letter) : letter)),
				Bonus = "abc".Contains(letter) ? Bonus.Special : Bonus.None,
				CellType = (CellType)Mathf.Max(0, ".teio#".IndexOf(letter))
			}).ToArray();
			scene.SettingsController.SaveTileMap(new PersistentDeskSettings { Progress = scene.GameProgress.Progress, DeskGroup = group, Layout = layout });
			var desk = scene.DeskController;
			desk.CleanupImmediate();
			desk.LoadTileMap();
			desk.EnableKeyPartsGeneration(false);
			desk.ShowDesk();
			TestGame.Run(3f);
			return desk;
		}

		/// <summary>The example's letter of each tile type, at the type's value.</summary>
		private const string Letters = "?ABC?SXVHvhP??FL";

		/// <summary>The board as the example shows it, rows joined by '/'.</summary>
		internal static string Show(DeskController desk)
		{
			return string.Join("/", Enumerable.Range(0, desk.Rows).Select(row => new string(Enumerable.Range(0, desk.Cols).Select(col =>
			{
				var cell = desk.Cells[row * desk.Cols + col];
				if (cell.Tile == null)
					return ".teio#"[(int)cell.Type];
				var letter = Letters[(int)cell.Tile.Type];
				return cell.Tile.Bonus == Bonus.Special ? char.ToLowerInvariant(letter) : letter;
			}).ToArray())));
		}

		internal static void Press(KeyCode key, float seconds = 1.5f)
		{
			Host.PressKey(key);
			TestGame.Run(seconds);
		}

		/// <summary>Drags the pointer from the desk's centre by the given number of cells in the given time.</summary>
		internal static void Drag(DeskController desk, Vector2 direction, float cells, float seconds)
		{
			var camera = Camera.main;
			Vector2 centre = camera.WorldToScreenPoint(desk.transform.position);
			var cell = (Vector2)camera.WorldToScreenPoint(desk.Cells[1].transform.position) - (Vector2)camera.WorldToScreenPoint(desk.Cells[0].transform.position);
			Host.Drag(centre, centre + direction * (cells * cell.magnitude), seconds);
		}

		[Fact]
		public void TheFirstBoardSlidesScoresAMatchAndEndsInGameOverWhenFull()
		{
			var scene = StartFirstBoard();
			var desk = scene.DeskController;
			Assert.True(desk.IsPlaying && !desk.IsPaused);
			Assert.Equal(5, desk.Tiles.Count);

			Deal(scene, 1, "A....", ".A...", "A....", ".....", "...B.");
			Drag(desk, Vector2.left, 2f, 0.3f);
			TestGame.Run(0.3f);
			Assert.Equal(1, desk.ScoreController.ScoreCanvas.childCount);
			TestGame.Run(1.5f);
			Assert.Equal(3, scene.SettingsController.Score);
			Assert.Equal("3", scene.UIManager.Score.text);
			Assert.Equal('B', Show(desk)[4 * 6 + 2]);
			Assert.Equal(2, desk.Tiles.Count);

			Deal(scene, 1, "ABCAB", "BCABC", "CABCA", "ABCAB", "BCAB.");
			Press(KeyCode.RightArrow);
			Assert.NotNull(GameObject.Find("GameOver"));
			TestGame.Run(4f);
			Assert.Empty(desk.Tiles);
		}

		[Fact]
		public void AMoveSlidesEveryTileOneCellIntoACellFreeOrFreedAndOneTileComesInAtTheOppositeEdge()
		{
			var desk = Deal(StartFirstBoard(), 1, ".A.B.", "AB.C.", ".....", "C.A.B", ".....");
			Press(KeyCode.LeftArrow);
			var rows = Show(desk).Split('/');
			Assert.Equal(new[] { "A.B.", "ABC.", "....", "CA.B", "...." }, rows.Select(row => row.Substring(0, 4)));
			Assert.Equal(1, rows.Count(row => row[4] != '.'));
			Assert.Equal(9, desk.Tiles.Count);
		}

		[Fact]
		public void ADragShorterThanTheReturnThresholdPutsTheTilesBack()
		{
			var desk = Deal(StartFirstBoard(), 1, ".A...", ".....", "..B..", ".....", "...C.");
			Drag(desk, Vector2.left, 0.5f, TestGame.FrameTime);
			TestGame.Run(1f);
			Assert.Equal(".A.../...../..B../...../...C.", Show(desk));
			Assert.All(desk.Tiles, tile => Assert.Equal(tile.Cell.transform.localPosition, tile.transform.localPosition));
		}

		/// <summary>
		/// With U the type the preview shows and V, W the others: the new tile takes the free edge cell
		/// where it makes no match; with the edge full (the X stones stay) it is thrown away.
		/// </summary>
		[Theory]
		[InlineData("VWUU./WVWVW/VWVWV/WVWVW/V....", "VWUU./WVWVW/VWVWV/WVWVW/V...U")]
		[InlineData("VWVWV/WVWVW/VWVWV/....X/....X", "VWVWV/WVWVW/VWVWV/....X/....X")]
		public void TheNewTileIsThePreviewedTypeAndEntersWhereItMakesFewestMatchesOrIsThrownAway(string board, string expected)
		{
			var scene = StartFirstBoard();
			var preview = scene.DeskController.transform.Find("NextTile/Model").GetComponent<MeshRenderer>().sharedMaterial;
			var next = new[] { 'A', 'B', 'C' }.First(letter => scene.ThemeController.MaterialFromTileType((TileType)Letters.IndexOf(letter)) == preview);
			var others = "ABC".Replace(next.ToString(), "");
			string Typed(string rows) => rows.Replace('U', next).Replace('V', others[0]).Replace('W', others[1]);

			var desk = Deal(scene, 1, Typed(board).Split('/'));
			Press(KeyCode.LeftArrow);
			Assert.Equal(Typed(expected), Show(desk));
			Assert.Equal(0, scene.SettingsController.Score);
		}

		/// <summary>
		/// A line's tiles score one point each; a move making two lines scores their tiles once. The
		/// line leaves with the B, which a new tile joins.
		/// </summary>
		[Theory]
		[InlineData("AA.A.", ".....", ".....", 3)]
		[InlineData("AA.AA", ".....", ".....", 4)]
		[InlineData(".A...", "A.AA.", ".A...", 5)]
		public void AMatchIsRemovedAndScoresItsTiles(string row0, string row1, string row2, int score)
		{
			var scene = StartFirstBoard();
			var desk = Deal(scene, 1, row0, row1, row2, ".....", "....B");
			Press(KeyCode.LeftArrow, 2f);
			Assert.Equal(score, scene.SettingsController.Score);
			Assert.Equal(2, desk.Tiles.Count);
		}

		/// <summary>Presses the key and tells whether the score popup's label came up during the next 2 s.</summary>
		private static bool ShowsLabel(KeyCode key, string label)
		{
			Host.PressKey(key);
			var shown = false;
			for (var frame = 0; frame < 120; frame++)
			{
				Host.Frame(TestGame.FrameTime);
				shown |= GameObject.Find(label) != null;
			}
			return shown;
		}

		[Fact]
		public void ASecondMatchingMoveInARowRaisesTheStreakAndItsPopupShowsTheComboLabel()
		{
			var scene = StartFirstBoard();
			Deal(scene, 1, "A....", ".A...", "A....", ".....", "....B");
			Press(KeyCode.LeftArrow, 2f);
			Deal(scene, 1, "A....", ".A...", "A....", ".....", "C..CC");
			Assert.False(ShowsLabel(KeyCode.LeftArrow, "Combo1Label(Clone)"));
			Assert.True(ShowsLabel(KeyCode.LeftArrow, "Combo1Label(Clone)"));
		}

		[Fact]
		public void AMatchMadeByTheIncomingTileIsRemovedAndReported()
		{
			var scene = StartFirstBoard();
			var desk = Deal(scene, 1, "ABCAB", "CABCB", "BCAA.", "ABCAC", "BCABC");
			var removed = 0;
			desk.Removed += (sender, args) => removed += args.TilesCount;
			Press(KeyCode.LeftArrow, 2f);
			Assert.Equal(3, removed);
			Assert.Equal(3, scene.SettingsController.Score);
			Assert.Equal(22, desk.Tiles.Count);
		}
	}
}
