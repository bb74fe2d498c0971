/*
 * Drives room state changes from the main camera's horizontal position. Awake sorts the
 * checkpoints by X. Each frame, Update finds the checkpoint the camera is now before, runs On for
 * the checkpoints crossed since the last frame, in crossing order, and stores the new index.
 * Between two checkpoints that are not both normal states, it blends the room state and the looped
 * sound volume by how far the camera has moved between their X values.
 */
using System;
using Fentalia;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class RoomScrollState {
    public enum RoomScrollStateMode {
        Both,
        Left,
        Right
    }

    [SerializeField] string _name;
    public float X;
    public bool IsNormalState;
    public RoomState RoomState;
    [SerializeField] RoomScrollStateMode _mode;
    [SerializeField] UnityEvent _on;

    public float LoopedSfxVolume = 1f;

    public void On(bool isGoingRight = true) {
        switch(_mode) {
            case RoomScrollStateMode.Both: _on.Invoke(); break;
            case RoomScrollStateMode.Left: if(!isGoingRight) _on.Invoke(); break;
            case RoomScrollStateMode.Right: if(isGoingRight) _on.Invoke(); break;
        }

        // A normal state overwrites RoomState with whatever the room controller reports at the
        // moment it is crossed, so its blend endpoint follows the room rather than the inspector
        // value.
        if(IsNormalState) {
            RoomState = SceneSingleton<GameScene>.Instance.RoomController.GetCurrentState();
        }
    }
}
    
public class RoomScrollStateTransition : MonoBehaviour {
    [SerializeField] [NotReorderable] RoomScrollState[] _roomScrollStates;

    RoomController _roomController;
    Camera _camera;

    /// <summary>
    /// Stays -1 until the first Update, which runs On for the starting checkpoint alone instead of
    /// a crossing loop.
    /// </summary>
    int _currentStateNumber = -1;

    bool _isDisabled;

    void Awake() {
        _roomController = SceneSingleton<GameScene>.Instance.RoomController;
        _camera = Camera.main;

        // The first-match scan in GetStateNumber and the crossing loops in Update both depend on
        // this X order.
        Array.Sort(_roomScrollStates, 
            (RoomScrollState s1, RoomScrollState s2) => s1.X.CompareTo(s2.X));
    }
    
    void Update() {
        if(_isDisabled) return;

        var stateNumber = GetStateNumber();
        
        var isGoingRight = stateNumber > _currentStateNumber;

        if(_currentStateNumber != stateNumber) {
            if(_currentStateNumber != -1) {
                if(isGoingRight) {
                    // Example: moving from checkpoint 1 to 3 runs On for 2 and then 3; moving from
                    // 3 back to 1 runs 2 and then 1. These loops never run index 0.
                    for(var i = _currentStateNumber + 1; i <= stateNumber; i++) {
                        RunRoomScrollStateOn(i, isGoingRight);
                    }
                }
                else {
                    for(var i = _currentStateNumber - 1; i >= stateNumber; i--) {
                        RunRoomScrollStateOn(i, isGoingRight);
                    }
                }
            }
            else _roomScrollStates[stateNumber].On(isGoingRight);

            _currentStateNumber = stateNumber;
        }

        var previousStateNumber = _currentStateNumber - 1;
        if(previousStateNumber < 0) previousStateNumber = 0;

        // Checkpoint 0 has no earlier checkpoint to blend from, and two normal states have nothing
        // to blend, so in either case the room and the sound volume are left alone.
        if(_currentStateNumber == previousStateNumber ||
           (_roomScrollStates[previousStateNumber].IsNormalState &&
            _roomScrollStates[_currentStateNumber].IsNormalState)) return;

        // InverseLerp clamps to 0..1. With previous X 10, current X 20 and the camera at 15, the
        // transition is 0.5; past the last checkpoint it stays at 1.
        var transition = Mathf.InverseLerp(_roomScrollStates[previousStateNumber].X,
                                _roomScrollStates[_currentStateNumber].X,
                                _camera.transform.position.x);
        _roomController.OnRoomStateTransitionUpdate(transition,
                        _roomScrollStates[_currentStateNumber].RoomState,
                        _roomScrollStates[previousStateNumber].RoomState);
        
        var loopedSfxVolume = Mathf.Lerp(_roomScrollStates[previousStateNumber].LoopedSfxVolume,
                              _roomScrollStates[_currentStateNumber].LoopedSfxVolume,
                              transition);
        
        SceneSingleton<GameScene>.Instance.SoundManager.SetLoopedSfxVolume(loopedSfxVolume);
    }

    void RunRoomScrollStateOn(int i, bool isGoingRight) {
        if(i > 0 && i < _roomScrollStates.Length) {
            _roomScrollStates[i].On(isGoingRight);
        }
    }

    /// <summary>
    /// Returns the first checkpoint whose X exceeds the camera x; past the last checkpoint, the last
    /// one.
    /// </summary>
    int GetStateNumber() {
        var x = _camera.transform.position.x;
        for(var i = 0; i < _roomScrollStates.Length; i++) {
            if(x < _roomScrollStates[i].X) return i;
        }

        return _roomScrollStates.Length - 1;
    }

    public bool IsDisabled {
        get {
            return _isDisabled;
        }
        set {
            if(_isDisabled == value) return;

            _isDisabled = value;
            // Also toggles the component's enabled flag, so Unity stops calling Update while the
            // component is disabled.
            enabled = !_isDisabled;
        }
    }
}
