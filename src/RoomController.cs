/*
 * Drives the room's look from a list of RoomState assets: material colours and floats, the main
 * camera background, colour-watcher colours and post-processing. StateNumber indexes _states.
 * SetCurrentStateInTime records the previous index and uses iTween to move a value from 0 to 1;
 * each update lerps every setting from the previous state to the new one. Two world-transition
 * entry points fade the shared ("common") materials from the theme controller's colours toward the
 * current state while the theme runs its own transition. While the desk is playing, common
 * materials and post-processing are left alone here. UpdateState applies the current state
 * instantly.
 */
using System;
using System.Collections;
using UnityEngine;
using Fentalia;

public class RoomController : MonoBehaviour
{
    private const string RoomStateTransition = "RoomStateTransition";

    /// <summary>
    /// Filled from the current state's colours by UpdateState and set to interpolated values during
    /// state transitions.
    /// </summary>
    [HideInInspector]
    [NotReorderable]
    public NamedColor[] ColorWatcherColors;

    /// <summary>
    /// Index into _states; GetCurrentState throws when it is out of range.
    /// </summary>
    public int StateNumber;

    [SerializeField]
    private MaterialSetting[] _materialSettings;
    [SerializeField]
    private RoomState[] _states;
    /// <summary>
    /// Music id used instead of the level's own on level 1 while its puzzle IsPassing.
    /// </summary>
    [SerializeField]
    private int _defaultRoomMusicNumber = 11;

    /// <summary>
    /// Index of the state before the last SetCurrentStateInTime; it starts at 0.
    /// </summary>
    private int _previousStateNumber;

    private DeskController _deskController;
    private GameplaySettings _gameplaySettings;
    private ThemeController _themeController;
    private SettingsController _settingsController;
    private PostProcessingController _postProcessing;

    /// <summary>
    /// True from StartFromWorldTransition until its tween completes. While set, state transitions
    /// skip common materials, so only the world transition writes them.
    /// </summary>
    private bool _isFromWorldTransition;

    public RoomState[] States { get { return _states; } }

    private void Awake()
    {
        _gameplaySettings = GameScene.Instance.GameplaySettings;
        _themeController = GameScene.Instance.ThemeController;
        _settingsController = GameScene.Instance.SettingsController;
        _deskController = GameScene.Instance.DeskController;

        _postProcessing = GetComponent<PostProcessingController>();
    }

    private void Start()
    {
        // Start applies the current state to post-processing at once, so a
        // PostProcessingController must be on this object (Awake fetches it with GetComponent).
        _postProcessing.SetState(GetCurrentState());
        PlayRoomMusic();
    }

    public void StartFromWorldTransition(float transitionTime)
    {
        _isFromWorldTransition = true;

        _themeController.RunStateTransition(BackgroundState.Room, transitionTime);
        // iTween calls the named methods on this GameObject by message, sending a value that goes
        // from 0 to 1 over transitionTime, so the names must match. Completion clears
        // _isFromWorldTransition.
        Hashtable ht = iTween.Hash("from", 0f, "to", 1f, "time", transitionTime, "easetype", _gameplaySettings.TransitionEasing, "onupdate", "OnFromWorldTransitionUpdate", "oncomplete", "OnFromWorldTransitionComplete");
        iTween.ValueTo(gameObject, ht);

        PlayRoomMusic();
    }

    private void OnFromWorldTransitionUpdate(float transition)
    {
        _postProcessing.SetState(_themeController.GetThemeState(), _themeController.GetFlashState(), transition);

        foreach (MaterialSetting materialSetting in _materialSettings)
        {
            if (!materialSetting.IsCommon)
            {
                continue;
            }

            Material material = materialSetting.Material;
            if (material != null)
            {
                // Each frame lerps from the theme controller's colour for this material toward the
                // current state's colour; at transition 0.5 the result is halfway. Both ends are
                // read again every frame, so a state change mid-tween moves the target.
                Color previousColor = _themeController.GetDeskMaterialColor(material);
                RoomState currentState = GetCurrentState();
                // For common materials, ColorNumber must be a valid StateColors index.
                NamedColor currentStateNamedColro = currentState.StateColors[materialSetting.ColorNumber];
                Color lerpColor = Color.Lerp(previousColor, currentStateNamedColro.Value, transition);

                material.SetColor(materialSetting.MaterialValue, lerpColor);

                if (materialSetting.ApplyToCameraBackgroud)
                {
                    Camera.main.backgroundColor = lerpColor;
                }
            }
        }
    }

    public void StartFromWorldTransition2(float transitionTime)
    {
        _themeController.RunStateTransition(_themeController.GetPreviousStateNumber(), transitionTime);
        // Unlike StartFromWorldTransition, this has no completion callback and starts no music.
        // The theme runs back toward its previous state, and post-processing blends from the flash
        // state to the state at StateNumber.
        Hashtable ht = iTween.Hash("from", 0f, "to", 1f, "time", transitionTime, "easetype", _gameplaySettings.TransitionEasing, "onupdate", "OnFromWorldTransitionUpdate2");
        iTween.ValueTo(gameObject, ht);
    }

    private void OnFromWorldTransitionUpdate2(float transition)
    {
        _postProcessing.SetState(_themeController.GetFlashState(), _states[StateNumber], transition);

        foreach (MaterialSetting materialSetting in _materialSettings)
        {
            if (!materialSetting.IsCommon)
            {
                continue;
            }

            Material material = materialSetting.Material;
            if (material != null)
            {
                Color previousColor = _themeController.GetDeskMaterialColor(material);

                RoomState currentState = GetCurrentState();
                NamedColor currentStateNamedColro = currentState.StateColors[materialSetting.ColorNumber];
                Color lerpColor = Color.Lerp(previousColor, currentStateNamedColro.Value, transition);

                material.SetColor(materialSetting.MaterialValue, lerpColor);

                if (materialSetting.ApplyToCameraBackgroud)
                {
                    Camera.main.backgroundColor = lerpColor;
                }
            }
        }
    }

    private void OnFromWorldTransitionComplete()
    {
        _isFromWorldTransition = false;
    }

    private void Update()
    {
        // In debug mode the current state is reapplied every frame, so inspector edits show while
        // playing.
        if (_settingsController.RoomControllerIsDebugMode)
        {
            UpdateState();
        }
    }

    private void OnValidate()
    {
        // OnValidate also runs in the editor, where Awake may not have run and _deskController can
        // be null; the null checks below allow for that.
        UpdateState();
    }

    private void UpdateState()
    {
        RoomState roomState = GetCurrentState();

        NamedColor[] stateColors = roomState.StateColors;
        ColorWatcherColors = new NamedColor[stateColors.Length];
        Array.Copy(stateColors, ColorWatcherColors, stateColors.Length);

        foreach (MaterialSetting materialSetting in _materialSettings)
        {
            // While the desk is playing, common materials are skipped here and keep whatever the
            // desk side last set.
            if (_deskController != null && _deskController.IsPlaying && materialSetting.IsCommon)
            {
                continue;
            }

            int colorNumber = materialSetting.ColorNumber;
            // A ColorNumber or FloatNumber of -1 means the setting has no colour or float slot.
            if (colorNumber != -1)
            {
                Color color = roomState.StateColors[colorNumber].Value;
                materialSetting.Material.SetColor(materialSetting.MaterialValue, color);

                if (materialSetting.ApplyToCameraBackgroud)
                {
                    Camera.main.backgroundColor = color;
                }
            }

            int floatNumber = materialSetting.FloatNumber;
            if (floatNumber != -1)
            {
                materialSetting.Material.SetFloat(materialSetting.MaterialValue, roomState.StateFloats[floatNumber].Value);
            }
        }

        // _deskController is set only in Awake. In edit-mode validation it is null, so
        // post-processing, which would also be unset, is not touched.
        if (_deskController != null && !_deskController.IsPlaying)
        {
            _postProcessing.SetState(roomState);
        }
    }

    public void SetCurrentState(AnimationEvent animationEvent)
    {
        // An animation clip event chooses the state: intParameter is the state index and
        // floatParameter the transition time in seconds.
        SetCurrentStateInTime(animationEvent.intParameter, animationEvent.floatParameter);
    }

    public void SetCurrentStateInTime(int stateNumber, float transitionTime)
    {
        // Requesting the current state does nothing, so the previous index is kept and no tween
        // starts.
        if (StateNumber == stateNumber)
        { return; }

        _previousStateNumber = StateNumber;
        StateNumber = stateNumber;

        // A running transition is stopped first; named so that StopRoomStateTransition can stop it.
        StopRoomStateTransition();
        Hashtable ht = iTween.Hash("from", 0f, "to", 1f, "time", transitionTime, "easetype", _gameplaySettings.RoomTransitionEasing, "onupdate", "OnRoomStateTransitionUpdate", "name", RoomStateTransition);
        iTween.ValueTo(gameObject, ht);
    }

    public void StopRoomStateTransition()
    {
        iTween.StopByName(gameObject, RoomStateTransition);
    }

    private void OnRoomStateTransitionUpdate(float transition)
    {
        RoomState currentState = GetCurrentState();
        RoomState previousState = _states[_previousStateNumber];
        OnRoomStateTransitionUpdate(transition, currentState, previousState);
    }

    /// <summary>
    /// Public so that any two states can be blended by a caller.
    /// </summary>
    public void OnRoomStateTransitionUpdate(float transition, RoomState currentState, RoomState previousState)
    {
        // Every state needs at least as many colours as ColorWatcherColors; index i here pairs
        // with state colour i.
        for (int i = 0; i < ColorWatcherColors.Length; i++)
        {
            ColorWatcherColors[i].Value = Color.Lerp(previousState.StateColors[i].Value, currentState.StateColors[i].Value, transition);
        }

        foreach (MaterialSetting materialSetting in _materialSettings)
        {
            if (_deskController != null && _deskController.IsPlaying && materialSetting.IsCommon)
            {
                continue;
            }

            if(_isFromWorldTransition && materialSetting.IsCommon)
            {
                continue;
            }

            int colorNumber = materialSetting.ColorNumber;
            if (colorNumber != -1)
            {
                Color lerpColor = Color.Lerp(previousState.StateColors[colorNumber].Value, currentState.StateColors[colorNumber].Value, transition);
                materialSetting.Material.SetColor(materialSetting.MaterialValue, lerpColor);

                if (materialSetting.ApplyToCameraBackgroud)
                {
                    Camera.main.backgroundColor = lerpColor;
                }
            }

            int floatNumber = materialSetting.FloatNumber;
            if (floatNumber != -1)
            {
                float lerpFloat = Mathf.Lerp(previousState.StateFloats[floatNumber].Value, currentState.StateFloats[floatNumber].Value, transition);
                materialSetting.Material.SetFloat(materialSetting.MaterialValue, lerpFloat);
            }
        }

        if (_deskController != null && !_deskController.IsPlaying)
        {
            _postProcessing.SetState(previousState, currentState, transition);
        }
    }

    public int GetStateNumber(RoomState roomState)
    {
        // Returns -1 when the state is not in the list.
        return Array.IndexOf(_states, roomState);
    }

    public void PlayRoomMusic()
    {
        SoundManager soundManager = GameScene.Instance.SoundManager;
        LevelController levelController = GameScene.Instance.LevelController;

        // Level 1 with a passing puzzle uses _defaultRoomMusicNumber (11 unless set in the
        // inspector); otherwise the level's own RoomMusicNumber is used.
        int id = levelController.CurrentLevel.Number == 1 && levelController.CurrentLevel.Puzzle.IsPassing ? _defaultRoomMusicNumber : levelController.CurrentLevel.RoomMusicNumber;

        soundManager.PlayMusic(id);

        soundManager.SetLoopedSfxMode(LoopedSfxMode.Room);

        soundManager.TransitSnapshot(1, "Room");
    }

    public RoomState GetCurrentState()
    {
        return _states[StateNumber];
    }

    public Color GetMaterialColor(Material material)
    {
        for (int i = 0; i < _materialSettings.Length; i++)
        {
            MaterialSetting materialSetting = _materialSettings[i];
            if (materialSetting.Material == material)
            {
                // The first setting for this material wins, and its ColorNumber must be valid.
                // Black is returned when the material has no setting.
                return GetCurrentState().StateColors[materialSetting.ColorNumber].Value;
            }
        }

        return Color.black;
    }
}
