/*
 * Persists game settings and progress in PlayerPrefs. Debug toggles marked InspectorProperty go
 * through the base class's SaveProperty and LoadProperty and are cached in fields, as are score
 * and graphics quality. OnEnable fills these caches only after UpgradeSettingsIfNeeded has
 * migrated or wiped the stored data. Other values, such as the audio switches, levels and stone
 * flags, are read from PlayerPrefs on every get. The setters outside the InspectorProperty group
 * call PlayerPrefs.Save immediately.
 */
using System;
using Fentalia;
using UnityEngine;

public class SettingsController : InspectorPropertiesScriptable
{
	/// <summary>
	/// Schema version of the stored data, kept under the key PlayerPrefsVersion.
	/// UpgradeSettingsIfNeeded brings older numbers up to this one, so raise it together with a new
	/// migration branch.
	/// </summary>
	private const int PlayerPrefsVersion = 2;

	/// <summary>
	/// Range only limits the inspector slider to 30 through 120; values assigned in code are not
	/// clamped.
	/// </summary>
	[Range(30f, 120f)] public int FrameRate = 30;
	public float CellSize = 0.12f;
	public int DeskSize;

	[Space]
	[SerializeField] public bool _introducingDefault;
	[SerializeField] public bool _obstacleDefault;
	[SerializeField] public bool _tutorialDefault;
	[SerializeField] public bool _gameOverTutorialDefault;

	/// <summary>
	/// Runtime-only fields. HueydowLayer is resolved by name in OnEnable and is -1 if no such layer
	/// exists. GoToStory is raised by TestButtonsController.SelectStory just before the scene
	/// reloads.
	/// </summary>
	[NonSerialized] public int HueydowLayer;
	[NonSerialized] public bool GoToStory;

	private const string IsMusicEnabledKey = "IsMusicEnabled";
	private const string IsSoundEnabledKey = "IsSoundEnabled";
	private const string GraphicsQualityKey = "GraphicsQuality";
	private const string CurrentLevelKey = "CurrentLevel";
	private const string TileMapKey = "TileMap";
	private const string ScoreKey = "Score";
	private const string IsGameplayKey = "IsGameplay";
	/// <summary>
	/// Level 2, stone 3 gives Level2Stone3IsOpened, and part 4 of that stone gives
	/// Level2Stone3Part4IsOpened.
	/// </summary>
	private const string LevelStoneIsOpenedKey = "Level{0}Stone{1}IsOpened";
	private const string LevelStonePartIsOpenedKey = "Level{0}Stone{1}Part{2}IsOpened";
	private const string LastLevelKey = "LastLevel";
	/// <summary>
	/// These key strings name stored data, so renaming any of them leaves earlier saved values
	/// unread.
	/// </summary>
	private const string ShowShopStatusKey = "ShowShopStatusStatusStatus";

	/// <summary>
	/// Cached copies loaded in OnEnable; the setters write the cache and PlayerPrefs together.
	/// </summary>
	private int _score;
	private int _graphicsQuality;
	private bool _allFiguresAtTheBeginning;
	private bool _lastMoveAtTheBeginning;
	private bool _introducing;
	private bool _obstacle;
	private bool _skipAllDialogues;
	private bool _tutorial;
	private int _themeDebugStateNumber;
	private bool _roomControllerIsDebugMode;
	private bool _gameOverTutorial;
	private bool _testVideo;
	private bool _traceAnimationEvents;
	private bool _isCleanTiles;

	[InspectorProperty]
	public bool AllFiguresAtTheBeginning
	{
		get { return _allFiguresAtTheBeginning; }
		set
		{
			// Unchanged values are skipped. On a real change, the assignment inside the argument
			// list runs first, so the field already holds the new value when SaveProperty receives
			// it along with the lambda naming the property. Every InspectorProperty setter below
			// repeats this pattern.
			if (_allFiguresAtTheBeginning != value)
				SaveProperty(() => AllFiguresAtTheBeginning, _allFiguresAtTheBeginning = value);
		}
	}

	[InspectorProperty]
	public bool LastMoveAtTheBeginning
	{
		get { return _lastMoveAtTheBeginning; }
		set
		{
			if (_lastMoveAtTheBeginning != value)
				SaveProperty(() => LastMoveAtTheBeginning, _lastMoveAtTheBeginning = value);
		}
	}

	[InspectorProperty]
	public bool Introducing
	{
		get { return _introducing; }
		set
		{
			if (_introducing != value)
				SaveProperty(() => Introducing, _introducing = value);
		}
	}

	[InspectorProperty]
	public bool Obstacle
	{
		get { return _obstacle; }
		set
		{
			if (_obstacle != value)
				SaveProperty(() => Obstacle, _obstacle = value);
		}
	}

	[InspectorProperty]
	public bool SkipAllDialogues
	{
		get { return _skipAllDialogues; }
		set
		{
			if (_skipAllDialogues != value)
				SaveProperty(() => SkipAllDialogues, _skipAllDialogues = value);
		}
	}

	[InspectorProperty]
	public bool Tutorial
	{
		get { return _tutorial; }
		set
		{
			if (_tutorial != value)
				SaveProperty(() => Tutorial, _tutorial = value);
		}
	}

	[InspectorProperty]
	public int ThemeDebugStateNumber
	{
		get { return _themeDebugStateNumber; }
		set
		{
			if (_themeDebugStateNumber != value)
				SaveProperty(() => ThemeDebugStateNumber, _themeDebugStateNumber = value);
		}
	}

	[InspectorProperty]
	public bool RoomControllerIsDebugMode
	{
		get { return _roomControllerIsDebugMode; }
		set
		{
			if (_roomControllerIsDebugMode != value)
				SaveProperty(() => RoomControllerIsDebugMode, _roomControllerIsDebugMode = value);
		}
	}

	[InspectorProperty]
	public bool GameOverTutorial
	{
		get { return _gameOverTutorial; }
		set
		{
			if (_gameOverTutorial != value)
				SaveProperty(() => GameOverTutorial, _gameOverTutorial = value);
		}
	}

	[InspectorProperty]
	public bool TestVideo
	{
		get { return _testVideo; }
		set
		{
			if (_testVideo != value)
				SaveProperty(() => TestVideo, _testVideo = value);
		}
	}

	[InspectorProperty]
	public bool TraceAnimationEvents
	{
		get { return _traceAnimationEvents; }
		set
		{
			if (_traceAnimationEvents != value)
				SaveProperty(() => TraceAnimationEvents, _traceAnimationEvents = value);
		}
	}

	[InspectorProperty]
	public bool IsCleanTiles
	{
		get { return _isCleanTiles; }
		set
		{
			if (_isCleanTiles != value)
				SaveProperty(() => IsCleanTiles, _isCleanTiles = value);
		}
	}

	public bool IsMusicEnabled
	{
		// There is no cached field: each get reads PlayerPrefs and falls back to true when the key
		// is missing.
		get { return GetBool(IsMusicEnabledKey, true); }
		set
		{
			SetBool(IsMusicEnabledKey, value);
			PlayerPrefs.Save();
		}
	}

	public bool IsSoundEnabled
	{
		get { return GetBool(IsSoundEnabledKey, true); }
		set
		{
			SetBool(IsSoundEnabledKey, value);
			PlayerPrefs.Save();
		}
	}

	public int GraphicsQualitySetting
	{
		// Holds -1 when nothing is stored. For version-1 data, a stored 2 or more is lowered to 1
		// before OnEnable loads it.
		get { return _graphicsQuality; }
		set
		{
			PlayerPrefs.SetInt(GraphicsQualityKey, _graphicsQuality = value);
			PlayerPrefs.Save();
		}
	}

	public int Score
	{
		get { return _score; }
		set
		{
			PlayerPrefs.SetInt(ScoreKey, _score = value);
			PlayerPrefs.Save();
		}
	}

	public void SaveTileMap(PersistentDeskSettings deskSettings)
	{
		PlayerPrefs.SetString(TileMapKey, JsonUtility.ToJson(deskSettings));
		PlayerPrefs.Save();
	}

	public PersistentDeskSettings LoadTileMap()
	{
		var json = PlayerPrefs.GetString(TileMapKey);

		// An absent or empty entry returns null, so callers must check for null.
		if (string.IsNullOrEmpty(json))
			return null;

		return JsonUtility.FromJson<PersistentDeskSettings>(json);
	}

	public void ClearTileMap()
	{
		PlayerPrefs.DeleteKey(TileMapKey);
		PlayerPrefs.Save();
	}

	public int CurrentLevel
	{
		get { return PlayerPrefs.GetInt(CurrentLevelKey, 0); }
		set
		{
			PlayerPrefs.SetInt(CurrentLevelKey, value);
			PlayerPrefs.Save();
		}
	}

	public int LastLevel
	{
		get { return PlayerPrefs.GetInt(LastLevelKey, 0); }
		set
		{
			PlayerPrefs.SetInt(LastLevelKey, value);
			PlayerPrefs.Save();
		}
	}

	public ShowShopStatus ShowShopStatus
	{
		// Stored as the enum's integer; a missing key yields 0 cast to ShowShopStatus.
		get { return (ShowShopStatus)PlayerPrefs.GetInt(ShowShopStatusKey, 0); }
		set
		{
			PlayerPrefs.SetInt(ShowShopStatusKey, (int)value);
			PlayerPrefs.Save();
		}
	}

	private void SetBool(string key, bool value)
	{
		// Does not save; every caller follows it with PlayerPrefs.Save.
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}

	private bool GetBool(string key, bool defaultValue = false)
	{
		// Only a stored 1 reads as true; any other integer, such as 2, reads as false. The default
		// applies only when the key is absent.
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1 ? true : false;
	}

	public void Reset()
	{
		// Deletes every key, including PlayerPrefsVersion, without saving or touching the cached
		// fields. The next OnEnable therefore sees version 0, wipes again and writes version 2.
		PlayerPrefs.DeleteAll();
	}

	public bool IsGameplay
	{
		get { return GetBool(IsGameplayKey); }
		set
		{
			SetBool(IsGameplayKey, value);
			PlayerPrefs.Save();
		}
	}

	public bool IsGameOverPiecesFirst
	{
		// True when the stored flag (default true) is set or _gameOverTutorial is on, so storing
		// false changes nothing while that flag is true.
		get { return GetBool("IsGameOverPiecesFirst", true) || _gameOverTutorial; }
		set
		{
			SetBool("IsGameOverPiecesFirst", value);
			PlayerPrefs.Save();
		}
	}

	public bool GetLevelStoneIsOpened(int levelNumber, int stoneNumber)
	{
		var key = GetLevelStoneKey(levelNumber, stoneNumber);
		return GetBool(key);
	}

	public void SetLevelStoneIsOpened(int levelNumber, int stoneNumber, bool isOpened)
	{
		var key = GetLevelStoneKey(levelNumber, stoneNumber);
		SetBool(key, isOpened);
		PlayerPrefs.Save();
	}

	private string GetLevelStoneKey(int levelNumber, int stoneNumber)
	{
		return string.Format(LevelStoneIsOpenedKey, levelNumber, stoneNumber);
	}

	public bool GetLevelStonePartIsOpened(int levelNumber, int stoneNumber, int stonePartNumber)
	{
		var key = GetLevelStonePartKey(levelNumber, stoneNumber, stonePartNumber);
		return GetBool(key);
	}

	public void SetLevelStonePartIsOpened(int levelNumber, int stoneNumber, int stonePartNumber, bool isOpened)
	{
		var key = GetLevelStonePartKey(levelNumber, stoneNumber, stonePartNumber);
		SetBool(key, isOpened);
		PlayerPrefs.Save();
	}

	private string GetLevelStonePartKey(int levelNumber, int stoneNumber, int stonePartNumber)
	{
		return string.Format(LevelStonePartIsOpenedKey, levelNumber, stoneNumber, stonePartNumber);
	}

	[InspectorProperty]
	public MyRuntimePlatform Platform
	{
		get
		{
			var value = PlayerPrefs.GetString("com.fentalia.kensho.Platform");

			// A missing or empty entry yields Steam. Otherwise the stored text must match an enum
			// member name, since Enum.Parse throws ArgumentException for anything else.
			if (string.IsNullOrEmpty(value))
				return MyRuntimePlatform.Steam;

			return
				(MyRuntimePlatform)Enum.Parse(typeof(MyRuntimePlatform), value);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// This must precede the loads below; otherwise the caches would hold data that the upgrade
		// wipes or rewrites.
		UpgradeSettingsIfNeeded();

		HueydowLayer = LayerMask.NameToLayer("Hueydow");

		_score = PlayerPrefs.GetInt(ScoreKey, 0);
		_graphicsQuality = PlayerPrefs.GetInt(GraphicsQualityKey, -1);
		_allFiguresAtTheBeginning = LoadProperty(() => AllFiguresAtTheBeginning, false);
		_lastMoveAtTheBeginning = LoadProperty(() => LastMoveAtTheBeginning, false);
		_introducing = LoadProperty(() => Introducing, _introducingDefault);
		_obstacle = LoadProperty(() => Obstacle, _obstacleDefault);
		_skipAllDialogues = LoadProperty(() => SkipAllDialogues, false);
		_tutorial = LoadProperty(() => Tutorial, _tutorialDefault);
		_themeDebugStateNumber = LoadProperty(() => ThemeDebugStateNumber, -1);
		_roomControllerIsDebugMode = LoadProperty(() => RoomControllerIsDebugMode, false);
		_gameOverTutorial = LoadProperty(() => GameOverTutorial, _gameOverTutorialDefault);
		_testVideo = LoadProperty(() => TestVideo, false);
		_traceAnimationEvents = LoadProperty(() => TraceAnimationEvents, false);
		_isCleanTiles = LoadProperty(() => IsCleanTiles, true);
	}

	public void UpgradeSettingsIfNeeded()
	{
		var version = PlayerPrefs.GetInt("PlayerPrefsVersion", 0);

		if (version == PlayerPrefsVersion) return;

		// A missing version key reads as 0 and clears everything. Version 1 only clamps graphics
		// quality, so a stored 3 becomes 1. Any other mismatched number, say 5, just has its
		// version rewritten.
		if (version == 0)
		{
			PlayerPrefs.DeleteAll();
		}
		else if (version == 1)
		{
			// GraphicsQuality settings migration: setting value must be 1 instead of 2
			var storedGraphicsQuality = PlayerPrefs.GetInt(GraphicsQualityKey, -1);
			if (storedGraphicsQuality >= 2)
			{
				PlayerPrefs.SetInt(GraphicsQualityKey, 1);
			}
		}

		// Written after the branches, so the next call returns at the first check.
		PlayerPrefs.SetInt("PlayerPrefsVersion", PlayerPrefsVersion);
		PlayerPrefs.Save();
	}
}
