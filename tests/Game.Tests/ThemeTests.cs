/*
 * Checks the theme controller. Each level and key state sets colours on the camera background, the
 * tile material, the colour watchers and the light. State changes blend over time through an
 * iTween named stateTransition, explosion settings take unset fields from the base settings, and
 * exploded pieces leave the scene once out of view. Boards are written into the saved tile map
 * followed by a restart, because the board comes from the save at start.
 */
using System.Collections.Generic;
using System.Linq;
using Fentalia;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ThemeTests
	{
		/// <summary>Starts level 0 on a saved board holding First tiles at the given cells, with the desk playing.</summary>
		private static GameScene StartOnBoard(params int[] firstTiles)
		{
			// The test starts once to read the current map, rewrites and saves it, then starts
			// again on it.
			var folder = TestGame.NewFolder();
			var scene = TestGame.Start(folder);
			var map = scene.DeskController.GetPersistentDeskSettings();
			for (var i = 0; i < map.Layout.Length; i++)
			{
				map.Layout[i].TileType = firstTiles.Contains(i) ? TileType.First : TileType.None;
			}
			scene.SettingsController.SaveTileMap(map);
			scene = TestGame.Start(folder);
			Host.Click("Continue");
			TestGame.Run(3f);
			return scene;
		}

		private static Color StateColor(ThemeController theme, int state)
		{
			return theme.SelectedTheme.States[state].Tile1Colors[0].Value;
		}

		[Fact]
		public void EnteringALevelAndCollectingAKeyChangeItsLook()
		{
			// Level 2's first key lacks one part; on its saved board a move left breaks the key part's
			// ice in a row of three and a move up then takes it in a column of three.
			var folder = TestGame.NewFolder();
			var scene = TestGame.Start(folder);
			var level = scene.LevelController.GetComponentsInChildren<Level>(true).First(l => l.Number == 2);
			var keys = MainScene.Get<LevelStone[]>(level, "_levelStones");
			// Progress comes from the level's first stone, then a restart applies it.
			scene.LevelController.SetGameProgressForTestImmediate(keys[0].Progress(1));
			scene = TestGame.Start(folder);
			Host.Click("Door2");
			TestGame.Run(5f);
			var map = scene.DeskController.GetPersistentDeskSettings();
			for (var i = 0; i < map.Layout.Length; i++)
			{
				// Cells 0, 1, 3, 10 and 15 hold First tiles, cell 0 also holds the Special bonus,
				// and every other cell is emptied.
				map.Layout[i].TileType = new[] { 0, 1, 3, 10, 15 }.Contains(i) ? TileType.First : TileType.None;
				map.Layout[i].Bonus = i == 0 ? Bonus.Special : Bonus.None;
			}
			scene.SettingsController.SaveTileMap(map);

			var log = new List<string>();
			Host.Logged += log.Add;
			try
			{
				// The log is captured before this start, so any error while loading this board
				// fails the last check.
				scene = TestGame.Start(folder);
				var theme = scene.ThemeController;
				Assert.Equal(scene.RoomController.GetCurrentState().StateColors[0].Value, Camera.main.backgroundColor);

				Host.Click("Door2");
				TestGame.Run(8f);
				// Inside level 2, before the key is collected, theme state 4 applies, and the
				// background and tile colours come from it.
				Assert.Same(theme.SelectedTheme.States[4], theme.GetCurrentState());
				Assert.Equal(theme.GetCurrentState().DeskColors[0].Value, Camera.main.backgroundColor);
				Assert.Equal(theme.GetCurrentState().Tile1Colors[0].Value, theme.Tile1Material.color);

				// Five Continue clicks step past the level's explanations.
				for (var i = 0; i < 5; i++)
				{
					Host.Click("Continue");
					TestGame.Run(1f);
				}
				// The row's tiles break and their pieces fly off until they are out of view.
				Host.PressKey(KeyCode.LeftArrow);
				// At 0.8 s pieces still exist; two seconds later all of them have been removed.
				TestGame.Run(0.8f);
				Assert.NotEqual(0, scene.ExplodedPiecesRoot.childCount);
				TestGame.Run(2f);
				Assert.Equal(0, scene.ExplodedPiecesRoot.childCount);

				Host.PressKey(KeyCode.UpArrow);
				TestGame.Run(8f);
				// The column completes the key: one key is opened and the theme moves to state 5.
				Assert.Equal(1, scene.LevelController.CurrentLevel.OpenedKeysCount);
				Assert.Same(theme.SelectedTheme.States[5], theme.GetCurrentState());
				Assert.Equal(theme.GetCurrentState().Tile1Colors[0].Value, theme.Tile1Material.color);
				Assert.DoesNotContain(log, line => line.StartsWith("Exception") || line.StartsWith("Error"));
			}
			finally
			{
				Host.Logged -= log.Add;
			}
		}

		[Fact]
		public void AStateTransitionBlendsFromTheCurrentStateToTheNewOne()
		{
			var theme = TestGame.Start(TestGame.NewFolder()).ThemeController;
			var from = theme.GetCurrentState();
			// The game starts in state 4, so its tile colour is on the material.
			Assert.Equal(StateColor(theme, 4), theme.Tile1Material.color);

			theme.RunStateTransition(5, 2f);
			TestGame.Run(1f);
			// Half way the eased blend is half way between the two states' colours.
			var half = Color.Lerp(StateColor(theme, 4), StateColor(theme, 5), 0.5f);
			Assert.InRange(theme.Tile1Material.color.g, half.g - 0.02f, half.g + 0.02f);
			Assert.InRange(theme.ColorWatcherColors[0].Value.g, half.g - 0.02f, half.g + 0.02f);

			TestGame.Run(1.5f);
			// 2.5 s after a 2 s transition the state 5 values are exact, and the previous state
			// number points back at the state held before.
			Assert.Equal(StateColor(theme, 5), theme.Tile1Material.color);
			Assert.Equal(theme.SelectedTheme.States[5].StateColors[0].Value, theme.ColorWatcherColors[0].Value);
			Assert.Equal(theme.SelectedTheme.States[5].LightColor, GameObject.Find("Directional Light").GetComponent<Light>().color);
			Assert.Same(from, theme.SelectedTheme.States[theme.GetPreviousStateNumber()]);
		}

		[Fact]
		public void ANewStateChangeStopsTheRunningBlend()
		{
			var theme = TestGame.Start(TestGame.NewFolder()).ThemeController;
			theme.RunStateTransition(5, 2f);
			TestGame.Run(0.5f);
			theme.RunStateTransition(4, 2f);
			TestGame.Run(0.5f);
			// The second transition stops the first, so only one stateTransition tween remains.
			Assert.Single(theme.GetComponents<iTween>(), tween => tween._name == "stateTransition");
		}

		/// <summary>
		/// The parent sets mass 5, drag 3, force 40 and gravity under its mask; the child sets mass
		/// 2 and force 10. A field comes from the parent only when the parent's mask has it and the
		/// child's does not. Case 1 gives mass 2 from the child, drag 3 and force 40 from the
		/// parent, and gravity on. In case 2 the child's Explosion bit keeps force 10 and drag
		/// stays 0. In case 3 the parent offers nothing, so the child's values stand.
		/// </summary>
		[Theory]
		// Own values win; the parent's fill the rest (gravity too), the force and radius of an explosion together.
		[InlineData(ExplosionFieldsMask.Mass, ExplosionFieldsMask.Mass | ExplosionFieldsMask.Drag | ExplosionFieldsMask.Explosion | ExplosionFieldsMask.UseGravity, 2f, 3f, 40f)]
		[InlineData(ExplosionFieldsMask.Mass | ExplosionFieldsMask.Explosion, ExplosionFieldsMask.Explosion, 2f, 0f, 10f)]
		[InlineData(ExplosionFieldsMask.Mass, (ExplosionFieldsMask)0, 2f, 0f, 10f)]
		public void ThemeExplosionsTakeTheUnsetFieldsOfTheBaseSettings(ExplosionFieldsMask own, ExplosionFieldsMask parent, float mass, float drag, float force)
		{
			var theme = TestGame.Start(TestGame.NewFolder()).ThemeController.SelectedTheme;
			theme.ClearBaseExplosionSettions();
			// Equal range ends make Random return that single value, so the checks are exact.
			theme.ExplosionSettings.Settings[0] = new ExplosionIterationSettings
			{
				FieldsMask = parent, FieldsMaskConsideringParent = parent,
				Mass = new RangeFloat(5f, 5f), Drag = new RangeFloat(3f, 3f), ExplosionForce = new RangeFloat(40f, 40f), UseGravity = true
			};
			theme.Combo.Settings[0] = new ExplosionIterationSettings
			{
				FieldsMask = own, Mass = new RangeFloat(2f, 2f), ExplosionForce = new RangeFloat(10f, 10f)
			};

			theme.SetBaseExplosionSettions();
			var combo = theme.Combo.Settings[0];
			// The merged mask is the union of the child's and the parent's bits.
			Assert.Equal(own | parent, combo.FieldsMaskConsideringParent);
			Assert.Equal(mass, combo.Mass.Random);
			Assert.Equal(drag, combo.Drag.Random);
			Assert.Equal(force, combo.ExplosionForce.Random);
			Assert.Equal((parent & ExplosionFieldsMask.UseGravity) != 0, combo.UseGravity);
		}

		[Fact]
		public void AMatchByTheExplosionBitAloneBlowsItsPiecesOutOfView()
		{
			// A move left matches these three First tiles.
			var scene = StartOnBoard(0, 1, 3);
			var settings = scene.ThemeController.SelectedTheme.ExplosionSettings;
			// The explosion's one bit, with no gravity: only the explosion moves the pieces.
			var mask = ExplosionFieldsMask.Explosion;
			// With the Explosion bit alone and no gravity bit, only the force of 50 within radius
			// 0.5 moves the pieces, so every piece is moving at 0.8 s.
			settings.Settings[0] = new ExplosionIterationSettings
			{
				FieldsMask = mask, FieldsMaskConsideringParent = mask,
				ExplosionForce = new RangeFloat(50f, 50f), ExplosionRadius = new RangeFloat(0.5f, 0.5f)
			};

			Host.PressKey(KeyCode.LeftArrow);
			TestGame.Run(0.8f);
			var pieces = scene.ExplodedPiecesRoot.GetComponentsInChildren<Rigidbody>();
			Assert.NotEmpty(pieces);
			Assert.All(pieces, piece => Assert.True(piece.velocity.sqrMagnitude > 0f));

			TestGame.Run(3f);
			// Pieces out of view are removed, all within three seconds.
			Assert.Equal(0, scene.ExplodedPiecesRoot.childCount);
		}

		[Fact]
		public void TheRoomLookFollowsTheLevelAfterStartAndAfterAPassedPuzzle()
		{
			// Progress 14: level 2's puzzle unpassed: the room shows level 1's look until it passes.
			var scene = CameraTests.StartAt(14);
			var levels = scene.LevelController;
			Assert.Equal(1, levels.AnimatorLevelNumber);
			Assert.Equal(1, scene.RoomController.StateNumber);
			Host.Click("PuzzleButton2");
			TestGame.Run(6);
			// The test hook skips the puzzle; once its passing plays out, the animator and the
			// room both move to level 2.
			levels.SkipCurrentPassingPuzzleForTest();
			TestGame.Run(10);
			Assert.Equal(2, levels.AnimatorLevelNumber);
			Assert.Equal(2, scene.RoomController.StateNumber);
		}
	}
}
