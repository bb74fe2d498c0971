/*
 * Checks the settings panel, opened by clicking Continue, Pause and OpenSettings. One click on
 * each toggle applies its change at once; the changes survive a restart on the same folder, and
 * the toggle states read back afterwards. AssertApplied holds the expected effects: muted mixers,
 * quality level 0 with the normal post-processing profile, Russian credits, sync off and dialogues
 * skipped. Separate tests cover the events of ToggleEvents and where the graphics quality comes
 * from.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fentalia;
using I2.Loc;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class SettingsToggleTests
	{
		/// <summary>
		/// Order matters: the expected array after the restart is matched to these names by
		/// position.
		/// </summary>
		private static readonly string[] Toggles = { "SoundToggle", "MusicToggle", "GraphicsNormal", "BlindModeToggle", "LanguageRu", "SyncToggle", "SkipAllDialogues" };

		[Fact]
		public void EachToggleAppliesAtOnceIsSavedAndComesBackOnTheNextStart()
		{
			var folder = TestGame.NewFolder();
			var scene = TestGame.Start(folder);
			Host.Click("Continue");
			Host.Click("Pause");
			Host.Click("OpenSettings");
			foreach (var name in Toggles)
				Assert.True(Host.Click(name), name);
			TestGame.Run(1f);
			AssertApplied(scene);

			// The language already chosen: its toggle stays on and nothing changes.
			Host.Click("LanguageRu");
			TestGame.Run(1f);
			Assert.Equal("ru", LocalizationManager.CurrentLanguageCode);
			Assert.True(IsOn("LanguageRu"));
			Assert.False(IsOn("LanguageEn"));

			scene = TestGame.Start(folder);
			AssertApplied(scene);
			Host.Click("Continue");
			Host.Click("Pause");
			Host.Click("OpenSettings");
			// After the clicks, SoundToggle, MusicToggle and SyncToggle read off and the other
			// four read on.
			Assert.Equal(new[] { false, false, true, true, true, false, true }, Toggles.Select(IsOn));
			Host.Click("PauseClose");
		}

		private static void AssertApplied(GameScene scene)
		{
			var sound = scene.SoundManager.Settings;
			// -80 dB is the floor of a Unity audio mixer, so sound and music are both muted.
			Assert.Equal(-80f, Volume(sound.SoundMixers[0]));
			Assert.Equal(-80f, Volume(sound.MusicMixer));
			Assert.Equal(0, QualitySettings.GetQualityLevel());
			Assert.StartsWith("normal", Camera.main.GetComponent<PostProcessingBehaviour>().profile.name);
			var credits = scene.transform.Find("Room/About/Credits");
			Assert.True(credits.Find("ru").gameObject.activeSelf);
			Assert.False(credits.Find("en").gameObject.activeSelf);
			Assert.NotEmpty(scene.DeskController.Tiles);
			Assert.DoesNotContain(scene.DeskController.Tiles, tile => tile.name.StartsWith("TileClean"));
			Assert.True(scene.GameProgress.DontSync);
			Assert.True(scene.SettingsController.SkipAllDialogues);
		}

		private static float Volume(AudioMixer mixer)
		{
			mixer.GetFloat("Volume", out var volume);
			return volume;
		}

		private static bool IsOn(string toggle)
		{
			return GameObject.Find(toggle).GetComponent<Toggle>().isOn;
		}

		[Fact]
		public void ToggleEventsTurnAClickIntoOneChangeAndOneClickEventAndCodeIntoAChangeOnly()
		{
			TestGame.Start(TestGame.NewFolder());
			Host.Click("Continue");
			Host.Click("Pause");
			Host.Click("OpenSettings");
			var events = GameObject.Find("SkipAllDialogues").GetComponent<ToggleEvents>();
			var fired = new List<string>();
			// A foreach variable is fresh in each pass, so each listener adds its own event name.
			foreach (var name in new[] { "_on", "_off", "_clickOn", "_clickOff" })
			{
				MainScene.Get<UnityEvent>(events, name).AddListener(() => fired.Add(name));
			}

			Host.Click("SkipAllDialogues");
			// A click fires the state event and then the click event; SetIsOn from code fires only
			// the state event.
			Assert.Equal(new[] { "_on", "_clickOn" }, fired);
			fired.Clear();
			events.SetIsOn(false);
			Assert.Equal(new[] { "_off" }, fired);
			Host.Click("PauseClose");
		}

		/// <summary>No saved choice: the device's recommendation (a desktop gets Perfect), saved only when chosen;
		/// a saved one applies; a version 1 save of 2 or more reads as Good.</summary>
		[Theory]
		[InlineData("\"PlayerPrefsVersion\":2", GraphicsQuality.Perfect)]
		[InlineData("\"PlayerPrefsVersion\":2,\"GraphicsQuality\":0", GraphicsQuality.Normal)]
		[InlineData("\"PlayerPrefsVersion\":1,\"GraphicsQuality\":2", GraphicsQuality.Good)]
		public void TheGraphicsQualityComesFromTheSaveOrTheDevice(string saved, GraphicsQuality expected)
		{
			// The enum value is the Unity quality level, and its lower-case name starts the
			// post-processing profile's name; for example, Normal is level 0 with a profile named
			// "normal...".
			var folder = TestGame.NewFolder();
			File.WriteAllText(Path.Combine(folder, "prefs.json"), "{\"int\":{" + saved + "}}");
			var scene = TestGame.Start(folder);
			Assert.Equal(expected, scene.GraphicsSettings.GraphicsQuality);
			Assert.Equal((int)expected, QualitySettings.GetQualityLevel());
			Assert.StartsWith(expected.ToString().ToLowerInvariant(), Camera.main.GetComponent<PostProcessingBehaviour>().profile.name);
			// The key exists afterwards only when the save had it, so the device's recommendation
			// is not written back.
			Assert.Equal(saved.Contains("GraphicsQuality"), PlayerPrefs.HasKey("GraphicsQuality"));
		}
	}
}
