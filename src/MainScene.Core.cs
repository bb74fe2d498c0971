using System;
using Fentalia;
using Klak.Motion;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.PostProcessing;
using UnityEngine.Video;

/// <summary>
/// The scene's core: settings assets, intro video, sound, time, graphics, the camera rig with its
/// points and scrolling, theme and room looks, the room with its doors and the Cube.
/// </summary>
public static partial class MainScene
{
	private const float CoreDoorSpacing = 4f;
	private const int CoreDoorsCount = 13;
	private const int CoreRoomStatesCount = 13;
	private const int CoreMusicCount = 12;
	private const int CoreStateColorsCount = 4;
	private const float CoreCameraY = 1.5f;
	private const float CoreWallZ = -10f;
	private const float CoreRoomZ = CoreWallZ - 8f;
	private const float CorePuzzleZ = CoreWallZ - 2.5f;
	private const float CoreWorldZ = CoreWallZ + 6f;

	private static readonly string[] CoreSoundIds =
	{
		"Move", "Match", "ComboMatch", "PuzzleMove", "MoveDisabled", "TileAppearing", "EnergyIn", "TrapCatch",
		"LizardSpin", "TileBreaking", "KeyFlyingToUI", "KeyFliedToUI", "KeyCollected", "KeyPieceCollected",
		"GameOverSadSound", "PuzzleCompleted", "DoorOut", "PuzzleOut",
		"cube text talk sfx", "cube sing talk sfx", "cube angry text talk sfx", "cube angry sing talk sfx"
	};

	private static void BuildCore(GameScene scene, Transform root, Transform prefabs)
	{
		scene.SettingsController = CoreSettings();
		scene.GameplaySettings = CoreGameplay();
		// Its progress bounds follow the levels' step numbering and are set with the levels.
		scene.GameProgress = _coreProgress = _coreProgress != null ? _coreProgress : Asset<GameProgress>("GameProgress");

		// The intro plays from the root's own player and source; GameScene removes both afterwards.
		var video = root.gameObject.AddComponent<VideoPlayer>();
		video.clip = new VideoClip("Intro", 5.0);
		video.playOnAwake = false;
		var introAudio = root.gameObject.AddComponent<AudioSource>();
		introAudio.clip = Clip("Intro", 5f);
		introAudio.playOnAwake = false;
		introAudio.mute = true;

		// First active child, so Camera.main exists for every later Awake. CameraController moves
		// the rig, two levels above the camera; the rig follows the scroll target while scrolling.
		var rig = Node(root, "CameraRig");
		rig.position = new Vector3(CoreDoorX(1), CoreCameraY, CoreRoomZ);
		var camera = Add<Camera>(Node(rig, "CameraPivot"), "Main Camera");
		camera.tag = "MainCamera";
		var postProcessing = camera.gameObject.AddComponent<PostProcessingBehaviour>();
		var scrollTarget = Node(root, "CameraScrollTarget");
		scrollTarget.position = rig.position;

		var light = Add<Light>(root, "Directional Light");
		var obstaclesLight = Add<Light>(root, "Obstacles Light");

		scene.SoundManager = Add<SoundManager>(root, "SoundManager");
		scene.SoundManager.Settings = CoreSoundSettings();

		Set(scene.TimeController, "_cheater", scene.TimeScaleCheater);

		scene.GraphicsSettings = Add<GraphicsSettings>(root, "GraphicsSettings");
		scene.AppRater = Add<AppRater>(root, "AppRater");
		scene.AchievementManager = Add<AchievementManager>(root, "AchievementManager");
		scene.ScreenshotTaker = Add<ScreenshotTaker>(root, "ScreenshotTaker");
		scene.LocalizedPrefabsManager = Add<LocalizedPrefabsManager>(root, "LocalizedPrefabsManager");
		var watcher = new GameObject("UIScreenWatcher", typeof(RectTransform));
		watcher.transform.SetParent(root, false);
		scene.UIScreenWatcher = watcher.AddComponent<UIScreenWatcher>();
		scene.ExplodedPiecesRoot = Node(root, "ExplodedPieces");

		var digit = Material("Digit");
		scene.DigitPrefabs = new Transform[10];
		for (int i = 0; i < scene.DigitPrefabs.Length; i++)
		{
			scene.DigitPrefabs[i] = Node(prefabs, "Digit" + i);
			scene.DigitPrefabs[i].gameObject.AddComponent<MeshRenderer>().sharedMaterial = digit;
		}

		var cube = Add<Cube>(root, "Cube");
		cube.transform.position = new Vector3(CoreCubeX(), CoreCameraY, CoreWallZ);

		var roomMaterial = Material("Room");
		var doorsMaterial = Material("Doors");
		var background = Material("Background");
		var about = CoreRoom(root, roomMaterial, doorsMaterial);

		// Theme, room look and camera controllers read LevelController.CurrentLevel in Start, which
		// LevelController.Start sets, so they live in a second root object that wakes after "Game".
		var controllers = new GameObject("Controllers").transform;

		var themeObject = Node(controllers, "Theme");
		var postProcessingController = themeObject.gameObject.AddComponent<PostProcessingController>();
		Set(postProcessingController, "_postProcessingBehaviour", postProcessing);
		foreach (var profile in new[] { "_normalGame", "_normalRoom", "_goodGame", "_goodRoom", "_perfectGame", "_perfectRoom" })
		{
			Set(postProcessingController, profile, Asset<PostProcessingProfile>(profile.TrimStart('_')));
		}
		Set(scene.GraphicsSettings, "_postProcessingController", postProcessingController);

		scene.ThemeController = CoreTheme(themeObject, light, obstaclesLight, background);
		scene.RoomController = CoreRoomController(themeObject, roomMaterial, doorsMaterial, background);
		// As the editor's OnValidate leaves them: the room's materials and the camera background in
		// the current state.
		foreach (var setting in Get<MaterialSetting[]>(scene.RoomController, "_materialSettings"))
		{
			var color = scene.RoomController.GetCurrentState().StateColors[setting.ColorNumber].Value;
			setting.Material.SetColor(setting.MaterialValue, color);
			if (setting.ApplyToCameraBackgroud)
				camera.backgroundColor = color;
		}

		var cameraController = Add<CameraController>(controllers, "CameraController");
		scene.CameraController = cameraController;
		cameraController.CameraPoints = Node(cameraController.transform, "CameraPoints").gameObject;
		foreach (CameraPoint point in Enum.GetValues(typeof(CameraPoint)))
		{
			if (point != CameraPoint.None && point != CameraPoint.Count)
			{
				CorePoint(cameraController.CameraPoints.transform, point);
			}
		}
		Set(cameraController, "_moveToAboutTransform", about);

		cameraController.CameraScroll = cameraController.gameObject.AddComponent<CameraScroll>();
		var follow = rig.gameObject.AddComponent<SmoothFollow>();
		Set(cameraController.CameraScroll, "_movingObject", scrollTarget.gameObject);
		Set(cameraController.CameraScroll, "_smoothFollow", follow);
		foreach (var field in new[] { "_minScrollX", "_minScreenshotScrollX" })
		{
			Set(cameraController.CameraScroll, field, CoreDoorX(0) - 1.5f);
		}
		foreach (var field in new[] { "_maxScrollX", "_maxScreenshotScrollX" })
		{
			Set(cameraController.CameraScroll, field, about.position.x + 1.5f);
		}
		Set(cameraController.CameraScroll, "_wallZ", CoreWallZ);
		cameraController.DoorScroller = cameraController.gameObject.AddComponent<DoorScroller>();

		cameraController.RoomScrollStateTransition = cameraController.gameObject.AddComponent<RoomScrollStateTransition>();
		// The room's current look holds up to the last door; towards the About wall it blends into the
		// last room look and the doors' looped sound fades out.
		var states = scene.RoomController.States;
		var scrollStates = new[]
		{
			new RoomScrollState { X = CoreDoorX(CoreDoorsCount - 1), IsNormalState = true, RoomState = states[0] },
			new RoomScrollState { X = about.position.x, RoomState = states[states.Length - 1], LoopedSfxVolume = 0f }
		};
		for (int i = 0; i < scrollStates.Length; i++)
		{
			Set(scrollStates[i], "_name", i == 0 ? "Room" : "About");
			Set(scrollStates[i], "_on", new UnityEvent());
		}
		Set(cameraController.RoomScrollStateTransition, "_roomScrollStates", scrollStates);

		// Entering a world flashes the theme in and switches post-processing to its game profile,
		// then settles on the level's key state; leaving it blends back to the room's look. The
		// Cube talks once the camera reaches it.
		var theme = scene.ThemeController;
		var gameplay = scene.GameplaySettings;
		cameraController.StartedMovingToWorld.AddListener(() => theme.StartFromRoomTransition(gameplay.TransitionTime));
		cameraController.StartedMovingToWorld.AddListener(() => postProcessingController.SetRoomMode(false));
		cameraController.MovedToWorld.AddListener(theme.GoToNextKey);
		cameraController.StartedMovingFromWorld.AddListener(() => scene.RoomController.StartFromWorldTransition(gameplay.TransitionTime));
		cameraController.StartedMovingFromWorld.AddListener(() => postProcessingController.SetRoomMode(true));
		// It talks from the next frame, once the camera's move has ended: a move asked for during
		// another (the way back when there is nothing to say) would be dropped.
		cameraController.CubeStartedTalking.AddListener(() => cube.Invoke(nameof(Cube.RunAfterPuzzleSpeech), 0f));

		// The first placement leaves the room's scrolling off; a room start turns it on once the intro
		// has played. The door arrows show while the current door is out of view and bring it back.
		Get<UnityEvent>(scene, "_videoPlayed").AddListener(() =>
		{
			if (cameraController.CurrentPoint == CameraPoint.Room)
				cameraController.SetScrollEnabled(true);
		});
		var doorScroller = cameraController.DoorScroller;
		foreach (var side in new[] { "Left", "Right" })
		{
			var arrow = Add<UnityEngine.UI.Button>(cameraController.transform, "Door" + side);
			arrow.gameObject.SetActive(false);
			arrow.onClick.AddListener(doorScroller.OnButtonPressed);
			Get<UnityEvent>(doorScroller, "_" + side.ToLower() + "ButtonShowing").AddListener(() => arrow.gameObject.SetActive(true));
			Get<UnityEvent>(doorScroller, "_" + side.ToLower() + "ButtonHiding").AddListener(() => arrow.gameObject.SetActive(false));
		}
	}

	private static float CoreDoorX(int number)
	{
		return number * CoreDoorSpacing;
	}

	private static float CoreCubeX()
	{
		return CoreDoorX(1) - CoreDoorSpacing / 2f;
	}

	// The settings assets outlive a scene load, as assets do: what they hold in memory (GoToStory, a
	// test jump's progress, not merged with the cloud again) reaches the reloaded scene.
	private static SettingsController _coreSettings;
	private static GameProgress _coreProgress;

	private static SettingsController CoreSettings()
	{
		if (_coreSettings != null)
			return _coreSettings;
		var settings = _coreSettings = Asset<SettingsController>("SettingsController");
		settings.FrameRate = 30;
		settings.CellSize = 0.12f;
		settings.DeskSize = 5;
		settings._introducingDefault = true;
		settings._obstacleDefault = true;
		settings._tutorialDefault = true;
		settings._gameOverTutorialDefault = false;
		return settings;
	}

	private static GameplaySettings CoreGameplay()
	{
		var settings = Asset<GameplaySettings>("GameplaySettings");
		settings.ProgressLevel0Start = 4;
		settings.ProgressLevel0End = 6;
		// A key part left unmatched this many moves is annihilated (0 would switch it off).
		settings.AnnihilationCounter = 20;
		settings.KeyMoveToInFrontOfCameraCurve = CoreCurve(0f, 1f);
		settings.KeyMoveToAimCurve = CoreCurve(0f, 1f);
		settings.KeyPartMoveCurve = CoreCurve(0f, 1f);
		settings.KeyPartMoveZ = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, -0.3f), new Keyframe(1f, 0f));
		settings.TheFirstKeyAngle = Vector3.zero;
		settings.KeyAngleRangeX = settings.KeyAngleRangeY = settings.KeyAngleRangeZ = new RangeFloat(-30f, 30f);
		settings.FinalAngleRangeX = settings.FinalAngleRangeY = settings.FinalAngleRangeZ = new RangeFloat(-10f, 10f);
		// A finished level's door closes once the camera has come back through it (the world to
		// puzzle move takes 4 s), after the next puzzle has taken its keys.
		settings.DoorOpeningDelay = 0.5f;
		settings.DoorClosingDelay = 4f;
		settings.PuzzleFromCameraEase = iTween.EaseType.easeOutQuad;
		// States 0..3 of every theme are reserved (3 is the flash); key states follow.
		settings.ReservedStatesCount = 4;
		settings.DelayBetweenLevelAndObstacle = 1f;
		return settings;
	}

	private static AnimationCurve CoreCurve(float from, float to)
	{
		return new AnimationCurve(new Keyframe(0f, from), new Keyframe(1f, to));
	}

	/// <summary>
	/// Mixer 0 holds the "Default" and "Pause" snapshots, mixer 1 "Room" and "Level n"; snapshots
	/// and groups exist once asked for by name.
	/// </summary>
	private static SoundManagerSettings CoreSoundSettings()
	{
		var settings = Asset<SoundManagerSettings>("SoundManagerSettings");
		var master = new AudioMixer { name = "Master" };
		var ambience = new AudioMixer { name = "Ambience" };
		var sfx = new AudioMixer { name = "Sfx" };
		var music = new AudioMixer { name = "Music" };
		settings.AudioMixers = new[] { master, ambience };
		settings.PitchingAudioMixers = new[] { sfx };
		settings.SoundMixers = new[] { sfx, ambience };
		settings.MusicMixer = music;
		settings.SfxAudioGroup = sfx.FindMatchingGroups("Sfx")[0];
		settings.MusicAudioGroup = music.FindMatchingGroups("Music")[0];
		settings.PlayingVolumeCurve = CoreCurve(0f, 1f);
		settings.PlayingVolumeTime = 1f;
		settings.FadingVolumeCurve = CoreCurve(1f, 0f);
		settings.FadingVolumeTime = 1f;

		settings.Sounds = new Sound[CoreSoundIds.Length];
		for (int i = 0; i < CoreSoundIds.Length; i++)
		{
			settings.Sounds[i] = new Sound { Id = CoreSoundIds[i], Clips = new[] { Clip(CoreSoundIds[i], 0.5f) } };
		}
		// Music: level n plays track n - 1, the room track 11. Looped effects: door n plays n - 1,
		// the last door 11.
		settings.Music = new AudioClip[CoreMusicCount];
		settings.LoopedSFXs = new LoopedSFX[CoreMusicCount];
		for (int i = 0; i < CoreMusicCount; i++)
		{
			settings.Music[i] = Clip("Music " + i, 60f);
			settings.LoopedSFXs[i] = new LoopedSFX { Clip = Clip("Looped " + i, 10f), RoomVolume = 1f, GameVolume = 0.3f };
		}
		return settings;
	}

	/// <summary>
	/// "Room" with its material and "Doors/D{n}" for D0..D12: leaves D{n}L and D{n}R, each with an
	/// active look (child 0) and an inactive look (child 1), and HolesCloser. Returns the About point.
	/// </summary>
	private static Transform CoreRoom(Transform root, Material roomMaterial, Material doorsMaterial)
	{
		var room = Node(root, "Room");
		room.gameObject.AddComponent<MeshRenderer>().sharedMaterial = roomMaterial;
		var doors = Node(room, "Doors");
		for (int n = 0; n < CoreDoorsCount; n++)
		{
			var door = Node(doors, "D" + n);
			door.position = new Vector3(CoreDoorX(n), 1f, CoreWallZ);
			foreach (var side in new[] { "L", "R" })
			{
				var leaf = Node(door, "D" + n + side);
				leaf.localPosition = new Vector3(side == "L" ? -0.5f : 0.5f, 0f, 0f);
				var active = Node(leaf, "Active");
				active.gameObject.AddComponent<MeshRenderer>().sharedMaterial = doorsMaterial;
				active.gameObject.SetActive(false);
				Node(leaf, "Inactive").gameObject.AddComponent<MeshRenderer>().sharedMaterial = roomMaterial;
			}
			Node(door, "HolesCloser").gameObject.AddComponent<MeshRenderer>().sharedMaterial = roomMaterial;
		}
		var about = Node(room, "About");
		about.position = new Vector3(CoreDoorX(CoreDoorsCount - 1) + CoreDoorSpacing, CoreCameraY, CoreWallZ);
		return about;
	}

	/// <summary>
	/// Tile, key and stone materials take colour 0 of their theme state group, the background
	/// (shared with the room) colour 0 of the desk group.
	/// </summary>
	private static ThemeController CoreTheme(Transform themeObject, Light light, Light obstaclesLight, Material background)
	{
		var theme = themeObject.gameObject.AddComponent<ThemeController>();
		Set(theme, "_light", light);
		Set(theme, "_obstaclesLight", obstaclesLight);
		theme.Tile1Material = Material("Tile1");
		theme.Tile2Material = Material("Tile2");
		theme.Tile3Material = Material("Tile3");
		theme.KeyMaterial = Material("Key");
		theme.StoneMaterial = Material("Stone");
		theme.Tile1MaterialSettings = new[] { CoreMaterialSetting(theme.Tile1Material, 0, false) };
		theme.Tile2MaterialSettings = new[] { CoreMaterialSetting(theme.Tile2Material, 0, false) };
		theme.Tile3MaterialSettings = new[] { CoreMaterialSetting(theme.Tile3Material, 0, false) };
		theme.KeyMaterialSettings = new[] { CoreMaterialSetting(theme.KeyMaterial, 0, false) };
		theme.StoneMaterialSettings = new[] { CoreMaterialSetting(theme.StoneMaterial, 0, false) };
		theme.DeskMaterialSettings = new[] { CoreMaterialSetting(background, 0, true) };
		theme.BackgroundMaterialSettings = new MaterialSetting[0];
		theme.ColorWatcherColors = CoreColors(0);
		theme.ColorWatcherDeskColors = CoreColors(0);
		return theme;
	}

	private static MaterialSetting CoreMaterialSetting(Material material, int colorNumber, bool isCommon)
	{
		return new MaterialSetting
		{
			Id = material.name, MaterialValue = "_Color", Material = material, ColorNumber = colorNumber,
			IsCommon = isCommon, ApplyToCameraBackgroud = isCommon
		};
	}

	/// <summary>
	/// A room look per level number (RoomControllerLauncher events pick them): colour 0 the
	/// background, 1 the room, 2 the doors.
	/// </summary>
	private static RoomController CoreRoomController(Transform themeObject, Material roomMaterial, Material doorsMaterial, Material background)
	{
		var room = themeObject.gameObject.AddComponent<RoomController>();
		var states = new RoomState[CoreRoomStatesCount];
		for (int i = 0; i < states.Length; i++)
		{
			states[i] = Asset<RoomState>("RoomState" + i);
			states[i].StateColors = CoreColors(i);
			states[i].StateFloats = new NamedFloat[0];
			states[i].BloomThreshold = 1f;
			states[i].BloomIntensity = 0.5f;
			states[i].VignetteRoundness = 1f;
			states[i].VignetteIntensity = 0.3f;
			states[i].VignetteSmoothness = 0.5f;
			states[i].VignetteColor = Color.black;
		}
		Set(room, "_states", states);
		Set(room, "_materialSettings", new[]
		{
			CoreMaterialSetting(background, 0, true),
			CoreMaterialSetting(roomMaterial, 1, false),
			CoreMaterialSetting(doorsMaterial, 2, false)
		});
		// As the editor's OnValidate leaves it: the watcher colours of the current state.
		room.ColorWatcherColors = CoreColors(0);
		return room;
	}

	private static NamedColor[] CoreColors(int shade)
	{
		var colors = new NamedColor[CoreStateColorsCount];
		for (int i = 0; i < colors.Length; i++)
		{
			float v = 0.2f + 0.6f * (i + 1) / colors.Length - 0.02f * shade;
			colors[i] = new NamedColor { Name = "Color" + i, Value = new Color(v, v, v, 1f) };
		}
		return colors;
	}

	/// <summary>
	/// A point with its "V", "S" and "H" children (portrait further back, landscape closest): the
	/// room facing the wall, puzzles just before their doors, worlds beyond them (the camera goes
	/// through the door; the room view centres on a level's door by its world's x).
	/// </summary>
	private static void CorePoint(Transform parent, CameraPoint point)
	{
		var name = point.ToString();
		Vector3 position;
		if (point == CameraPoint.Room)
			position = new Vector3(CoreDoorX(1), CoreCameraY, CoreRoomZ);
		else if (point == CameraPoint.Cube)
			position = new Vector3(CoreCubeX(), CoreCameraY, CorePuzzleZ);
		else if (name.StartsWith("World"))
			position = new Vector3(CoreDoorX(int.Parse(name.Substring(5))), CoreCameraY, CoreWorldZ);
		else
			position = new Vector3(CoreDoorX(int.Parse(name.Substring(6))), CoreCameraY, CorePuzzleZ);

		var node = Node(parent, name);
		node.position = position;
		node.gameObject.AddComponent<AspectRatioCameraPoint>().CameraPoint = point;
		Node(node, "V").localPosition = new Vector3(0f, 0f, -2f);
		Node(node, "S").localPosition = new Vector3(0f, 0f, -1f);
		Node(node, "H").localPosition = Vector3.zero;
	}
}
