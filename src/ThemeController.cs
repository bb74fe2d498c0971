/*
 * Applies the selected theme's state values to the tile, key, stone, desk and background
 * materials, to sprite renderers, the camera background, two lights and post-processing. A state
 * is either applied at once by HardApplySettings, which runs on theme selection and for the
 * per-frame debug override, or blended by an iTween value tween. That tween calls
 * OnStateTransitionUpdate with 0..1, moving from the previous state number to the current one.
 * Reserved states and the room flash transition are built on RunStateTransition, and all of these
 * paths share _currentState and _previousState.
 */
using System;
using Fentalia;
using JetBrains.Annotations;
using UnityEngine;

public class ThemeController : MonoBehaviour {
    const string StateTransitionName = "stateTransition";
    /// <summary>
    /// Index into Theme.States used for the room flash, so every selected theme needs at least four
    /// states.
    /// </summary>
    public const int FlashStateNumber = 3;

    public Material Tile1Material;
    public Material Tile2Material;
    public Material Tile3Material;
    public Material KeyMaterial;
    public Material StoneMaterial;

    [SerializeField] Light _light;
    [SerializeField] Light _obstaclesLight;

    [Space(10)]
    public MaterialSetting[] Tile1MaterialSettings;
    public MaterialSetting[] Tile2MaterialSettings;
    public MaterialSetting[] Tile3MaterialSettings;
    public MaterialSetting[] KeyMaterialSettings;
    public MaterialSetting[] StoneMaterialSettings;
    public MaterialSetting[] DeskMaterialSettings;
    public MaterialSetting[] BackgroundMaterialSettings;

    [Space(10)]
    [NotReorderable] public NamedColor[] ColorWatcherColors;
    [NotReorderable] public NamedColor[] ColorWatcherDeskColors;

    /// <summary>
    /// True while the room flash tween runs; during that time the normal transition leaves common
    /// material settings to that tween.
    /// </summary>
    bool _isFromRoomTransition;
    Theme _selectedTheme;
    int _currentState;
    int _previousState;
    /// <summary>
    /// Current state saved by GoToReservedState; -1 when no reserved state is active.
    /// </summary>
    int _lastCurrentState = -1;

    DeskController _deskController;
    GameplaySettings _gameplaySettings;
    SettingsController _settingsController;
    RoomController _room;
    PostProcessingController _postProcessing;

    public void GoToNextKey() {
        RunStateTransition(SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel.ThemeStateNumber, 
                            _gameplaySettings.StateTransitionTime);
    }

    public void GoToNextKeyTransitionTime(float transitionTime) {
        RunStateTransition(SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel.ThemeStateNumber, 
                            transitionTime);
    }

    /// <summary>
    /// Example: in state 1, reserving 5 saves 1 and blends to 5, and ReturnFromReservedState then
    /// blends back to 1 and clears the saved value. Reserving a second time before returning saves
    /// the reserved state in place of the earlier one.
    /// </summary>
    public void GoToReservedState(int reservedState) {
        _lastCurrentState = _currentState;
        RunStateTransition(reservedState, _gameplaySettings.ReservedStateTransitionTime);
    }

    /// <summary>
    /// Expects an earlier GoToReservedState, because it transitions to the saved number.
    /// </summary>
    public void ReturnFromReservedState() {
        RunStateTransition(_lastCurrentState, _gameplaySettings.ReservedStateTransitionTime);
        _lastCurrentState = -1;
    }

    /// <summary>
    /// Runs two tweens together: the named state transition toward the flash state, and an unnamed
    /// one that the StopByName call in RunStateTransition does not cancel. The unnamed tween blends
    /// post-processing from the room's state and also blends the common desk materials.
    /// </summary>
    public void StartFromRoomTransition(float transitionTime) {
        _isFromRoomTransition = true;
        RunStateTransition(FlashStateNumber, transitionTime);

        var args = iTween.Hash(
            "from", 0f, "to", 1f, "time", transitionTime, "easetype",
            _gameplaySettings.TransitionEasing, "onupdate", "OnFromRoomTransitionUpdate", 
            "oncomplete", "OnFromRoomTransitionComplete"
        );
        iTween.ValueTo(gameObject, args);
    }

    void Awake() {
        _gameplaySettings = SceneSingleton<GameScene>.Instance.GameplaySettings;
        _settingsController = SceneSingleton<GameScene>.Instance.SettingsController;
        _room = SceneSingleton<GameScene>.Instance.RoomController;
        _postProcessing = GetComponent<PostProcessingController>();
    }

    /// <summary>
    /// The desk controller must be set before SelectedTheme, because applying a state reads
    /// _deskController.IsPlaying.
    /// </summary>
    void Start() {
        _deskController = SceneSingleton<GameScene>.Instance.DeskController;
        SelectedTheme = SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel.Theme;
        SceneSingleton<GameScene>.Instance.LevelController.CurrentLevelChanged += OnCurrentLevelChanged;
    }

    /// <summary>
    /// Clears the Parent links that SelectTheme set on the theme's explosion settings.
    /// </summary>
    void OnDestroy() {
        if(_selectedTheme != null) _selectedTheme.ClearBaseExplosionSettions();
    }

    void Update() {
        // Any debug state number other than -1 reapplies that state every frame, overriding any
        // running blend.
        if(_settingsController.ThemeDebugStateNumber != -1) {
            HardApplySettings(_settingsController.ThemeDebugStateNumber);
        }
    }

    void OnFromRoomTransitionUpdate(float transition) {
        // Post-processing moves from the room's current state to the flash state. Desk colors
        // start from the room's material color and end at the desk color of _currentState, which
        // is the flash state unless _currentState has changed since.
        _postProcessing.SetState(_room.GetCurrentState(), _selectedTheme.States[FlashStateNumber], transition);
        
        foreach(var deskMaterialSetting in DeskMaterialSettings) {
            // Only common desk settings are handled here; the regular transition skips them while
            // this tween runs.
            if(!deskMaterialSetting.IsCommon) continue;
            
            var material = deskMaterialSetting.Material;
            if(material != null) {
                var previousStateColor = _room.GetMaterialColor(material);
                var themeState = _selectedTheme.States[_currentState];
                var currentStateColor = themeState.DeskColors[deskMaterialSetting.ColorNumber];
                var color = Color.Lerp(previousStateColor, currentStateColor.Value, transition);

                material.SetColor(deskMaterialSetting.MaterialValue, color);

                if(deskMaterialSetting.ApplyToCameraBackgroud) Camera.main.backgroundColor = color;
            }
        }
    }

    void OnFromRoomTransitionComplete() {
        _isFromRoomTransition = false;
    }

    public Theme SelectedTheme {
        get {
            return _selectedTheme;
        }
        set {
            // Assigning the same theme again does nothing, so the current state is not reapplied.
            if(_selectedTheme == value) return;

            _selectedTheme = value;
            SelectTheme();
        }
    }

    void SelectTheme() {
        _selectedTheme.SetBaseExplosionSettions();
        
        // While a debug state is active, Update applies that state instead of the level's state.
        if(_settingsController.ThemeDebugStateNumber == -1) {
            ApplySettings();
        }
    }

    void ApplySettings() {
        _currentState = SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel.ThemeStateNumber;

        HardApplySettings(_currentState);

        // Stops a running blend that would otherwise overwrite these values on its next update;
        // _previousState is left as it was.
        iTween.StopByName(gameObject, StateTransitionName);
    }

    void HardApplySettings(int stateNumber) {
        // Applies every value of one state with no blending; stateNumber must be a valid index
        // into Theme.States.
        var state = _selectedTheme.States[stateNumber];

        var colors = state.StateColors;
        ColorWatcherColors = new NamedColor[colors.Length];
        Array.Copy(colors, ColorWatcherColors, colors.Length);

        var deskColors = state.DeskColors;
        ColorWatcherDeskColors = new NamedColor[deskColors.Length];
        Array.Copy(deskColors, ColorWatcherDeskColors, deskColors.Length);
        
        PatchMaterials(nameof(Tile1MaterialSettings), Tile1MaterialSettings, 
                       state, state.Tile1Colors, state.Tile1Floats);
        PatchMaterials(nameof(Tile2MaterialSettings), Tile2MaterialSettings,
                       state, state.Tile2Colors, state.Tile2Floats);
        PatchMaterials(nameof(Tile3MaterialSettings), Tile3MaterialSettings,
                       state, state.Tile3Colors, state.Tile3Floats);
        PatchMaterials(nameof(KeyMaterialSettings), KeyMaterialSettings,
                       state, state.KeyColors, state.KeyFloats);
        PatchMaterials(nameof(StoneMaterialSettings), StoneMaterialSettings,
                       state, state.StoneColors, state.StoneFloats);
        PatchMaterials(nameof(DeskMaterialSettings), DeskMaterialSettings,
                       state, state.DeskColors, state.DeskFloats);
        PatchMaterials(nameof(BackgroundMaterialSettings), BackgroundMaterialSettings,
                       state, state.BackgroundColors, state.BackgroundFloats);
        
        // The theme's own MaterialSettings read the state's StateColors and StateFloats.
        PatchMaterials("State", _selectedTheme.MaterialSettings, state, 
                       state.StateColors, state.StateFloats);
        
        _light.transform.localEulerAngles = state.LightRotation;
        _light.intensity = state.LightIntensity;
        _light.color = state.LightColor;
        _light.shadowStrength = state.LightStrength;

        _obstaclesLight.color = state.LightColor;

        if(_deskController.IsPlaying) {
            _postProcessing.SetState(state);
        }

        SetBackground(stateNumber);
    }

    void PatchMaterials(string materialSettingsGroupName, MaterialSetting[] materialSettings, 
                        ThemeState state, NamedColor[] colors, NamedFloat[] floats) {
        // Common settings are skipped while the desk is not playing. A ColorNumber or FloatNumber
        // of -1 means the setting takes no color or no float. The material and the sprite renderer
        // are each optional, and the same MaterialValue name is used for both SetColor and
        // SetFloat.
        foreach(var materialSetting in materialSettings) {
            if(!_deskController.IsPlaying && materialSetting.IsCommon) continue;

            var material = materialSetting.Material;
            var spriteRenderer = materialSetting.SpriteRenderer;

            var colorNumber = materialSetting.ColorNumber;
            if(colorNumber != -1) {
                var color = colors[colorNumber].Value;
                if(material != null) material.SetColor(materialSetting.MaterialValue, color);
                if(spriteRenderer != null) spriteRenderer.color = color;
                if(materialSetting.ApplyToCameraBackgroud) Camera.main.backgroundColor = color;
            }

            var floatNumber = materialSetting.FloatNumber;
            if(floatNumber != -1 && material != null && floatNumber < floats.Length) {
                material.SetFloat(materialSetting.MaterialValue, floats[floatNumber].Value);
            }
        }
    }

    /// <summary>
    /// Blends from the current state to the given one; a new call stops a running blend and
    /// restarts from whatever state was last set as current.
    /// </summary>
    public void RunStateTransition(int state, float transitionTime) {
        // Example: partway through a blend from 0 to 1, a call for 2 sets previous to 1, so the
        // next update starts from state 1's values at transition 0 rather than from the
        // half-blended ones.
        _previousState = _currentState;
        _currentState = state;

        SetBackground(_currentState);

        // Only the tween named StateTransitionName is stopped, so a new blend replaces the running
        // one.
        iTween.StopByName(gameObject, StateTransitionName);

        var args = iTween.Hash(
            "name", StateTransitionName, "from", 0f, "to", 1f, "time", transitionTime, "easetype",
            iTween.EaseType.easeInOutCubic, "onupdate", "OnStateTransitionUpdate"
        );
        iTween.ValueTo(gameObject, args);
    }

    void SetBackground(int currentState) {
    }

    /// <summary>
    /// Called by iTween with the eased 0..1 value. At 0 every target has the previous state's
    /// values, and at 1 the current state's.
    /// </summary>
    [UsedImplicitly] void OnStateTransitionUpdate(float transition) {
        var currentState = _selectedTheme.States[_currentState];
        var previousState = _selectedTheme.States[_previousState];

        // transitions in color watcher
        for(var i = 0; i < ColorWatcherColors.Length; i++) {
            // The loop lengths come from the state last hard-applied, so both blended states need
            // at least that many StateColors and DeskColors entries.
            ColorWatcherColors[i].Value = Color.Lerp(previousState.StateColors[i].Value,
                                                     currentState.StateColors[i].Value, transition);
        }
        for(var i = 0; i < ColorWatcherDeskColors.Length; i++) {
            ColorWatcherDeskColors[i].Value = Color.Lerp(previousState.DeskColors[i].Value,
                currentState.DeskColors[i].Value, transition);
        }

        // base colors
        PatchMaterialsWithTransition(nameof(Tile1MaterialSettings), Tile1MaterialSettings, transition,
            previousState.Tile1Colors, previousState.Tile1Floats,
            currentState.Tile1Colors, currentState.Tile1Floats);
        PatchMaterialsWithTransition(nameof(Tile2MaterialSettings), Tile2MaterialSettings, transition,
            previousState.Tile2Colors, previousState.Tile2Floats,
            currentState.Tile2Colors, currentState.Tile2Floats);
        PatchMaterialsWithTransition(nameof(Tile3MaterialSettings), Tile3MaterialSettings, transition,
            previousState.Tile3Colors, previousState.Tile3Floats,
            currentState.Tile3Colors, currentState.Tile3Floats);
        PatchMaterialsWithTransition(nameof(KeyMaterialSettings), KeyMaterialSettings, transition,
            previousState.KeyColors, previousState.KeyFloats,
            currentState.KeyColors, currentState.KeyFloats);
        PatchMaterialsWithTransition(nameof(StoneMaterialSettings), StoneMaterialSettings, transition,
            previousState.StoneColors, previousState.StoneFloats,
            currentState.StoneColors, currentState.StoneFloats);
        PatchMaterialsWithTransition(nameof(DeskMaterialSettings), DeskMaterialSettings, transition,
            previousState.DeskColors, previousState.DeskFloats,
            currentState.DeskColors, currentState.DeskFloats);
        PatchMaterialsWithTransition(nameof(BackgroundMaterialSettings), BackgroundMaterialSettings, transition,
            previousState.BackgroundColors, previousState.BackgroundFloats,
            currentState.BackgroundColors, currentState.BackgroundFloats);

        // common colors
        PatchMaterialsWithTransition("State", _selectedTheme.MaterialSettings, transition,
            previousState.StateColors, previousState.StateFloats,
            currentState.StateColors, currentState.StateFloats);

        // light transition
        _light.transform.localEulerAngles = GeometryTools.VectorLerpAngle(previousState.LightRotation,
                                                                          currentState.LightRotation, transition);

        // Intensity, color and shadow strength blend linearly; the obstacles light takes only the
        // main light's color.
        var intensity = Mathf.Lerp(previousState.LightIntensity, currentState.LightIntensity, transition);
        var color = Color.Lerp(previousState.LightColor, currentState.LightColor, transition);
        var strength = Mathf.Lerp(previousState.LightStrength, currentState.LightStrength, transition);
        _light.intensity = intensity;
        _light.color = _obstaclesLight.color = color;
        _light.shadowStrength = strength;

        // post processing transition
        if(_deskController.IsPlaying) {
            _postProcessing.SetState(previousState, currentState, transition);
        }
    }

    void PatchMaterialsWithTransition(string materialSettingsGroupName, MaterialSetting[] materialSettings,
                                      float transition, NamedColor[] previousStateColors, NamedFloat[] previousStateFloats, 
                                      NamedColor[] currentStateColors, NamedFloat[] currentStateFloats) {
        foreach(var materialSetting in materialSettings) {
            if(!_deskController.IsPlaying && materialSetting.IsCommon) continue;
            // While the room flash tween runs, it owns the common settings, so blending them here
            // as well would fight it.
            if(_isFromRoomTransition && materialSetting.IsCommon) continue;

            var material = materialSetting.Material;
            var spriteRenderer = materialSetting.SpriteRenderer;

            // Each ColorNumber and FloatNumber other than -1 must be a valid index into both the
            // previous and the current state's arrays.
            var colorNumber = materialSetting.ColorNumber;
            if(colorNumber != -1) {
                var color = Color.Lerp(previousStateColors[colorNumber].Value,
                                                       currentStateColors[colorNumber].Value, transition);
                if(material != null) material.SetColor(materialSetting.MaterialValue, color);
                if(spriteRenderer != null) spriteRenderer.color = color;
                if(materialSetting.ApplyToCameraBackgroud) Camera.main.backgroundColor = color;
            }

            var floatNumber = materialSetting.FloatNumber;
            if(floatNumber != -1 && material != null) {
                var floatValue = Mathf.Lerp(previousStateFloats[floatNumber].Value,
                                            currentStateFloats[floatNumber].Value, transition);
                material.SetFloat(materialSetting.MaterialValue, floatValue);
            }
        }
    }

    void OnCurrentLevelChanged(object sender, CurrentLevelChangedEventArgs args) {
        SelectedTheme = args.CurrentLevel.Theme;
    }

    /// <summary>
    /// All stone variants share StoneMaterial; any other tile type gets null.
    /// </summary>
    public Material MaterialFromTileType(TileType tileType) {
        switch(tileType) {
            case TileType.First:
                return Tile1Material;
            case TileType.Second:
                return Tile2Material;
            case TileType.Third:
                return Tile3Material;
            case TileType.Stone:
            case TileType.BarrierStone:
            case TileType.VerticalStone:
            case TileType.HorizontalStone:
            case TileType.VerticalSubStone:
            case TileType.HorizontalSubStone:
            case TileType.PhantomStone:
            case TileType.LizardStone:
                return StoneMaterial;
            default:
                return null;
        }
    }
    
    /// <summary>
    /// Returns the target of the last transition or apply, which may be a reserved or flash state;
    /// GetThemeState always reads the level's configured state number.
    /// </summary>
    public ThemeState GetCurrentState() {
        return _selectedTheme.States[_currentState];
    }

    public ThemeState GetThemeState() {
        return _selectedTheme.States[SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel.ThemeStateNumber];
    }

    public ThemeState GetFlashState() {
        return _selectedTheme.States[FlashStateNumber];
    }

    /// <summary>
    /// Returns the current state's desk color for the first desk setting that uses this material,
    /// or black when none does.
    /// </summary>
    public Color GetDeskMaterialColor(Material material) {
        foreach(var setting in DeskMaterialSettings) {
            if(setting.Material == material) {
                return GetCurrentState().DeskColors[setting.ColorNumber].Value;
            }
        }

        return Color.black;
    }

    /// <summary>
    /// The state the latest transition started from; HardApplySettings and ApplySettings leave it
    /// unchanged.
    /// </summary>
    public int GetPreviousStateNumber() {
        return _previousState;
    }
}
