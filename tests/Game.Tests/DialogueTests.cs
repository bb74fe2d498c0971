/*
 * Checks the cube's story dialogue, the first level's intro and the tutorial by driving the game
 * through Host clicks, held keys and timed runs, then reading subtitle texts, screen visibility,
 * the camera point and the Cube's components. Most tests reach the dialogue through
 * PassLevel1Puzzle, which starts on saved progress, opens level 1's puzzle and passes it with the
 * level's test hook. Handlers added to Host.Logged are removed in finally blocks, and the swapped
 * localization term is put back the same way, so a failed assertion leaves no listener or altered
 * text behind for later tests.
 */
using System.IO;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The cube's story dialogue, the intros and the tutorial.</summary>
	public class DialogueTests
	{
		/// <summary>
		/// Transform.Find takes the path "screen/name" under the UI manager; a renamed child makes
		/// Find return null and the GetComponent call throw.
		/// </summary>
		private static string Text(GameScene scene, string screen, string name) =>
			scene.UIManager.transform.Find(screen + "/" + name).GetComponent<Text>().text;

		/// <summary>
		/// Reads activeSelf, the screen's own flag, not whether its parents are active too.
		/// </summary>
		private static bool IsShown(GameScene scene, string screen) =>
			scene.UIManager.transform.Find(screen).gameObject.activeSelf;

		/// <summary>From level 1's puzzle, passed at once through the game's test hook, to the cube.</summary>
		private static GameScene PassLevel1Puzzle(string prefs = "")
		{
			// The prefs fragment is passed on unchanged; the skip-setting test gives a JSON member
			// with a leading comma.
			var scene = CameraTests.StartAt(6, prefs);
			Host.Click("PuzzleButton1");
			// Six seconds lets the camera reach the puzzle before the hook passes it.
			TestGame.Run(6);
			scene.LevelController.SkipCurrentPassingPuzzleForTest();
			return scene;
		}

		[Fact]
		public void AFinishedPuzzleLeadsToTheCubesPhrasesOneAfterAnotherAndBackToTheRoom()
		{
			var babbles = 0;
			// Counts every logged line carrying the talk sound's marker, so more than three shows
			// the babble repeating through the phrase.
			System.Action<string> logged = line => babbles += line.Contains("cube text talk sfx") ? 1 : 0;
			Host.Logged += logged;
			try
			{
				var scene = PassLevel1Puzzle();
				TestGame.Run(10);
				Assert.Equal(CameraPoint.Cube, scene.CameraController.CurrentPoint);
				Assert.Equal("Level 1, phrase 1. Well done.", Text(scene, "Subtitles", "SubBottom"));
				Assert.True(babbles > 3);
				// A fill above 0.9 after ten seconds shows the phrase's progress bar has nearly
				// run out.
				Assert.True(scene.UIManager.transform.Find("Subtitles/Progress").GetComponent<Image>().fillAmount > 0.9f);

				Host.Click("Skip");
				TestGame.Run(6);
				// After a Skip the finished phrase moves up to the top line and the next one takes
				// the bottom.
				Assert.Equal("Level 1, phrase 1. Well done.", Text(scene, "Subtitles", "SubTop"));
				Assert.Equal("Level 1, phrase 2.", Text(scene, "Subtitles", "SubBottom"));

				Host.Click("Skip");
				TestGame.Run(4);
				Assert.Equal(CameraPoint.Room, scene.CameraController.CurrentPoint);
				Assert.False(scene.CameraController.CameraScroll.IsDisabled);
			}
			finally
			{
				Host.Logged -= logged;
			}
		}

		/// <summary>The first phrase's cues narrow the view, turn the camera and stir the Cube, then bring them back.</summary>
		[Fact]
		public void APhrasesCuesMoveTheCameraAndTheCubeAndBringThemBack()
		{
			var scene = PassLevel1Puzzle();
			var motion = scene.transform.Find("Cube").GetComponent<Klak.Motion.BrownianMotion>();
			var eyes = scene.transform.Find("Cube").GetComponent<Animator>();
			// Polls for up to 40 half-second runs (20 s) until the cue's exact amplitude is set,
			// then waits 1.5 s more for the camera to finish turning.
			for (var i = 0; i < 40 && motion.positionAmplitude != 0.1f; i++)
				TestGame.Run(0.5f);
			TestGame.Run(1.5f);
			Assert.Equal(new[] { 0.1f, 1f, 3f }, new[] { motion.positionAmplitude, motion.positionFrequency, eyes.GetFloat("EyeSpeed") });
			Assert.True(Camera.main.fieldOfView < 52f);
			Assert.Equal(5f, Camera.main.transform.parent.localEulerAngles.y, 2);

			TestGame.Run(4f);
			Assert.Equal(new[] { 0.02f, 0.2f, 1f }, new[] { motion.positionAmplitude, motion.positionFrequency, eyes.GetFloat("EyeSpeed") });
			Assert.Equal(60f, Camera.main.fieldOfView, 1);
			Assert.Equal(Vector3.zero, Camera.main.transform.parent.localPosition);
		}

		[Fact]
		public void TalkingAgainWhileTalkingKeepsOneBabbleAtItsPace()
		{
			var scene = TestGame.Start(TestGame.NewFolder());
			var subtitles = scene.UIManager.GetComponent<Subtitles>();
			var times = new System.Collections.Generic.List<float>();
			System.Action<string> logged = line => { if (line.Contains("cube text talk sfx")) times.Add(Time.time); };
			Host.Logged += logged;
			try
			{
				// Setting IsSpeaking twice in a row checks that a second start does not add a
				// second babble loop.
				subtitles.IsSpeaking = true;
				subtitles.IsSpeaking = true;
				TestGame.Run(3f);
			}
			finally
			{
				Host.Logged -= logged;
			}
			// Both calls babble at once; after that one babble at a time, at least 0.15 s apart.
			Assert.True(times.Count > 10);
			// The loop starts at index 2 because the first two babbles, one from each call, may
			// share a time.
			for (var i = 2; i < times.Count; i++)
				Assert.True(times[i] - times[i - 1] > 0.149f);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void TheSkipSettingOrAHeldSkipEndsTheTalkInTheRoom(bool skipAllDialogues)
		{
			// The fragment turns the SkipAllDialogues setting on in the saved prefs.
			var scene = PassLevel1Puzzle(skipAllDialogues ? ",\"SettingsController.SkipAllDialogues\":1" : "");
			TestGame.Run(3);
			// Return is held for the whole 17 s only when the setting is off, so each case ends
			// the talk one way.
			Host.SetKey(KeyCode.Return, !skipAllDialogues);
			TestGame.Run(17);
			Host.SetKey(KeyCode.Return, false);
			Assert.Equal(CameraPoint.Room, scene.CameraController.CurrentPoint);
			// With the setting on no phrase is ever shown, so the top line stays empty; a held
			// skip reaches the second phrase.
			Assert.Equal(skipAllDialogues ? "" : "Level 1, phrase 2.", Text(scene, "Subtitles", "SubTop"));
		}

		[Theory]
		[InlineData("Look[action] here.", "Смотри<Rotation 0 10 0> сюда.", "Look here.", 10f)]
		[InlineData("Look[action] here[action].", "Смотри<Rotation 0 20 0> сюда.", "Look here.", 20f)]
		[InlineData("a -> b[action] c.", "а -> б<Rotation 0 30 0 0.5> в.", "a -> b c.", 30f)]
		[InlineData("Short[action] tag.", "Короткий<Rotation 0 40> тег.", "Short tag.", 0f)]
		public void APhrasesTagsBecomeCuesAndLeaveTheText(string en, string ru, string shown, float turn)
		{
			// A translation takes its tags from the source language, in order; the cue's numbers set
			// the camera (here its turn), an optional last one delays it; a tag short of numbers is
			// only dropped.
			var term = LocalizationManager.GetTermData("Cube/AfterPuzzle/1/Phrase1");
			var original = term.Languages;
			// Index 0 is the English text and index 1 the Russian one; in the second case two
			// English tags meet one Russian tag, so only the 20° turn is applied.
			term.Languages = new[] { en, ru };
			try
			{
				var scene = PassLevel1Puzzle();
				TestGame.Run(10);
				Assert.Equal(shown, Text(scene, "Subtitles", "SubBottom"));
				Assert.Equal(turn, Camera.main.transform.parent.localEulerAngles.y, 2);
			}
			finally
			{
				term.Languages = original;
			}
		}

		[Fact]
		public void AFirstLevelStartShowsItsIntroOnceThenItsTutorial()
		{
			var folder = TestGame.NewFolder();
			var scene = TestGame.Start(folder);
			Assert.True(IsShown(scene, "Explanation"));
			Assert.Equal("Gameplay", Text(scene, "Explanation", "ExplanationText"));
			Assert.True(scene.DeskController.IsPaused);

			Host.Click("Continue");
			TestGame.Run(3);
			Assert.False(IsShown(scene, "Explanation"));
			Assert.True(IsShown(scene, "Tutorial"));
			Assert.False(scene.DeskController.IsPaused);

			// A second start on the same folder reads the intro's played flag saved by the first.
			scene = TestGame.Start(folder);
			Assert.False(IsShown(scene, "Explanation"));
			Assert.True(IsShown(scene, "Tutorial"));
		}

		[Theory]
		[InlineData("IntroducingController_IsPlayed_Gameplay")]
		[InlineData("SettingsController.Obstacle")]
		public void AnIntroPlayedOrSwitchedOffDoesNotCome(string flag)
		{
			var folder = TestGame.NewFolder();
			// Settings flags are written as 0 (switched off) and the IsPlayed flag as 1 (already
			// played), so each case suppresses the intro its own way.
			File.WriteAllText(Path.Combine(folder, "prefs.json"),
				"{\"int\":{\"PlayerPrefsVersion\":2,\"" + flag + "\":" + (flag.StartsWith("Settings") ? 0 : 1) + "}}");
			var scene = TestGame.Start(folder);
			Assert.False(IsShown(scene, "Explanation"));
			Assert.True(IsShown(scene, "Tutorial"));
		}
	}
}
