using System.Collections.Generic;
using System.Linq;
using Fentalia;
using UnityEngine;

/// <summary>
/// The desk part of the main scene: the DeskController with its cells, the prefabs it instantiates
/// (cells' traps, energy and portals, tiles, keys, stones, key borders), the next-tile preview, the
/// score popups, DeskEvents, FromPointsController, the key places and the levels' boards.
/// </summary>
public static partial class MainScene
{
	/// <summary>
	/// What each key stone introduces, per level number and key index; Level01's tutorial key, kept
	/// outside its key list, introduces IntroducingId.Keys. Board k of level n holds the obstacles of
	/// that level's keys 0..k. The endless Level11 has one key, closed again once collected
	/// (Level11.DeskOnRemoved); the extra Level12 has none.
	/// </summary>
	internal static readonly IntroducingId[][] KeyIntroductions =
	{
		new[] { IntroducingId.Gameplay },
		new[] { IntroducingId.MovingStones, IntroducingId.None },
		new[] { IntroducingId.Stones, IntroducingId.None },
		new[] { IntroducingId.Borders, IntroducingId.None },
		new[] { IntroducingId.DoubleStones, IntroducingId.None },
		new[] { IntroducingId.Trap, IntroducingId.None },
		new[] { IntroducingId.Phantom, IntroducingId.None },
		new[] { IntroducingId.ImpudentStone, IntroducingId.None },
		new[] { IntroducingId.LizardStone, IntroducingId.None },
		new[] { IntroducingId.Portal, IntroducingId.None },
		new[] { IntroducingId.Energy, IntroducingId.None },
		new[] { IntroducingId.None },
		new IntroducingId[0]
	};

	/// <summary>
	/// Parts of every key prefab; a key stone may have at most this many parts.
	/// </summary>
	internal const int DeskKeyPartsCount = 8;

	/// <summary>
	/// How far in front of the camera the desk stands: its 5 cells of SettingsController.CellSize fill
	/// about half the view.
	/// </summary>
	private const float DeskDistance = 1.2f;

	private static void BuildDesk(GameScene scene, Transform root, Transform prefabs)
	{
		var settings = scene.SettingsController;
		var size = settings.DeskSize;

		// The desk, like the key places, stays in front of the camera (its show and hide flights
		// start and end just behind it), so it is in view in every level's world.
		var camera = root.Find("CameraRig/CameraPivot/Main Camera");
		var desk = Add<DeskController>(camera, "Desk");
		desk.transform.localPosition = new Vector3(0f, 0f, DeskDistance);
		scene.DeskController = desk;
		desk.Settings = settings;
		Set(desk, "_deskSize", size);
		Node(desk.transform, "Tiles");
		// "Cells" stays empty: DeskController.CreateDeskCells fills it from CellPrefab, so each cell
		// has run its Awake before the desk uses it.
		Node(desk.transform, "Cells");
		desk.CellPrefab = Add<Cell>(prefabs, "Cell");

		desk.TrapPrefab = Add<TrapSkin>(prefabs, "Trap");
		desk.EnergyPrefab = Add<EnergySkin>(prefabs, "Energy");
		desk.PortalInPrefab = Add<PortalInSkin>(prefabs, "PortalIn");
		desk.PortalOutPrefab = Add<PortalOutSkin>(prefabs, "PortalOut");
		desk.Tile1Prefabs = new[] { DeskTile<MainGameplayTileSkin>(prefabs, "Tile1") };
		desk.Tile2Prefabs = new[] { DeskTile<MainGameplayTileSkin>(prefabs, "Tile2") };
		desk.Tile3Prefabs = new[] { DeskTile<MainGameplayTileSkin>(prefabs, "Tile3") };
		desk.TileCleanPrefabs = new[] { DeskTile<MainGameplayTileSkin>(prefabs, "TileClean") };
		desk.Key1Prefabs = new[] { DeskKey(prefabs, "Key1") };
		desk.Key2Prefabs = new[] { DeskKey(prefabs, "Key2") };
		desk.Key3Prefabs = new[] { DeskKey(prefabs, "Key3") };
		desk.KeyCleanPrefabs = new[] { DeskKey(prefabs, "KeyClean") };
		desk.StonePrefabs = new[] { DeskTile<MainGameplayTileSkin>(prefabs, "Stone") };
		// The impudent stone is a barrier stone with its own skin: no tile type of its own exists.
		desk.BarrierStonePrefabs = new[] { DeskTile<MainGameplayTileSkin>(prefabs, "BarrierStone"), DeskTile<ImpudentSkin>(prefabs, "ImpudentStone") };
		desk.OneDirectionStonePrefabs = new[] { DeskTile<MainGameplayTileSkin>(prefabs, "OneDirectionStone") };
		desk.OneDirectionSubStonePrefab = DeskTile<MainGameplayTileSkin>(prefabs, "OneDirectionSubStone");
		var phantom = DeskTile<PhantomSkin>(prefabs, "PhantomStone");
		var particles = Add<ParticlesRunner>(phantom.transform, "PhantomParticles");
		particles.gameObject.AddComponent<ParticleSystem>();
		particles.gameObject.SetActive(false);
		phantom.GetComponent<PhantomSkin>().PhantomParticlesRunner = particles;
		desk.PhantomStonePrefabs = new[] { phantom };
		desk.LizardStonePrefabs = new[] { DeskTile<LizardSkin>(prefabs, "LizardStone") };

		var borders = new TileBorder[(int)BorderType.Count];
		for (var type = BorderType.II; type < BorderType.Count; type++)
		{
			borders[(int)type] = Add<TileBorder>(prefabs, "Border" + type);
			Set(borders[(int)type], "_type", type);
		}
		Set(desk, "_tileBorderPrefabs", new TileBorder.EnumArray { Data = borders });

		var hum = Add<AudioSource>(desk.transform, "HighlightAudio");
		hum.clip = Clip("Highlight");
		hum.loop = true;
		hum.volume = 0f;
		Set(desk, "_highlightAudioSource", hum);
		Set(desk, "_nextTileController", DeskNextTile(desk.transform));

		var canvas = new GameObject("ScoreCanvas", typeof(RectTransform)).transform;
		canvas.SetParent(root, false);
		desk.ScoreController = canvas.gameObject.AddComponent<ScoreController>();
		desk.ScoreController.ScoreCanvas = (RectTransform)canvas;
		desk.ScoreController.ScorePrefab = DeskScore(prefabs);

		// The registrator hides the desk until a level attaches to it.
		scene.DeskEvents = Add<DeskEvents>(root, "DeskEvents");
		scene.DeskEvents.gameObject.AddComponent<DeskControllerRegistrator>();

		var from = Add<FromPointsController>(root, "FromPoints");
		from.Points = new Transform[Mathf.Max(2, KeyIntroductions.Max(keys => keys.Length))];
		for (var i = 0; i < from.Points.Length; i++)
		{
			from.Points[i] = Node(from.transform, "Point" + i);
			from.Points[i].localPosition = new Vector3(0.2f * i, 0f, -0.5f);
		}
		scene.FromPointsController = from;
		scene.TheFirstKeyPlace = Node(camera, "TheFirstKeyPlace");
		scene.TheFirstKeyPlace.localPosition = new Vector3(0f, 0f, DeskDistance / 2f);
		scene.KeyPlace = Node(camera, "KeyPlace");
		scene.KeyPlace.localPosition = new Vector3(0f, 0f, DeskDistance / 2f);

		// Child 0 holds the tutorial board (Level01), child Number + 1 level Number's boards, one per key.
		scene.DesksSettings = Node(root, "DesksSettings");
		DeskBoard(Node(scene.DesksSettings, "Tutorial"), "Board", size, new IntroducingId[0], false, false);
		var hasBorders = false;
		for (var number = 0; number < KeyIntroductions.Length; number++)
		{
			var group = Node(scene.DesksSettings, "Level" + number.ToString("00"));
			var keys = KeyIntroductions[number];
			for (var k = 0; k < keys.Length; k++)
			{
				hasBorders |= keys[k] == IntroducingId.Borders;
				DeskBoard(group, "Key" + k, size, keys.Take(k + 1).ToArray(), hasBorders, number != 0);
			}
		}
	}

	/// <summary>
	/// A board of the given obstacles; coloured tiles are left to the random start. Level00's board
	/// makes key parts only once Level00.Activate or the tutorial enables them.
	/// </summary>
	private static void DeskBoard(Transform group, string name, int size, IntroducingId[] obstacles, bool hasBorders, bool isPlayable)
	{
		var board = Add<DeskSettings>(group, name);
		var cells = new CellSettings[size * size];
		for (var i = 0; i < cells.Length; i++)
			cells[i] = new CellSettings();
		foreach (var obstacle in obstacles)
			DeskObstacle(cells, size, obstacle);
		board.Cells = DeskSettingsMatrix.New(cells, size, size);
		board.CanGenerateKeyParts = board.UseInEndlessMode = isPlayable;
		if (!hasBorders)
			board.BorderPolicies = new DeskSettings.BorderPolicy[0];
		else if (obstacles.Contains(IntroducingId.Energy))
			board.BorderPolicies = new[] { new DeskSettings.BorderPolicy { Type = BorderType.O, Rotations = new[] { TileRotation.Angle0 } } };
	}

	private static void DeskObstacle(CellSettings[] cells, int size, IntroducingId obstacle)
	{
		int a = 1, b = size - 2, c = size / 2;
		switch (obstacle)
		{
			case IntroducingId.MovingStones:
				DeskPut(cells, size, a, a, TileType.Stone, CellType.None);
				DeskPut(cells, size, b, b, TileType.Stone, CellType.None);
				break;
			case IntroducingId.Stones:
				DeskPut(cells, size, c, c, TileType.BarrierStone, CellType.None);
				DeskPut(cells, size, a, b, TileType.None, CellType.Barrier);
				break;
			case IntroducingId.DoubleStones:
				DeskPut(cells, size, a, a, TileType.VerticalStone, CellType.None);
				DeskPut(cells, size, a + 1, a, TileType.VerticalSubStone, CellType.None);
				DeskPut(cells, size, b, b - 1, TileType.HorizontalStone, CellType.None);
				DeskPut(cells, size, b, b, TileType.HorizontalSubStone, CellType.None);
				break;
			case IntroducingId.Trap:
				DeskPut(cells, size, a, a, TileType.None, CellType.Trap);
				DeskPut(cells, size, b, b, TileType.None, CellType.Trap);
				break;
			case IntroducingId.Phantom:
				DeskPut(cells, size, c, c, TileType.PhantomStone, CellType.None);
				break;
			case IntroducingId.ImpudentStone:
				DeskPut(cells, size, a, b, TileType.BarrierStone, CellType.None);
				DeskPut(cells, size, b, a, TileType.BarrierStone, CellType.None);
				break;
			case IntroducingId.LizardStone:
				DeskPut(cells, size, c, c, TileType.LizardStone, CellType.None);
				break;
			case IntroducingId.Portal:
				DeskPut(cells, size, a, a, TileType.None, CellType.PortalIn);
				DeskPut(cells, size, b, b, TileType.None, CellType.PortalOut);
				break;
			case IntroducingId.Energy:
				DeskPut(cells, size, c, c, TileType.None, CellType.Energy);
				DeskPut(cells, size, a, b, TileType.None, CellType.Energy);
				break;
		}
	}

	private static void DeskPut(CellSettings[] cells, int size, int row, int col, TileType tileType, CellType cellType)
	{
		cells[row * size + col].TileType = tileType;
		cells[row * size + col].CellType = cellType;
	}

	/// <summary>
	/// A tile template: Tile and its skin on the root, the model under "Group" (swaying idly; the unfractured
	/// body and the inactive fractured piece that flies off when the tile explodes), and "Effects" with the
	/// highlight slot and its Animator. A tile teleported out of a portal entrance is destroyed.
	/// </summary>
	private static GameObject DeskTile<TSkin>(Transform prefabs, string name) where TSkin : MainGameplayTileSkin
	{
		var tile = Add<Tile>(prefabs, name);
		var skin = tile.gameObject.AddComponent<TSkin>();
		var group = Node(tile.transform, "Group");
		// The idle sway that the skin stops while the tile goes into a trap.
		group.gameObject.AddComponent<PositionOscillator>();
		group.gameObject.AddComponent<RotationOscillator>();
		var fractured = DeskModel(group, "Unfractured", "Fractured");
		fractured.AddComponent<Rigidbody>().isKinematic = true;
		fractured.SetActive(false);
		var effects = Add<GameObjectEffects>(tile.transform, "Effects");
		effects.gameObject.AddComponent<Animator>();
		effects.EffectContexts = new[] { new GameObjectEffects.EffectContext { Name = "Highlight" } };
		Set(skin, "_group", group.gameObject);
		Set(skin, "_unfractured", group.GetChild(0).gameObject);
		Set(skin, "_fractured", fractured);
		Set(skin, "_effects", effects);
		skin.PortalInEnd.AddListener(tile.gameObject.AddComponent<CallbackDestroyer>().Destroy);
		return tile.gameObject;
	}

	/// <summary>
	/// Creates blank models under parent, one per name; returns the last.
	/// </summary>
	private static GameObject DeskModel(Transform parent, params string[] names)
	{
		GameObject model = null;
		foreach (var name in names)
		{
			model = Add<MeshFilter>(parent, name).gameObject;
			model.GetComponent<MeshFilter>().mesh = new Mesh { name = name };
			model.AddComponent<MeshRenderer>();
		}
		return model;
	}

	/// <summary>
	/// A key-part tile: one tile part and one key part per key part number, all hidden until
	/// KeySkin.SetupKey shows the current one, inside the unfractured body so they go with it when the
	/// tile explodes (a collected key part has left for the UI by then); the Animator plays the
	/// completed key.
	/// </summary>
	private static GameObject DeskKey(Transform prefabs, string name)
	{
		var key = DeskTile<KeySkin>(prefabs, name);
		key.AddComponent<Animator>().enabled = false;
		var body = key.transform.Find("Group/Unfractured");
		var tileParts = new GameObject[DeskKeyPartsCount];
		var keyParts = new GameObject[DeskKeyPartsCount];
		for (var i = 0; i < DeskKeyPartsCount; i++)
		{
			tileParts[i] = DeskModel(body, "TilePart" + i);
			tileParts[i].SetActive(false);
			keyParts[i] = DeskModel(body, "KeyPart" + i);
			keyParts[i].AddComponent<BoxCollider>().enabled = false;
			keyParts[i].SetActive(false);
		}
		var skin = key.GetComponent<KeySkin>();
		Set(skin, "_tileParts", tileParts);
		Set(skin, "_keyParts", keyParts);
		return key;
	}

	/// <summary>
	/// The preview's model is its child 0; the Animator's "RotateNextTile" swaps the model at half turn
	/// (OnDidHalfRotation) and returns to "Idle" at its end, so the next call plays it again.
	/// </summary>
	private static NextTileController DeskNextTile(Transform desk)
	{
		var next = Add<NextTileController>(desk, "NextTile");
		DeskModel(next.transform, "Model");
		Set(next, "_clean", new Mesh { name = "NextClean" });
		Set(next, "_blind1", new Mesh { name = "NextBlind1" });
		Set(next, "_blind2", new Mesh { name = "NextBlind2" });
		Set(next, "_blind3", new Mesh { name = "NextBlind3" });
		var rotate = new AnimationClip("RotateNextTile", 0.5f);
		rotate.AddEvent(new AnimationEvent { time = 0.25f, functionName = "OnDidHalfRotation" });
		rotate.AddEvent(new AnimationEvent { time = 0.5f, functionName = "LaunchAnimation", stringParameter = "Idle" });
		var animator = next.gameObject.AddComponent<Animator>();
		animator.runtimeAnimatorController = new RuntimeAnimatorController(new AnimationClip("Idle", 0f), rotate);
		next.gameObject.AddComponent<AnimationLauncher>().Animators = new List<Animator> { animator };
		return next;
	}

	/// <summary>
	/// The score popup: digit slots and labels under a disabled explosion that Score enables; they fall
	/// away as its pieces and the popup goes once out of view.
	/// </summary>
	private static GameObject DeskScore(Transform prefabs)
	{
		var score = Add<Score>(prefabs, "Score");
		var explosion = Add<FracturedExplosion>(score.transform, "Explosion");
		explosion.enabled = false;
		explosion.AutoRemoveAfterDisappearing = true;
		explosion.RemoveMyGameObjectToo = true;
		explosion.Settings = Asset<ExplosionSettings>("ScoreExplosion");
		explosion.Settings.Settings = new[]
		{
			new ExplosionIterationSettings { FieldsMask = ExplosionFieldsMask.UseGravity, FieldsMaskConsideringParent = ExplosionFieldsMask.UseGravity, UseGravity = true }
		};
		Set(score, "_explosion", explosion);
		// The popup's pieces fly by the current theme's combo settings.
		explosion.gameObject.AddComponent<ThemedComboExplosion>();
		var digits = new[] { Node(explosion.transform, "Digit0"), Node(explosion.transform, "Digit1") };
		foreach (var digit in digits)
			digit.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		Set(score, "_digits", digits);
		foreach (var label in new[] { "Combo1", "Combo2", "Combo3", "Fragment", "Key" })
		{
			var model = DeskModel(prefabs, label + "Label");
			model.AddComponent<Rigidbody>().isKinematic = true;
			var items = new[] { new WeighedGameObjects.Item { Value = model, Weight = 1f } };
			Set(score, "_" + char.ToLower(label[0]) + label.Substring(1), new WeighedGameObjects { Items = items });
		}
		return score.gameObject;
	}
}
