/*
 * Tests the HUD and the screen handling around it: the pause menu's pause, resume, desk reset and
 * quit, Back from a puzzle, a key slot's pieces, slow motion, and the screen watcher's reaction to
 * size changes. Each test starts a fresh game folder and acts through Host clicks, screen sizes
 * and timed runs. Results are read from component state, logged lines collected from Host.Logged,
 * and private UnityEvents reached through MainScene.Get.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fentalia;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class HudTests
	{
		[Fact]
		public void TheHudPausesResumesResetsTheDeskFollowsTheScreenAndQuits()
		{
			var scene = TestGame.Start(TestGame.NewFolder());
			var desk = scene.DeskController;
			var log = new List<string>();
			Host.Logged += log.Add;
			// The explanation's screen covers the Hud.
			Assert.False(Host.Click("Pause"));
			Host.Click("Continue");
			TestGame.Run(3f);
			Assert.False(desk.IsPaused);

			Host.Click("Pause");
			// Pausing also switches off the static ButtonClickController and fades the Master
			// mixer, as the logged line shows.
			Assert.True(desk.IsPaused && scene.UIManager.IsPause && !ButtonClickController.IsEnabled);
			Assert.Contains("[audio] mixer Master to Pause in 1 s", log);
			Assert.False(Host.Click("Back"));
			Host.Click("PauseClose");
			Assert.False(desk.IsPaused || scene.UIManager.IsPause || !ButtonClickController.IsEnabled);

			var tiles = desk.Tiles.ToList();
			Host.Click("Pause");
			Host.Click("ResetDesk");
			TestGame.Run(3f);
			// A reset replaces every tile object, so none of the old tiles may remain, yet the
			// desk is not left empty.
			Assert.Empty(tiles.Intersect(desk.Tiles));
			Assert.NotEmpty(desk.Tiles);
			Assert.False(desk.IsPaused);

			var rig = Camera.main.transform.parent.parent;
			var z = rig.position.z;
			var deskZ = desk.transform.localPosition.z;
			// A portrait size pulls the camera rig back, moves the desk forward, widens the view
			// to 70°, shrinks the Cube to 0.7 and moves the keys to the bottom bar.
			Host.SetScreenSize(1080, 1920);
			TestGame.Run(1f);
			Assert.Equal(ScreenType.V, scene.UIScreenWatcher.ScreenType);
			Assert.True(rig.position.z < z && desk.transform.localPosition.z > deskZ);
			Assert.Equal(70f, Camera.main.fieldOfView);
			Assert.Equal(0.7f, scene.transform.Find("Cube").localScale.x, 5);
			Assert.Equal("KeysBottom", scene.UIManager.KeysParent.parent.name);
			Assert.True(scene.UIManager.KeysParent.parent.GetComponent<Image>().enabled);

			Host.Click("Pause");
			Host.Click("Quit");
			Host.Click("PauseClose");
			Host.Logged -= log.Add;
			// The quit request is read after PauseClose, so closing the menu does not cancel it.
			Assert.True(Host.QuitRequested);
			Assert.Contains("[app] quit", log);
		}

		[Fact]
		public void BackFromAPuzzleStopsItThroughItsLevelAndGoesToTheRoom()
		{
			var folder = TestGame.NewFolder();
			// The saved progress of 6 opens level 1's puzzle button.
			File.WriteAllText(Path.Combine(folder, "prefs.json"), "{\"int\":{\"GameProgress.Progress\":6,\"PlayerPrefsVersion\":2}}");
			var scene = TestGame.Start(folder);
			Host.Click("PuzzleButton1");
			TestGame.Run(6f);
			var puzzle = scene.LevelController.CurrentLevel.Puzzle.GetComponent<DeskController>();
			Assert.True(puzzle.IsPlaying);

			Host.Click("Pause");
			Assert.True(Host.Click("Back"));
			TestGame.Run(5f);
			Assert.False(puzzle.IsPlaying);
			Assert.Equal(CameraPoint.Room, scene.CameraController.CurrentPoint);
			// Back must also clear the pause and turn the static click controller on again.
			Assert.False(scene.UIManager.IsPause || !ButtonClickController.IsEnabled);
		}

		[Fact]
		public void AKeySlotShowsItsOpenedPiecesAndAnnouncesOnlyAChange()
		{
			var scene = TestGame.Start(TestGame.NewFolder());
			var slot = scene.UIManager.KeysParent.GetComponentInChildren<Key>(true);
			// Four pieces are set without announcing first, so the next call is a real change from
			// four to two and the third call repeats the same value.
			slot.UpdateOpenedPieces(4, false);
			var log = new List<string>();
			Host.Logged += log.Add;
			slot.UpdateOpenedPieces(2, true);
			slot.UpdateOpenedPieces(2, true);
			Host.Logged -= log.Add;
			// Only the first two of the slot's five pieces stay active.
			Assert.Equal(new[] { true, true, false, false, false }, Enumerable.Range(0, 5).Select(i => slot.transform.GetChild(i).gameObject.activeSelf));
			Assert.Single(log, line => line.Contains("KeyFliedToUI"));
		}

		/// <summary>Slow motion eases time, fixed steps and pitch down, holds, and eases back to 1; the cheater's
		/// scale multiplies the game's; while DiscardNewValues is set (the intro) a slow motion changes nothing.</summary>
		[Fact]
		public void SlowMotionSlowsTimeAndPitchThenReturns()
		{
			var scene = TestGame.Start(TestGame.NewFolder());
			var fixedStep = Time.fixedDeltaTime;
			var time = scene.TimeController;
			time.RunSloMo(0.25f, 1f);
			TestGame.Run(1.5f);
			Assert.InRange(Time.timeScale, 0.25f, 0.3f);
			// The fixed step is scaled together with the time scale, and the audio pitch follows
			// as well.
			Assert.Equal(fixedStep * Time.timeScale, Time.fixedDeltaTime, 5);
			Assert.Equal(Time.timeScale, Pitch(scene));
			TestGame.Run(3f);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(fixedStep, Time.fixedDeltaTime, 5);
			Assert.Equal(1f, Pitch(scene));

			scene.TimeScaleCheater.TimeScale = 2f;
			// The cheater's 2 multiplies the game's own 1, giving 2.
			Assert.Equal(2f, Time.timeScale);
			scene.TimeScaleCheater.TimeScale = 1f;
			// With DiscardNewValues set the slow motion is ignored and the scale stays at 1.
			time.DiscardNewValues = true;
			time.RunSloMo(0.25f, 1f);
			TestGame.Run(1f);
			Assert.Equal(1f, Time.timeScale);
		}

		private static float Pitch(GameScene scene)
		{
			// Reads the first pitching mixer's exposed "Pitch" parameter, ignoring GetFloat's
			// success result.
			scene.SoundManager.Settings.PitchingAudioMixers[0].GetFloat("Pitch", out var pitch);
			return pitch;
		}

		/// <summary>Every size change raises ScreenChanged; the orientation event only when the screen turns
		/// (a square one has none).</summary>
		[Theory]
		[InlineData(1080, 1920, ScreenType.V, "_onVertical")]
		[InlineData(1000, 1000, ScreenType.S, null)]
		[InlineData(2560, 1080, ScreenType.H, null)]
		public void AScreenSizeChangeSetsTheScreenTypeAndFiresItsEvents(int width, int height, ScreenType type, string fired)
		{
			var watcher = TestGame.Start(TestGame.NewFolder()).UIScreenWatcher;
			var events = Listen(watcher);
			var changed = 0;
			watcher.ScreenChanged += () => changed++;
			Host.SetScreenSize(width, height);
			TestGame.Run(0.1f);
			Assert.Equal(type, watcher.ScreenType);
			Assert.Equal(fired == null ? new string[0] : new[] { fired }, events);
			// Exactly one ScreenChanged call is expected for a single size change.
			Assert.Equal(1, changed);
		}

		private static List<string> Listen(UIScreenWatcher watcher)
		{
			var events = new List<string>();
			foreach (var name in new[] { "_onHorizontal", "_onVertical" })
			{
				// Each private orientation event gets a listener that records the field's name, so
				// the test can compare which ones fired.
				MainScene.Get<UnityEvent>(watcher, name).AddListener(() => events.Add(name));
			}
			return events;
		}
	}
}
