using System;
using System.Linq;
using Fentalia;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The levels: LevelController with Level00, Level01, plain levels 2..9, Level10, Level11 and the extra
/// Level12, each with its scene loader, theme, door, puzzle and locked buttons, key puzzle and key
/// stones, and the puzzles' prefabs (keys, targets, barriers, the barriers' board button).
/// </summary>
public static partial class MainScene
{
	private const int LevelsCount = 13;
	private const int LevelKeyPartsCount = 3;
	private const int LevelPuzzleMinSize = 4;
	private const int LevelThemeValuesCount = 8;
	private const float LevelPuzzleDistance = 1f;

	private static void BuildLevels(GameScene scene, Transform root, Transform prefabs)
	{
		var controller = Add<LevelController>(root, "Levels");
		scene.LevelController = controller;
		scene.PuzzleEvents = controller.gameObject.AddComponent<PuzzleEvents>();
		// The keys' hum: Puzzle takes the source two levels above itself (Levels/LevelNN/Puzzle).
		var hum = controller.gameObject.AddComponent<AudioSource>();
		hum.clip = Clip("PuzzleHighlight", 2f);
		hum.loop = true;
		hum.volume = 0f;

		var room = root.Find("Room");
		// The room's look: "Level" n plays "RoomLevel{n}", whose event sets room state n.
		var looks = new AnimationClip[LevelsCount];
		for (var n = 0; n < LevelsCount; n++)
		{
			looks[n] = new AnimationClip("RoomLevel" + n, 0f);
			looks[n].AddEvent(new AnimationEvent { functionName = "SetCurrentState", intParameter = n, floatParameter = scene.GameplaySettings.TransitionTime });
		}
		var lookController = new RuntimeAnimatorController(looks);
		for (var n = 0; n < LevelsCount; n++)
		{
			lookController.AddTransition("Level", n, looks[n].name);
		}
		room.gameObject.AddComponent<RoomControllerLauncher>();
		room.gameObject.AddComponent<Animator>().runtimeAnimatorController = lookController;
		Set(controller, "_room", room.gameObject);
		Set(controller, "_animatorsToSetLevel", room.GetComponentsInChildren<Animator>(true));
		Set(controller, "_levelParameter", "Level");
		controller.RoomMaterial = room.GetComponent<MeshRenderer>().sharedMaterial;
		controller.DoorsMaterial = room.Find("Doors/D0/D0L").GetChild(0).GetComponent<MeshRenderer>().sharedMaterial;

		var maxKeys = KeyIntroductions.Max(keys => keys.Length);
		var size = Math.Max(LevelPuzzleMinSize, maxKeys);
		LevelPuzzlePrefabs(controller, prefabs, maxKeys);
		var boardButton = LevelBoardButton(controller, prefabs);
		var explosions = LevelExplosions();
		var points = scene.CameraController.CameraPoints.GetComponentsInChildren<AspectRatioCameraPoint>(true);

		// Before the levels: a Level sorts its stones by their opened state in its Awake.
		var stones = Node(controller.transform, "Stones");
		// One progress step per puzzle and per key part, in play order. Level00's puzzle (step 1) and
		// its first parts lie below ProgressLevel0Start, where every first launch begins; its key ends
		// at ProgressLevel0End.
		var progress = 0;
		for (var n = 0; n < LevelsCount; n++)
		{
			var name = "Level" + n.ToString("00");
			var keys = n < KeyIntroductions.Length ? KeyIntroductions[n] : new IntroducingId[0];
			var type = n == 0 ? typeof(Level00) : n == 1 ? typeof(Level01) : n == 10 ? typeof(Level10) : n == 11 ? typeof(Level11) : n == 12 ? typeof(Level12) : typeof(Level);
			var level = (Level)Node(controller.transform, name).gameObject.AddComponent(type);
			level.Number = n;
			level.transform.position = room.Find("Doors/D" + n).position;
			level.gameObject.AddComponent<LevelSceneLoader>().LevelSceneName = name;
			Set(level, "_theme", LevelTheme(scene, name, n, keys.Length, explosions));

			level.DoorButton = LevelButton(level.transform, "Door" + n, "World" + n);
			level.PuzzleButton = LevelButton(level.transform, "PuzzleButton" + n, n >= 1 && n <= CameraController.PuzzlePoints.Length ? "Puzzle" + n : null);
			var locked = LevelButton(level.transform, "Locked" + n, null);
			level.LockedButton = locked;
			Get<UnityEvent>(level, "_locked").AddListener(() => locked.gameObject.SetActive(true));
			Get<UnityEvent>(level, "_unlocked").AddListener(() => locked.gameObject.SetActive(false));
			// A passed puzzle moves the room's look on to its level.
			Get<UnityEvent>(level, "_puzzlePassed").AddListener(controller.SetAnimatorsParameter);

			// The puzzle is solved with the keys of the level before.
			var puzzleKeys = n == 0 ? 0 : KeyIntroductions[n - 1].Length;
			var point = points.FirstOrDefault(p => p.CameraPoint.ToString() == "Puzzle" + n);
			level.Puzzle = LevelPuzzle(scene, level.transform, point, n, puzzleKeys, size, ++progress, boardButton);

			var stonesOfLevel = Node(stones, name);
			if (n == 1)
			{
				Set(level, "_tutorialKey", LevelKey(stonesOfLevel, "Tutorial", IntroducingId.Keys, 1, ref progress));
				Set(level, "_openedPartsCountAfterTutorial", 1);
			}
			var levelStones = new LevelStone[keys.Length];
			for (var k = 0; k < keys.Length; k++)
			{
				var parts = n == 0 && k == 0 ? scene.GameplaySettings.ProgressLevel0End - 1 : LevelKeyPartsCount;
				levelStones[k] = LevelKey(stonesOfLevel, "Key" + k, keys[k], parts, ref progress);
			}
			Set(level, "_levelStones", levelStones);

			if (level is Level11 level11)
			{
				level11.About = room.Find("About");
				// Progress at the end of the endless level goes back to its passed puzzle.
				Set(scene.GameProgress, "_startProgressForEndlessLevel", level.Puzzle.Progress);
				Set(scene.GameProgress, "_maxProgress", progress);
			}
		}
		LevelFog(scene, room, root.Find("CameraRig/CameraPivot/Main Camera").gameObject);
	}

	/// <summary>
	/// The fog of the room's and the tiles' materials follows the camera (the tiles' also the desk's
	/// depth).
	/// </summary>
	private static void LevelFog(GameScene scene, Transform room, GameObject camera)
	{
		var theme = scene.ThemeController;
		Set(camera.AddComponent<MaterialFogPatcherRoom>(), "_fogs", new[]
		{
			new MaterialFogPatcherRoom.Fog { Name = "Room", Material = room.GetComponent<MeshRenderer>().sharedMaterial, StartOrigin = 10f, EndOrigin = 40f }
		});
		var tiles = camera.AddComponent<MaterialFogPatcher>();
		Set(tiles, "_desks", scene.DeskController.transform);
		Set(tiles, "_fogs", new MaterialFogPatcher.Fog[0]);
		Set(tiles, "_tileFogs", new[] { theme.Tile1Material, theme.Tile2Material, theme.Tile3Material, theme.KeyMaterial, theme.StoneMaterial }
			.Select(material => new MaterialFogPatcher.Fog { Name = material.name, Material = material, StartOrigin = 5f, EndOrigin = 20f }).ToArray());
	}

	/// <summary>
	/// A hidden button (Level.UpdateStates and the lock events show it) that moves the camera to its
	/// point, if it has one, before the level's own listener runs.
	/// </summary>
	private static Button LevelButton(Transform level, string name, string cameraPoint)
	{
		var button = Add<Button>(level, name);
		button.gameObject.SetActive(false);
		if (cameraPoint != null)
		{
			var launcher = button.gameObject.AddComponent<CameraControllerLauncher>();
			launcher.Point = (CameraPoint)Enum.Parse(typeof(CameraPoint), cameraPoint);
			button.onClick.AddListener(launcher.Launch);
		}
		return button;
	}

	private static LevelStone LevelKey(Transform parent, string name, IntroducingId introducingId, int partsCount, ref int progress)
	{
		var stone = Add<LevelStone>(parent, name);
		stone.IntroducingId = introducingId;
		var parts = new LevelStonePart[partsCount];
		for (var i = 0; i < parts.Length; i++)
		{
			parts[i] = Add<LevelStonePart>(stone.transform, "Part" + i);
			Set(parts[i], "_progress", ++progress);
		}
		Set(stone, "_parts", parts);
		return stone;
	}

	/// <summary>
	/// A puzzle desk in front of its camera point (hidden until the puzzle is passing): keys on the
	/// bottom row, their targets on the top row; even levels put a switchable barrier (on) in key 0's
	/// way, toggled by the board button, odd ones a fixed barrier beside the keys' paths.
	/// </summary>
	private static Puzzle LevelPuzzle(GameScene scene, Transform level, AspectRatioCameraPoint point, int number, int keys, int size, int progress, GameObject boardButton)
	{
		var go = Node(level, "Puzzle").gameObject;
		go.SetActive(false);
		if (point != null)
		{
			var view = point.transform.Find("H");
			go.transform.rotation = view.rotation;
			go.transform.position = view.position + view.rotation * Vector3.forward * LevelPuzzleDistance;
		}

		var desk = go.AddComponent<DeskController>();
		desk.Mode = DeskController.DeskControllerMode.PlayPuzzle;
		desk.Settings = scene.SettingsController;
		desk.CellPrefab = scene.DeskController.CellPrefab;
		Set(desk, "_deskSize", size);
		Set(desk, "_highlightAudioSource", go.AddComponent<AudioSource>());
		Node(go.transform, "Tiles");
		Node(go.transform, "Cells");

		var layout = Enumerable.Repeat("", size * size).ToArray();
		for (var k = 0; k < keys; k++)
		{
			layout[(size - 1) * size + k] = k.ToString();
			layout[k] = "t" + k;
		}
		var hasSwitch = number % 2 == 0 && keys > 0;
		if (hasSwitch)
		{
			layout[size] = "n";
		}
		else if (keys < size)
		{
			layout[size + keys] = "b";
		}

		var puzzle = go.AddComponent<Puzzle>();
		Set(puzzle, "_progress", progress);
		puzzle.InitialLayout = InspectorMatrixString.New(layout, size, size);
		if (hasSwitch)
		{
			var board = Node(go.transform, "Board");
			board.localPosition = new Vector3(0f, -0.5f * (size + 1) * scene.SettingsController.CellSize, 0f);
			board.gameObject.AddComponent<GameObjectEffects>().EffectContexts = new[]
			{
				new GameObjectEffects.EffectContext { Name = "Button", InstantiateAtStart = true, Prefab = boardButton }
			};
			Set(puzzle, "_puzzleButtonRoot", board);
		}
		return puzzle;
	}

	/// <summary>
	/// Keys (PuzzleElementPrefabs) and targets (PuzzleTargetPrefabs) per key number, and the switchable
	/// barrier. A key glows over its target (effect 0) and, solved, shows its target and chains the
	/// next key by its animation's events.
	/// </summary>
	private static void LevelPuzzlePrefabs(LevelController controller, Transform prefabs, int count)
	{
		var glow = LevelGlow(prefabs, "Glow").gameObject;
		var idle = new AnimationClip("KeyPuzzleIdle", 1f) { wrapMode = WrapMode.Loop };
		var overTarget = new AnimationClip("KeyPuzzleOverTarget", 1f) { wrapMode = WrapMode.Loop };
		var solved = new AnimationClip("KeyPuzzleSolved", 1f);
		solved.AddEvent(new AnimationEvent { time = 0.5f, functionName = "OnKeyPuzzleSolvedCompleted" });
		solved.AddEvent(new AnimationEvent { time = 1f, functionName = "OnKeyPuzzleSolved2Completed" });
		var animations = new RuntimeAnimatorController(idle, overTarget, solved);

		controller.PuzzleElementPrefabs = new GameObject[count];
		controller.PuzzleTargetPrefabs = new PuzzleTarget[count];
		for (var i = 0; i < count; i++)
		{
			var key = Node(prefabs, "PuzzleKey" + i).gameObject;
			key.AddComponent<Tile>();
			var effects = key.AddComponent<GameObjectEffects>();
			effects.EffectContexts = new[] { new GameObjectEffects.EffectContext { Name = "OverTarget", Prefab = glow } };
			var animator = key.AddComponent<Animator>();
			animator.runtimeAnimatorController = animations;
			animator.enabled = false;
			var element = key.AddComponent<PuzzleElement>();
			Set(element, "_animator", animator);
			Set(element, "_effects", effects);
			var target = Add<PuzzleTarget>(key.transform, "Target");
			target.gameObject.SetActive(false);
			Set(element, "_target", target);
			controller.PuzzleElementPrefabs[i] = key;
			controller.PuzzleTargetPrefabs[i] = Add<PuzzleTarget>(prefabs, "PuzzleTarget" + i);
		}

		var barrier = Add<PuzzleBarrier>(prefabs, "PuzzleBarrier");
		var barrierLook = LevelGlow(barrier.transform, "Barrier");
		Get<UnityEvent>(barrier, "_on").AddListener(barrierLook.Enable);
		Get<UnityEvent>(barrier, "_off").AddListener(barrierLook.Disable);
		Get<UnityEvent>(barrier, "_passed").AddListener(barrierLook.Disable);
		controller.PuzzleBarrierButtonPrefab = barrier;
	}

	private static ParticleSystemEffect LevelGlow(Transform parent, string name)
	{
		var go = Node(parent, name).gameObject;
		go.AddComponent<ParticleSystem>();
		return go.AddComponent<ParticleSystemEffect>();
	}

	/// <summary>
	/// The puzzle's board button: a click toggles the passing puzzle's switchable barriers.
	/// </summary>
	private static GameObject LevelBoardButton(LevelController controller, Transform prefabs)
	{
		var button = Node(prefabs, "BoardButton").gameObject;
		button.AddComponent<BoxCollider>();
		var click = button.AddComponent<ColliderClick>();
		Get<UnityEvent>(click, "_event").AddListener(controller.TogglePuzzleBarrierButtons);
		button.AddComponent<PuzzleButton>().MyColliderClick = click;
		return button;
	}

	/// <summary>
	/// Explosion settings shared by the themes: one stage flinging the pieces under gravity; the
	/// per-event settings take it over from the base (Theme.SetBaseExplosionSettions).
	/// </summary>
	private static ExplosionSettings[] LevelExplosions()
	{
		var names = new[] { "Explosion", "Combo", "GameOver", "RenewDesk", "WasteTileBottom", "WasteTileLeft", "WasteTileRight", "WasteTileTop" };
		var explosions = names.Select(name => Asset<ExplosionSettings>(name)).ToArray();
		foreach (var explosion in explosions)
		{
			explosion.Settings = new ExplosionIterationSettings[1];
		}
		var mask = ExplosionFieldsMask.Explosion | ExplosionFieldsMask.UseGravity;
		explosions[0].Settings[0] = new ExplosionIterationSettings
		{
			FieldsMask = mask, FieldsMaskConsideringParent = mask, UseGravity = true,
			ExplosionForce = new RangeFloat(40f, 60f), ExplosionRadius = new RangeFloat(0.3f, 0.5f)
		};
		return explosions;
	}

	/// <summary>
	/// The level's theme: the reserved states (3 the flash) and one per opened key (one more for
	/// Level01's tutorial key), lighter with each key; every colour and float group as long as the
	/// ThemeController's material settings need.
	/// </summary>
	private static Theme LevelTheme(GameScene scene, string name, int number, int keys, ExplosionSettings[] explosions)
	{
		var theme = Asset<Theme>("Theme" + name);
		theme.Title = name;
		theme.ExplosionSettings = theme.Titles = theme.Combos = explosions[0];
		theme.Combo = explosions[1];
		theme.GameOver = explosions[2];
		theme.RenewDesk = explosions[3];
		theme.WasteTileBottom = explosions[4];
		theme.WasteTileLeft = explosions[5];
		theme.WasteTileRight = explosions[6];
		theme.WasteTileTop = explosions[7];

		var controller = scene.ThemeController;
		var settings = new[]
		{
			controller.Tile1MaterialSettings, controller.Tile2MaterialSettings, controller.Tile3MaterialSettings, controller.KeyMaterialSettings,
			controller.StoneMaterialSettings, controller.DeskMaterialSettings, controller.BackgroundMaterialSettings
		}.SelectMany(group => group).ToArray();
		theme.ColorsCount = settings.Aggregate(LevelThemeValuesCount, (count, setting) => Math.Max(count, setting.ColorNumber + 1));
		theme.FloatsCount = settings.Aggregate(LevelThemeValuesCount, (count, setting) => Math.Max(count, setting.FloatNumber + 1));

		var hue = new Color((0.2f + 0.37f * number) % 1f, (0.5f + 0.61f * number) % 1f, (0.8f + 0.23f * number) % 1f);
		theme.States = new ThemeState[Math.Max(ThemeController.FlashStateNumber + 1, scene.GameplaySettings.ReservedStatesCount + keys + 1)];
		for (var s = 0; s < theme.States.Length; s++)
		{
			var t = (float)s / (theme.States.Length - 1);
			var color = Color.Lerp(Color.black, hue, 0.4f + 0.6f * t);
			var state = Asset<ThemeState>(theme.name + "State" + s);
			state.LightRotation = new Vector3(50f, -30f, 0f);
			state.LightIntensity = 0.6f + 0.4f * t;
			state.LightColor = color;
			state.LightStrength = 1f;
			state.BloomThreshold = 1f;
			state.BloomIntensity = 0.5f + 0.5f * t;
			state.VignetteRoundness = 1f;
			state.VignetteIntensity = 0.3f;
			state.VignetteSmoothness = 0.5f;
			state.VignetteColor = Color.black;
			foreach (var field in typeof(ThemeState).GetFields())
			{
				if (field.FieldType == typeof(NamedColor[]))
				{
					field.SetValue(state, Enumerable.Range(0, theme.ColorsCount).Select(i => new NamedColor { Name = "Color" + i, Value = color }).ToArray());
				}
				else if (field.FieldType == typeof(NamedFloat[]))
				{
					field.SetValue(state, Enumerable.Range(0, theme.FloatsCount).Select(i => new NamedFloat { Name = "Float" + i, Value = t }).ToArray());
				}
			}
			theme.States[s] = state;
		}
		return theme;
	}
}
