using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fentalia;
using Fentalia.Wiring;
using I2.Loc;
using Klak.Wiring;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The UI: UIManager on "UI" with its controllers (intros, tutorials, links, subtitles, the settings
/// switches), and its screens as children, shown and hidden by UIManager's events, the camera's
/// moves and the buttons: Menu (room), Hud (desk and puzzle), Pause, Explanation, Tutorial,
/// GameOver, Subtitles, Settings, Screenshot and Shop.
/// </summary>
public static partial class MainScene
{
	private const int UiKeyPiecesCount = 5;

	private static void BuildUi(GameScene scene, Transform root, Transform prefabs)
	{
		var ui = UiNode(root, "UI");
		var manager = ui.gameObject.AddComponent<UIManager>();
		scene.UIManager = manager;
		manager.CameraController = scene.CameraController;
		manager.Cube = root.Find("Cube").GetComponent<Cube>();
		manager.IntroducingController = ui.gameObject.AddComponent<IntroducingController>();
		manager.TutorialController = ui.gameObject.AddComponent<TutorialController>();
		manager.UrlTools = ui.gameObject.AddComponent<UrlTools>();
		var explanation = ui.gameObject.AddComponent<ExplanationUIToggle>();
		var camera = scene.CameraController;
		var desk = scene.DeskController;
		var levels = scene.LevelController;

		// Room: settings and screenshot. Hud: score, key slots and pause (its "Pause" button comes
		// before the "Pause" screen, so clicking "Pause" finds the button). The screens over the desk
		// or the room have a full-screen background that takes the clicks on what they cover.
		var intro = UiScreen(ui, "Intro");
		Get<UnityEvent>(scene, "_videoWillStart").AddListener(() => intro.gameObject.SetActive(true));
		Get<UnityEvent>(scene, "_videoPlayed").AddListener(() => intro.gameObject.SetActive(false));
		var menu = UiScreen(ui, "Menu");
		var hud = UiScreen(ui, "Hud");
		manager.Score = UiText(hud, "Score", "0");
		manager.KeysParent = UiNode(hud, "Keys");
		var slots = KeyIntroductions.Max(keys => keys.Length);
		for (var k = 0; k < slots; k++)
		{
			UiKeySlot(manager.KeysParent, "KeySlot" + k);
		}
		BuildUiScreenShape(scene, root, hud, manager.KeysParent);
		var pause = UiCover(UiScreen(ui, "Pause"));
		Button back = null;
		UiButton(hud, "Pause", () =>
		{
			// Level 0's world is left only when it is done (the camera then places level 1's keys).
			back.gameObject.SetActive(levels.CurrentLevel.Number != 0);
			pause.gameObject.SetActive(true);
			manager.TransitToPauseSnapshot();
			manager.SetButtonClicksEnabled(false);
			desk.Pause();
			if (CameraController.IsPuzzleCameraPoint(camera.CurrentPoint))
				levels.CurrentLevel.Puzzle.Pause();
		});
		UnityAction closePause = () =>
		{
			pause.gameObject.SetActive(false);
			manager.TransitToDefaultSnapshot();
			manager.SetButtonClicksEnabled(true);
		};
		UiButton(pause, "PauseClose", () =>
		{
			closePause();
			desk.Resume();
			if (CameraController.IsPuzzleCameraPoint(camera.CurrentPoint))
				levels.CurrentLevel.Puzzle.Resume();
		});
		back = UiButton(pause, "Back", () => { closePause(); manager.BackButtonPressed(); });
		UiButton(pause, "ResetDesk", () => { closePause(); manager.ResetDesk(); });
		UiButton(pause, "Quit", manager.Quit);

		// One-time intros, then the desk comes in: ExplanationUIToggle dispatches on
		// UIManager.ExplanationUI once the camera is in the level's world and after each intro.
		var explanationScreen = UiCover(UiScreen(ui, "Explanation"));
		var explanationText = UiText(explanationScreen, "ExplanationText", "");
		Get<UnityEvent>(explanation, "_intro").AddListener(() =>
		{
			explanationText.text = "Level " + levels.CurrentLevel.Number;
			explanationScreen.gameObject.SetActive(true);
			levels.RunLevelIntroducing();
		});
		Get<UnityEvent>(explanation, "_obstacle").AddListener(() =>
		{
			explanationText.text = levels.CurrentLevel.GetObstacleIntroducingId().ToString();
			explanationScreen.gameObject.SetActive(true);
			levels.RunObstacleIntroducing();
		});
		Get<UnityEvent>(explanation, "_tutorial").AddListener(desk.ShowDesk);
		Get<UnityEvent>(explanation, "_none").AddListener(desk.ShowDesk);
		UiButton(explanationScreen, "Continue", () =>
		{
			explanationScreen.gameObject.SetActive(false);
			manager.IntroducingController.FinishIntroducing();
			explanation.Bang();
		}).gameObject.AddComponent<ButtonClick>();

		// Tutorials run when their board is shown: the first (level 0's first board) ends with the
		// first match and lets the board make key parts; Level01's ends when its tutorial key opens,
		// then the board is cleaned for the level's first key.
		var tutorialScreen = UiScreen(ui, "Tutorial");
		var tutorialText = UiText(tutorialScreen, "TutorialText", "");
		Set(manager, "_tutorial", UiText(tutorialScreen, "TutorialCounter", ""));
		var tutorials = new List<TutorialController.Tutorial>
		{
			UiTutorial(scene.GameplaySettings.ProgressLevel0Start, () =>
			{
				UiShowTutorial(tutorialScreen, tutorialText, "Swipe to slide the tiles; line up three alike.");
				Fentalia.EventHandler<DeskController, DeskControllerMatchedEventArgs> matched = null;
				matched = (sender, args) => { sender.Matched -= matched; manager.FirstTutorialFinish.Invoke(); };
				desk.Matched += matched;
			})
		};
		var level01 = levels.GetComponentInChildren<Level01>(true);
		tutorials.Add(UiTutorial(Get<LevelStone>(level01, "_tutorialKey").Progress(0) - 1, () =>
		{
			UiShowTutorial(tutorialScreen, tutorialText, "Match tiles to open the key.");
			EventHandlerVoid changed = null;
			changed = () => { scene.GameProgress.Changed -= changed; manager.TutorialFinish.Invoke(); };
			scene.GameProgress.Changed += changed;
		}));
		Set(manager.TutorialController, "_tutorials", tutorials.ToArray());
		UnityAction endTutorial = () =>
		{
			tutorialScreen.gameObject.SetActive(false);
			desk.TurnOffTutorialHighlight();
		};
		manager.FirstTutorialFinish.AddListener(endTutorial);
		manager.FirstTutorialFinish.AddListener(() => desk.EnableKeyPartsGeneration(true));
		manager.TutorialFinish.AddListener(endTutorial);
		manager.TutorialFinish.AddListener(() => { levels.CleanDesk(); UiAfterDeskCleared(manager, desk, explanation.Bang); });
		manager.Puzzle01FirstMove.AddListener(() => tutorialScreen.gameObject.SetActive(false));

		// A door starts its level: the Hud shows and, once the door's camera move reaches the world
		// (at once for level 0, whose desk starts before the camera is placed), the intros run.
		var waitingForWorld = false;
		manager.Door.AddListener(() =>
		{
			menu.gameObject.SetActive(false);
			hud.gameObject.SetActive(true);
			if (camera.CurrentPoint == CameraPoint.None)
				explanation.Bang();
			else
				waitingForWorld = true;
		});

		// A collected key or a finished level: the level's handler and this call clean the desk
		// together (the second call runs the cleanup); then the next board or the next puzzle.
		manager.Key.AddListener(() => { levels.CleanDesk(); UiAfterDeskCleared(manager, desk, explanation.Bang); });
		// The theme moves on to the next key's look.
		manager.Key.AddListener(scene.ThemeController.GoToNextKey);
		UnityAction levelOpened = () => { levels.CleanDesk(); UiAfterDeskCleared(manager, desk, levels.HideCollectedKeys); };
		manager.Level.AddListener(levelOpened);
		manager.Level1.AddListener(levelOpened);
		manager.Level10.AddListener(levelOpened);

		// A full board: the final score, the board blown away (with the current key's pieces for the
		// pieces variants); "Restart" deals the board again once it is empty.
		var gameOver = UiCover(UiScreen(ui, "GameOver"));
		manager.FinalScore = UiText(gameOver, "FinalScore", "");
		var gameOverText = UiText(gameOver, "GameOverText", "");
		Action<string, bool> showGameOver = (text, losesPieces) =>
		{
			gameOverText.text = text;
			manager.FinalScore.text = scene.SettingsController.Score.ToString();
			gameOver.gameObject.SetActive(true);
			if (losesPieces)
				levels.GameOverCloseKey();
			levels.CleanDeskGameOver();
		};
		manager.GameOver.AddListener(() => showGameOver("Game over", false));
		manager.GameOverPieces.AddListener(() => showGameOver("Game over: the key's pieces are lost", true));
		manager.GameOverPiecesFirst.AddListener(() => showGameOver("Game over: a full board takes the pieces of the key you are collecting", true));
		UiButton(gameOver, "Restart", () =>
		{
			gameOver.gameObject.SetActive(false);
			UiAfterDeskCleared(manager, desk, explanation.Bang);
		}).gameObject.AddComponent<ButtonClick>();

		BuildUiSubtitles(scene, root, prefabs, ui, manager);
		var subtitles = ui.Find("Subtitles");

		// The screens follow the camera: the room shows the menu, worlds and puzzles the Hud (with
		// a hint on the first puzzle), the Cube the subtitles.
		camera.CameraMoved += point =>
		{
			var isRoom = point == CameraPoint.Room;
			var isPlace = CameraController.IsWorldCameraPoint(point) || CameraController.IsPuzzleCameraPoint(point);
			menu.gameObject.SetActive(isRoom);
			hud.gameObject.SetActive(isPlace);
			subtitles.gameObject.SetActive(point == CameraPoint.Cube);
			if (!isPlace)
			{
				foreach (var screen in new[] { pause, explanationScreen, tutorialScreen, gameOver })
					screen.gameObject.SetActive(false);
			}
			if (point == CameraPoint.Puzzle1 && !levels.CurrentLevel.Puzzle.IsPassed)
				UiShowTutorial(tutorialScreen, tutorialText, "Slide the keys onto their places.");
			if (waitingForWorld && CameraController.IsWorldCameraPoint(point))
			{
				waitingForWorld = false;
				explanation.Bang();
			}
		};

		BuildUiSettings(scene, ui, manager, menu, pause);
		// The About wall's credits come in each language; LocalizedPrefabsManager shows the current one.
		var credits = Node(root.Find("Room/About"), "Credits");
		foreach (var code in LocalizationManager.Sources[0].LanguageCodes)
		{
			Node(credits, code).gameObject.AddComponent<MeshRenderer>();
		}
		Set(scene.LocalizedPrefabsManager, "_localizedRoots", new[] { credits });
		// A key or a level completed on the desk plays in slow motion.
		UnityAction sloMo = () => scene.TimeController.RunSloMo(0.3f, 0.5f);
		scene.DeskEvents.KeyCollected.AddListener(sloMo);
		scene.DeskEvents.LevelOpened.AddListener(sloMo);

		var screenshot = UiCover(UiScreen(ui, "Screenshot"));
		var sharing = screenshot.gameObject.AddComponent<ScreenshotSharing>();
		var sharingUi = screenshot.gameObject.AddComponent<ScreenshotSharingUI>();
		Set(sharing, "_aspectButton", UiAdd<Toggle>(screenshot, "Square"));
		var preview = UiAdd<Image>(screenshot, "Preview");
		Set(sharing, "_image", preview);
		Set(sharing, "_aspectRatioFitter", preview.gameObject.AddComponent<AspectRatioFitter>());
		UiButton(screenshot, "Capture", sharing.CaptureButtonOnClick);
		Set(sharingUi, "_facebookButton", UiButton(screenshot, "Facebook", sharing.FacebookButtonOnClick).gameObject);
		Set(sharingUi, "_twitterButton", UiButton(screenshot, "Twitter", sharing.TwitterButtonOnClick).gameObject);
		Set(sharingUi, "_instagramButton", UiButton(screenshot, "Instagram", sharing.InstagramButtonOnClick).gameObject);
		var share = UiButton(screenshot, "Share", sharing.ShareButtonOnClick);
		Set(sharing, "_shareButton", (RectTransform)share.transform);
		Set(sharingUi, "_shareButton", share.gameObject);
		// While the screen is open the room scrolls within its screenshot bounds.
		UiButton(screenshot, "ScreenshotClose", () => { screenshot.gameObject.SetActive(false); camera.CameraScroll.SetIsScreenshotMode(false); });
		UiButton(menu, "OpenScreenshot", () => { screenshot.gameObject.SetActive(true); camera.CameraScroll.SetIsScreenshotMode(true); });
		UiButton(menu, "GoToAbout", camera.MoveToAbout);

		var shop = UiCover(UiScreen(ui, "Shop"));
		manager.ShowShop.AddListener(() => shop.gameObject.SetActive(true));
		UiButton(shop, "ShopOpen", () => { shop.gameObject.SetActive(false); manager.UrlTools.OpenShop(); });
		UiButton(shop, "ShopClose", () => shop.gameObject.SetActive(false));
	}

	/// <summary>
	/// Subtitles (on "UI", as the camera and the Cube call it while its screen is hidden) with its
	/// texts, text fade, progress bar, the two babbling speech generators, the cue templates and the
	/// outputs they drive (camera pivot, field of view, the Cube's noise motion and eyes), and the
	/// hold-to-skip button.
	/// </summary>
	private static void BuildUiSubtitles(GameScene scene, Transform root, Transform prefabs, Transform ui, UIManager manager)
	{
		var screen = UiScreen(ui, "Subtitles");
		var subtitles = ui.gameObject.AddComponent<Subtitles>();
		manager.Subtitles = subtitles;
		Set(subtitles, "_uiAnimator", screen.gameObject.AddComponent<Animator>());
		Set(subtitles, "_subTop", UiText(screen, "SubTop", ""));
		var bottom = UiText(screen, "SubBottom", "");
		bottom.gameObject.AddComponent<TextFade>();
		Set(subtitles, "_subBottom", bottom);
		Set(subtitles, "_progress", UiAdd<Image>(screen, "Progress"));

		var camera = root.GetComponentInChildren<Camera>(true);
		Set(subtitles, "_cameraRotate", camera.transform.parent);
		Set(subtitles, "_cameraPosition", camera.transform.parent);
		var fov = ui.gameObject.AddComponent<StoppableFloatFilter>();
		Set(fov, "_value", camera.fieldOfView);
		Get<UnityEvent<float>>(fov, "_outputEvent").AddListener(value => camera.fieldOfView = value);
		Set(subtitles, "_fovFloatFilter", fov);
		// The noise cue drives the Cube's noise motion (amount and frequency) and its eyes' animation speed.
		var cube = root.Find("Cube").gameObject;
		var motion = cube.AddComponent<Klak.Motion.BrownianMotion>();
		motion.positionAmplitude = 0.02f;
		motion.rotationAmplitude = 0f;
		var eyes = cube.AddComponent<AnimatorParameterOut>();
		Set(eyes, "_animator", cube.AddComponent<Animator>());
		Set(eyes, "_parameterName", "EyeSpeed");
		Set(subtitles, "_cubeNoiseAmountFloatOut", Output(ui.gameObject, value => motion.positionAmplitude = value));
		Set(subtitles, "_cubeNoiseFrequencyFloatOut", Output(ui.gameObject, value => motion.positionFrequency = value));
		Set(subtitles, "_eyeSpeedFloatOut", Output(ui.gameObject, value => eyes.parameter = value));
		Set(subtitles, "_camera", new[] { UiCue("Rotation"), UiCue("Position"), UiCue("FOV") });
		Set(subtitles, "_cubeNoise", new[] { UiCue("Noise") });
		Set(subtitles, "_specialEvents", new[] { UiCue("Wait") });

		var audioPlayer = Node(prefabs, "SpeechAudio");
		audioPlayer.gameObject.AddComponent<AudioSource>();
		foreach (var kind in new[] { "Talk", "Sing" })
		{
			var generator = UiAdd<SpeechGenerator>(screen, kind + "Speech");
			Set(generator, "_soundManager", scene.SoundManager);
			Set(generator, "_audioSourcePrefab", audioPlayer.gameObject);
			Set(generator, "_interval", new RangeFloat(0.15f, 0.3f));
			Set(subtitles, "_" + kind.ToLower() + "SpeechGenerator", generator);
		}

		// Pressing skips a shown phrase; holding keeps skipping (Return or the pad's button too).
		var skip = UiAdd<Klak.UI.Button>(screen, "Skip");
		skip.target = skip.gameObject.AddComponent<ButtonInput>();
		skip.target.buttonDownEvent.AddListener(subtitles.SkipOn);
		skip.target.buttonUpEvent.AddListener(subtitles.SkipOff);
		skip.gameObject.AddComponent<DownUpButtonClick>();
	}

	/// <summary>
	/// The settings screen, opened from the menu and the pause screen: sound, music, sync and blind
	/// mode switches (their controllers on "UI", so the saved sound and music apply at start), the
	/// language and graphics-quality choices (one toggle each, kept on like a toggle group), skipping
	/// all dialogues, the links and rating.
	/// </summary>
	private static void BuildUiSettings(GameScene scene, Transform ui, UIManager manager, Transform menu, Transform pause)
	{
		var screen = UiCover(UiScreen(ui, "Settings"));
		var sound = ui.gameObject.AddComponent<SoundToggle>();
		UiSwitch(sound, UiToggle(screen, "SoundToggle"), sound.On, sound.Off, false);
		var music = ui.gameObject.AddComponent<MusicToggle>();
		UiSwitch(music, UiToggle(screen, "MusicToggle"), music.On, music.Off, false);
		var sync = ui.gameObject.AddComponent<SyncToggle>();
		UiSwitch(sync, UiToggle(screen, "SyncToggle"), sync.On, sync.Off, false);
		// Clicks only: its Awake shows the saved state without laying the desk out again.
		var blind = ui.gameObject.AddComponent<BlindModeToggle>();
		UiSwitch(blind, UiToggle(screen, "BlindModeToggle"), blind.On, blind.Off, true);

		var settings = scene.SettingsController;
		var skipAll = UiToggle(screen, "SkipAllDialogues");
		Get<UnityEvent>(skipAll, "_clickOn").AddListener(() => settings.SkipAllDialogues = true);
		Get<UnityEvent>(skipAll, "_clickOff").AddListener(() => settings.SkipAllDialogues = false);

		var languages = LocalizationManager.Sources[0].LanguageCodes;
		var languageToggles = new ToggleEvents[languages.Count];
		for (var i = 0; i < languages.Count; i++)
		{
			languageToggles[i] = UiToggle(screen, "Language" + char.ToUpperInvariant(languages[i][0]) + languages[i].Substring(1));
			var language = languageToggles[i].gameObject.AddComponent<LanguageToggle>();
			Set(language, "_languageCode", languages[i]);
			UiChoice(languageToggles, i, language.SetLanguageCode);
		}
		var qualities = new[] { GraphicsQuality.Normal, GraphicsQuality.Good, GraphicsQuality.Perfect };
		var qualityToggles = new ToggleEvents[qualities.Length];
		for (var i = 0; i < qualities.Length; i++)
		{
			qualityToggles[i] = UiToggle(screen, "Graphics" + qualities[i]);
			var quality = qualityToggles[i].gameObject.AddComponent<GraphicsQualityToggle>();
			Set(quality, "_graphicsQuality", qualities[i]);
			UiChoice(qualityToggles, i, quality.SetGraphicsSetting);
		}

		var urls = manager.UrlTools;
		UiButton(screen, "LinkWebsite", urls.OpenFentaliaWebsite);
		UiButton(screen, "LinkShop", urls.OpenShop);
		UiButton(screen, "LinkMusic", urls.OpenMusic);
		UiButton(screen, "LinkInstagram", urls.OpenInstagram);
		UiButton(screen, "LinkTwitter", urls.OpenTwitter);
		UiButton(screen, "LinkFacebook", urls.OpenFacebook);
		UiButton(screen, "LinkVk", urls.OpenVk);
		UiButton(screen, "LinkLanguagesEmail", urls.WriteLanguagesEmail);
		UiButton(screen, "Rate", scene.AppRater.Rate);
		UiButton(screen, "SettingsClose", () => screen.gameObject.SetActive(false));
		// A new game: the next game number, progress from the start, the scene loaded again.
		UiButton(screen, "RestartGame", () =>
		{
			scene.GameProgress.RestartGame();
			UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
		});
		foreach (var parent in new[] { menu, pause })
		{
			UiButton(parent, "OpenSettings", () =>
			{
				skipAll.SetIsOn(settings.SkipAllDialogues);
				screen.gameObject.SetActive(true);
			});
		}
	}

	/// <summary>
	/// The screen's shape: the key slots stand in a side bar on a landscape screen and in a bottom bar
	/// on a portrait one (AspectRatioParent on the Hud moves them, the screen watcher lights the bar's
	/// back); as the screen narrows the camera widens its view, the desk steps back and up over the
	/// bottom bar and the Cube shrinks. At 16:9 all stay as built.
	/// </summary>
	private static void BuildUiScreenShape(GameScene scene, Transform root, Transform hud, Transform keys)
	{
		var side = UiAdd<Image>(hud, "KeysSide");
		var bottom = UiAdd<Image>(hud, "KeysBottom");
		var watcher = scene.UIScreenWatcher;
		Get<UnityEvent>(watcher, "_onHorizontal").AddListener(() => { side.enabled = true; bottom.enabled = false; });
		Get<UnityEvent>(watcher, "_onVertical").AddListener(() => { side.enabled = false; bottom.enabled = true; });
		var parent = hud.gameObject.AddComponent<AspectRatioParent>();
		parent.HorizontalParent = side.transform;
		parent.VerticalParent = bottom.transform;
		Set(parent, "_transforms", new[] { keys });

		var camera = root.Find("CameraRig/CameraPivot/Main Camera").gameObject.AddComponent<AspectRatioCameraFieldOfView>();
		camera.MaxHorizontalCameraFieldOfView = camera.GetComponent<Camera>().fieldOfView;
		camera.MidSquareCameraFieldOfView = camera.MaxHorizontalCameraFieldOfView + 5f;
		camera.MinVerticalCameraFieldOfView = camera.MaxHorizontalCameraFieldOfView + 10f;
		var desk = scene.DeskController.transform;
		var deskY = desk.gameObject.AddComponent<AspectRatioY>();
		deskY.MaxHorizontalY = desk.localPosition.y;
		deskY.MidSquareY = deskY.MaxHorizontalY + 0.05f;
		deskY.MinVerticalY = deskY.MaxHorizontalY + 0.1f;
		var deskZ = desk.gameObject.AddComponent<AspectRatioZ>();
		deskZ.MaxHorizontalZ = desk.localPosition.z;
		deskZ.MidSquareZ = deskZ.MaxHorizontalZ * 1.3f;
		deskZ.MinVerticalZ = deskZ.MaxHorizontalZ * 1.7f;
		deskZ.MinMinVerticalZ = deskZ.MaxHorizontalZ * 2f;
		var cube = root.Find("Cube").gameObject.AddComponent<AspectRatioScaler>();
		cube.MaxHorizontalScale = cube.transform.localScale.x;
		cube.MidSquareScale = cube.MaxHorizontalScale * 0.85f;
		cube.MinVerticalScale = cube.MaxHorizontalScale * 0.7f;
	}

	private static Transform UiNode(Transform parent, string name)
	{
		var go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		return go.transform;
	}

	private static T UiAdd<T>(Transform parent, string name) where T : Component
	{
		return UiNode(parent, name).gameObject.AddComponent<T>();
	}

	private static Transform UiScreen(Transform ui, string name)
	{
		var screen = UiNode(ui, name);
		screen.gameObject.SetActive(false);
		return screen;
	}

	/// <summary>A full-screen raycast-target background: it takes the clicks on whatever it is drawn over.</summary>
	private static Transform UiCover(Transform node)
	{
		node.gameObject.AddComponent<Image>();
		var rect = (RectTransform)node;
		rect.anchorMin = Vector2.zero;
		rect.anchorMax = Vector2.one;
		rect.sizeDelta = Vector2.zero;
		return node;
	}

	private static Text UiText(Transform parent, string name, string text)
	{
		var label = UiAdd<Text>(parent, name);
		label.text = text;
		return label;
	}

	private static Button UiButton(Transform parent, string name, UnityAction action)
	{
		var button = UiAdd<Button>(parent, name);
		button.onClick.AddListener(action);
		return button;
	}

	private static ToggleEvents UiToggle(Transform parent, string name)
	{
		var toggle = UiAdd<Toggle>(parent, name);
		var events = toggle.gameObject.AddComponent<ToggleEvents>();
		Set(events, "_toggle", toggle);
		return events;
	}

	/// <summary>A switch controller's toggle and its On/Off, on the toggle's state or on clicks only.</summary>
	private static void UiSwitch(MonoBehaviour owner, ToggleEvents events, UnityAction on, UnityAction off, bool onClick)
	{
		Set(owner, "_toggle", events.GetComponent<Toggle>());
		Get<UnityEvent>(events, onClick ? "_clickOn" : "_on").AddListener(on);
		Get<UnityEvent>(events, onClick ? "_clickOff" : "_off").AddListener(off);
	}

	/// <summary>One of a group: a click on applies it and turns the others off; a click off keeps it on.</summary>
	private static void UiChoice(ToggleEvents[] group, int index, UnityAction choose)
	{
		var events = group[index];
		Get<UnityEvent>(events, "_clickOn").AddListener(() =>
		{
			choose();
			foreach (var other in group.Where(other => other != events))
				other.SetIsOn(false);
		});
		Get<UnityEvent>(events, "_clickOff").AddListener(() => events.SetIsOn(true));
	}

	/// <summary>A key slot whose pieces show as many as are collected.</summary>
	private static void UiKeySlot(Transform parent, string name)
	{
		var key = UiAdd<Key>(parent, name);
		var pieces = new GameObject[UiKeyPiecesCount];
		for (var i = 0; i < pieces.Length; i++)
		{
			pieces[i] = UiAdd<Image>(key.transform, "Piece" + i).gameObject;
		}
		for (var n = 0; n <= UiKeyPiecesCount; n++)
		{
			var count = n;
			Get<UnityEvent>(key, "_piece" + n + "Collected").AddListener(() =>
			{
				for (var i = 0; i < pieces.Length; i++)
					pieces[i].SetActive(i < count);
			});
		}
	}

	private static TutorialController.Tutorial UiTutorial(int progress, UnityAction run)
	{
		var tutorial = new TutorialController.Tutorial { Progress = progress, Run = new UnityEvent() };
		tutorial.Run.AddListener(run);
		return tutorial;
	}

	private static void UiShowTutorial(Transform screen, Text text, string hint)
	{
		text.text = hint;
		screen.gameObject.SetActive(true);
	}

	private static SpeechEvent UiCue(string id)
	{
		return new SpeechEvent { Id = id, Event = new UnityEvent() };
	}

	/// <summary>Runs the action once the desk holds no tile (a cleanup animation has ended).</summary>
	private static void UiAfterDeskCleared(MonoBehaviour host, DeskController desk, UnityAction then)
	{
		host.StartCoroutine(UiWaitThen(() => desk.Tiles.Count == 0, then));
	}

	private static IEnumerator UiWaitThen(Func<bool> until, UnityAction then)
	{
		yield return new WaitUntil(until);
		then();
	}
}
