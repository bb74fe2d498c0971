/*
 * Acts as the central UI hub for the game scene. It holds inspector references to controllers,
 * texts and UnityEvents, and keeps the key progress icons in step with the level stones. The key
 * icons are gathered once in Awake and later indexed by key number, both for progress display and
 * for objects flying to an icon. It also exposes button handlers, and tracks the pause state
 * together with its audio snapshot.
 */
using System;
using Fentalia;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
  public CameraController CameraController;
  public Cube Cube;
  public Subtitles Subtitles;
  public IntroducingController IntroducingController;
  public TutorialController TutorialController;
  public UrlTools UrlTools;

  [Space(10)]
  [Header("Gameplay")]
  public Text Score;
  [SerializeField] Text _tutorial;

  [Space(10)]
  [Header("Missions")]
  public Transform KeysParent;
  [SerializeField] Transform _keysParent2;

  [Space(10)]
  [Header("GameOver")]
  public Text FinalScore;

  [Space(10)]
  [Header("Events")]
  public UnityEngine.Events.UnityEvent Door;
  public UnityEngine.Events.UnityEvent KeyPart;
  public UnityEngine.Events.UnityEvent Key;
  public UnityEngine.Events.UnityEvent Level;
  public UnityEngine.Events.UnityEvent Level1;
  public UnityEngine.Events.UnityEvent Level10;
  public UnityEngine.Events.UnityEvent GameOver;
  public UnityEngine.Events.UnityEvent GameOverPieces;
  public UnityEngine.Events.UnityEvent GameOverPiecesFirst;
  public UnityEngine.Events.UnityEvent FirstTutorialFinish;
  public UnityEngine.Events.UnityEvent TutorialFinish;
  public UnityEngine.Events.UnityEvent Puzzle01FirstMove;
  public UnityEngine.Events.UnityEvent ShowShop;

  [NonSerialized]
  public ExplanationUI ExplanationUI;

  #region Properties

  public bool IsPause { get; private set; }

  #endregion

  private Key[] _keys;
  private SoundManager _soundManager;
  public event EventHandler BackButtonClicked;
  public event EventHandler PauseCloseButtonClicked;

  #region Unity callbacks

  private void Awake()
  {
    // Includes inactive children. It falls back to the second parent when the first holds no Key
    // components.
    _keys = KeysParent.GetComponentsInChildren<Key>(true);
    if (_keys == null || _keys.Length == 0)
    {
      _keys = _keysParent2.GetComponentsInChildren<Key>(true);
    }
    _soundManager = SceneSingleton<GameScene>.Instance.SoundManager;
  }

  private void Start()
  {
    UpdateScore();
  }

  #endregion

  #region Gameplay


  public void UpdateScore()
  {
    Score.text = SceneSingleton<GameScene>.Instance.SettingsController.Score.ToString();
  }

  public void UpdateTutorial(int collected, int from)
  {
    // For example, 3 and 10 give "3/10".
    _tutorial.text = string.Format("{0}/{1}", collected, from);
  }

  /// <summary>
  /// Обновление прогресса ключей
  /// </summary>
  public void UpdateKeys(LevelStone[] stones, bool withSound)
  {
    // Key i is shown only while stone i exists. For example, 3 stones leave keys 0 to 2 active and
    // hide the rest; stones beyond the last key are ignored.
    for (int i = 0; i < _keys.Length; i++)
    {
      bool isActive = i < stones.Length;
      _keys[i].gameObject.SetActive(isActive);
      if (isActive)
      {
        _keys[i].UpdateOpenedPieces(stones[i].OpenedPartsCount, withSound);
      }
    }
  }

  public RectTransform GetKeyTransform(int keyNumber)
  {
    // keyNumber must be a valid index into the keys collected in Awake.
    return _keys[keyNumber].GetComponent<RectTransform>();
  }

  #endregion

  #region Buttons

  public void BackButtonPressed()
  {
    // Returns the camera to the room, then raises both the back and the pause-close events.
    CameraController.MoveTo(CameraPoint.Room, false);
    EventTools.Notify(BackButtonClicked, this);
    EventTools.Notify(PauseCloseButtonClicked, this);
  }

  #endregion

  public void TransitToPauseSnapshot()
  {
    // IsPause is set before the audio switch, and TransitToDefaultSnapshot clears it the same way.
    IsPause = true;
    _soundManager.TransitSnapshot(0, "Pause");
  }

  public void TransitToDefaultSnapshot()
  {
    IsPause = false;
    _soundManager.TransitSnapshot(0, "Default");
  }

  public void Quit()
  {
    ApplicationTools.Quit();
  }

  public void ResetDesk()
  {
    SceneSingleton<GameScene>.Instance.DeskController.ResetDesk();
  }

  public void SetAppleTvExitToHome(bool exitToHome)
  {

  }

  public void SetButtonClicksEnabled(bool isEnabled)
  {
    // This is a static flag, so it affects button clicks globally rather than per instance.
    ButtonClickController.IsEnabled = isEnabled;
  }
}
