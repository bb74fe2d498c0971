/*
 * Flies a collected key part, or the whole key once its last part arrives, from the scene to its
 * key icon in the UI. Throw picks the route. A completed key, or level 0's designated first part,
 * first moves to a face point before the camera and then to the icon. Other parts go straight to
 * the icon with an extra depth curve. The completed key on level 0 instead stays at its own place.
 * LateUpdate advances the curve oscillators and interpolates in camera-local space, while Update
 * samples the icon position. Awake must run before Throw.
 */
using System;
using Fentalia;
using UnityEngine;

public class ObjectToUiThrower : MonoBehaviour
{
  private GameplaySettings _gameplaySettings;

  private Transform _myTransform;
  private Transform _myParentTransform;
  private GameObject _originPrefab;
  private RectTransform _aim;
  private Vector3 _aimPosition;
  private Level.KeyPartInfo _keyPartInfo;

  private Camera _mainCamera;
  private Transform _mainCameraTransform;
  private UIScreenWatcher _uiScreenWatcher;
  private LevelController _levelController;

  /// <summary>
  /// The direct route runs _moveToAimOsc and _moveDirectlyToAimOsc together at the same frequency.
  /// </summary>
  private CurveOscillator _moveToInFrontOfCameraOsc;
  private CurveOscillator _moveToAimOsc;
  private CurveOscillator _moveDirectlyToAimOsc;
  private bool _isMovingToFrontOfCamera;
  private bool _isMovingToAim;
  private bool _isMovingDirectlyToAim;
  private bool _isFirstKey;
  private bool _isFirstKeyPart;
  private Transform _faceTransform;
  private Vector3 _originPosition;
  private Vector3 _targetPosition;
  private Vector3 _originAngles;
  private Vector3 _targetAngles;
  private KeySkin _key;

  public void Throw(GameObject originPrefab, Level.KeyPartInfo keyPartInfo)
  {
    _originPrefab = originPrefab;
    _aim = SceneSingleton<GameScene>.Instance.UIManager.GetKeyTransform(keyPartInfo.KeyNumber);
    _keyPartInfo = keyPartInfo;

    if (_keyPartInfo.IsLastPart)
    {
      _key = ShowCompletedKeyAnimationBeforeMovingToAim();
    }

    _originAngles = _myTransform.localEulerAngles;
    // The origin is stored in camera-local space, so the flight stays fixed relative to a moving
    // camera.
    _originPosition = _mainCameraTransform.worldToLocalMatrix.MultiplyPoint3x4(_myTransform.position);
    // _key is set only for a last part, so this is true only for the completed key on level 0.
    _isFirstKey = SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel.Number == 0 && _key != null;

    if (_isFirstKey)
    {
      _faceTransform = SceneSingleton<GameScene>.Instance.TheFirstKeyPlace;
      _targetAngles = _gameplaySettings.TheFirstKeyAngle;
    }
    else
    {
      _faceTransform = SceneSingleton<GameScene>.Instance.KeyPlace;
      if (_key != null)
      {
        _targetAngles = new Vector3(_gameplaySettings.KeyAngleRangeX.Random, _gameplaySettings.KeyAngleRangeY.Random, _gameplaySettings.KeyAngleRangeZ.Random);
      }
    }

    // For example, with ProgressLevel0Start at 3, part 2 on level 0 takes the face route even
    // without a completed key.
    _isFirstKeyPart = 
      SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel.Number == 0 &&
      _keyPartInfo.PartNumber == _gameplaySettings.ProgressLevel0Start - 1;

    if (_key != null || _isFirstKeyPart)
    {
      ThrowToFace();
    }
    else
    {
      ThrowToAim();
    }
  }

  private void ThrowToFace()
  {
    _moveToInFrontOfCameraOsc = new CurveOscillator(_gameplaySettings.KeyMoveToInFrontOfCameraCurve)
    {
      Frequency = 1f / _gameplaySettings.KeyMoveToInFrontOfCameraTime
    };
    // Created here but started only by StartMovingToAim once the face phase ends.
    _moveToAimOsc = new CurveOscillator(_gameplaySettings.KeyMoveToAimCurve)
    {
      Frequency = 1f / _gameplaySettings.KeyMoveToAimTime
    };
    _moveToInFrontOfCameraOsc.Start();
    _isMovingToFrontOfCamera = true;
  }

  private void ThrowToAim()
  {
    _isMovingDirectlyToAim = true;
    _moveToAimOsc = new CurveOscillator(_gameplaySettings.KeyPartMoveCurve)
    {
      Frequency = 1f / _gameplaySettings.KeyPartMoveTime
    };
    _moveDirectlyToAimOsc = new CurveOscillator(_gameplaySettings.KeyPartMoveZ)
    {
      Frequency = 1f / _gameplaySettings.KeyPartMoveTime
    };
    StartMovingToAim();
  }


  #region Unity callbacks

  private void Awake()
  {
    _myTransform = transform;
    _myParentTransform = _myTransform.parent;

    _mainCamera = Camera.main;
    _mainCameraTransform = _mainCamera.transform;
    _uiScreenWatcher = SceneSingleton<GameScene>.Instance.UIScreenWatcher;
    _gameplaySettings = SceneSingleton<GameScene>.Instance.GameplaySettings;
    _levelController = SceneSingleton<GameScene>.Instance.LevelController;
  }

  private void Update()
  {
    if (_isMovingToAim)
    {
      // Sampled every frame so the target follows the key icon if the UI moves.
      _aimPosition = _aim.position;
    }
  }

  private void LateUpdate()
  {
    if (_isMovingToFrontOfCamera)
    {
      bool isFinishing;
      float percentage = _moveToInFrontOfCameraOsc.Oscillate(Time.deltaTime, out isFinishing);

      _targetPosition = _mainCameraTransform.worldToLocalMatrix.MultiplyPoint3x4(_faceTransform.position);
      // The unclamped lerp lets curve values outside 0..1 overshoot the endpoints.
      Vector3 localPos = Vector3.LerpUnclamped(_originPosition, _targetPosition, percentage);
      _myTransform.position = _mainCameraTransform.localToWorldMatrix.MultiplyPoint3x4(localPos);

      _myTransform.localEulerAngles = Vector3.LerpUnclamped(_originAngles, _targetAngles, percentage);

      if (isFinishing)
      {
        _moveToInFrontOfCameraOsc.Stop();
        _isMovingToFrontOfCamera = false;
        StartMovingToAim();
      }
    }
    else if (_isMovingToAim)
    {
      bool isFinishing;
      float percentage = _moveToAimOsc.Oscillate(Time.deltaTime, out isFinishing);

      if (!_isMovingDirectlyToAim)
      {
        // After the face phase, the start point is re-read every frame from the face point, so it
        // tracks that point as the camera moves.
        _originPosition = _mainCameraTransform.worldToLocalMatrix.MultiplyPoint3x4(_faceTransform.position);
      }

      _targetPosition = _aimPosition;
      // The aim is used as a screen point. Its z becomes the difference between the parent's and
      // the camera's world z, so ScreenToWorldPoint places the target at that depth.
      _targetPosition.z = _myParentTransform.position.z - _mainCameraTransform.position.z;
      _targetPosition = _mainCamera.ScreenToWorldPoint(_targetPosition);
      _targetPosition = _mainCameraTransform.worldToLocalMatrix.MultiplyPoint3x4(_targetPosition);

      Vector3 localPos = Vector3.LerpUnclamped(_originPosition, _targetPosition, percentage);
      if (_isMovingDirectlyToAim)
      {
        // On the direct route, depth comes from the separate Z curve, offset from the starting
        // depth, instead of from the lerp.
        localPos.z = _originPosition.z + _moveDirectlyToAimOsc.Oscillate(Time.deltaTime);
      }
      _myTransform.position = _mainCameraTransform.localToWorldMatrix.MultiplyPoint3x4(localPos);

      _myTransform.localEulerAngles = Vector3.LerpUnclamped(_originAngles, _targetAngles, percentage);

      if (isFinishing)
      {
        _moveToAimOsc.Stop();
        _isMovingToAim = false;
        if (_isMovingDirectlyToAim)
        {
          _moveDirectlyToAimOsc.Stop();
          _isMovingDirectlyToAim = false;
        }
        // After the level count refresh, the flying object is removed; Destroy takes effect at the
        // end of the frame.
        _levelController.CurrentLevel.UpdateStonesAndStonePartsCount(true);
        Destroy(gameObject);
      }
    }
  }

  #endregion

  KeySkin ShowCompletedKeyAnimationBeforeMovingToAim()
  {
    KeySkin keySkin = KeySkin.NewKey(_originPrefab, _myTransform, int.MaxValue);
    Transform keyTransform = keySkin.transform;

    // The first child is taken as the part model. The full key copies its local pose, and then the
    // part is destroyed.
    Transform partTransform = _myTransform.GetChild(0);

    keyTransform.localPosition = partTransform.localPosition;
    keyTransform.localRotation = partTransform.localRotation;

    Destroy(partTransform.gameObject);

    Animator animator = keySkin.GetComponent<Animator>();
    animator.enabled = true;
    animator.Play("KeyInGameFull");

    return keySkin;
  }

  void StartMovingToAim()
  {
    if (_isFirstKey)
    {
      // Keeps the key's world pose. Moving it out first matters because destroying this object
      // also destroys its children.
      _key.transform.SetParent(SceneSingleton<GameScene>.Instance.TheFirstKeyPlace, true);
      _key.StartCurveAnimations();
      Destroy(gameObject);
      return;
    }

    SceneSingleton<GameScene>.Instance.SoundManager.PlaySound("KeyFlyingToUI");
    // Rotation restarts from the current angles toward a fresh random final angle.
    _originAngles = _myTransform.localEulerAngles;
    _targetAngles = new Vector3(_gameplaySettings.FinalAngleRangeX.Random, _gameplaySettings.FinalAngleRangeY.Random, _gameplaySettings.FinalAngleRangeZ.Random);
    _isMovingToAim = true;
    _moveToAimOsc.Start();
    if (_isMovingDirectlyToAim)
    {
      _moveDirectlyToAimOsc.Start();
    }
  }
}
