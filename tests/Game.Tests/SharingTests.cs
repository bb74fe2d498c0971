/*
 * Checks screenshots and outgoing links. StartInRoom starts once to set progress to 10, then
 * starts again so the game opens in the room. It hands back the log handler it subscribed, so each
 * test's finally removes the same delegate. Opened links appear as "[url] " lines in the host log,
 * which the tests compare in click order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class SharingTests
	{
		/// <summary>Starts a game that has passed level 0, so it opens in the room, and records the logged lines.</summary>
		private static GameScene StartInRoom(string folder, List<string> log, out Action<string> onLog)
		{
			TestGame.Start(folder).LevelController.SetGameProgressForTestImmediate(10);
			onLog = log.Add;
			Host.Logged += onLog;
			return TestGame.Start(folder);
		}

		[Fact]
		public void ACaptureWritesAPngAndEachLinkOpensItsUrl()
		{
			var folder = TestGame.NewFolder();
			var log = new List<string>();
			var scene = StartInRoom(folder, log, out var onLog);
			try
			{
				Assert.True(Host.Click("OpenScreenshot"));
				Assert.True(Host.Click("Square"));
				Assert.True(Host.Click("Capture"));
				TestGame.Run(0.5f);
				// The desktop's provider shares nowhere, so no share button shows.
				var screen = scene.UIManager.transform.Find("Screenshot");
				Assert.All(new[] { "Facebook", "Twitter", "Instagram", "Share" }, name => Assert.False(screen.Find(name).gameObject.activeSelf));
				Assert.NotNull(screen.Find("Preview").GetComponent<Image>().sprite);

				var png = File.ReadAllBytes(Path.Combine(folder, "data", "Screenshot.png"));
				// The PNG signature begins with 0x89 followed by the letters P, N, G.
				Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
				int side = Math.Min(Screen.width, Screen.height);
				// In a PNG, the IHDR chunk follows the 8-byte signature, its 4-byte length and its
				// 4-byte type. Width is therefore the big-endian int at bytes 16 to 19, and height
				// at bytes 20 to 23. Square crops to the shorter screen side, for example 1080 by
				// 1080 on a 1920 by 1080 screen.
				Assert.Equal(side, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
				Assert.Equal(side, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);

				Host.Click("ScreenshotClose");
				Host.Click("OpenSettings");
				// Cleared so only the lines from the link clicks are compared.
				log.Clear();
				foreach (var link in new[] { "LinkWebsite", "LinkMusic", "LinkInstagram", "LinkTwitter", "LinkFacebook", "LinkVk", "Rate" })
				{
					Assert.True(Host.Click(link));
				}
				// Seven clicks give six lines once audio lines are dropped, so Rate logs no other
				// line.
				Assert.Equal(new[]
				{
					"[url] studio.example", "[url] https://fanlink.to/examplemusic", "[url] http://instagram.com/examplestudio",
					"[url] http://twitter.com/examplestudio", "[url] http://facebook.com/examplestudio", "[url] http://vk.com/examplestudio"
				}, log.Where(line => !line.StartsWith("[audio]")));
			}
			finally
			{
				Host.Logged -= onLog;
			}
		}

		/// <summary>
		/// English, the default, gives the first shop and subject. The Russian toggle switches
		/// both. A subject term set on UrlTools makes the mail subject that term's text,
		/// percent-encoded.
		/// </summary>
		[Theory]
		[InlineData(null, null, "[url] https://www.etsy.com/listing/100000000", "[url] mailto:hello@studio.example?subject=Languages")]
		[InlineData("LanguageRu", null, "[url] http://vk.com/market-10000000?w=product-10000000_1000000", "[url] mailto:hello@studio.example?subject=%D0%AF%D0%B7%D1%8B%D0%BA%D0%B8")]
		[InlineData(null, "App Store/Subtitle (30)", "[url] https://www.etsy.com/listing/100000000", "[url] mailto:hello@studio.example?subject=A%20puzzle%20behind%20every%20door")]
		public void TheShopAndTheLanguageMailFollowTheLanguage(string languageToggle, string subjectTerm, string shop, string mail)
		{
			var log = new List<string>();
			var scene = StartInRoom(TestGame.NewFolder(), log, out var onLog);
			try
			{
				if (subjectTerm != null)
				{
					MainScene.Set(scene.UIManager.UrlTools, "_languagesSubjectTerm", subjectTerm);
				}
				Host.Click("OpenSettings");
				if (languageToggle != null)
				{
					Assert.True(Host.Click(languageToggle));
				}
				log.Clear();
				Host.Click("LinkShop");
				Host.Click("LinkLanguagesEmail");
				Assert.Equal(new[] { shop, mail }, log.Where(line => line.StartsWith("[url]")));
			}
			finally
			{
				Host.Logged -= onLog;
			}
		}
	}
}
