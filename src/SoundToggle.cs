/*
 * Keeps a sound toggle, the sound manager and the saved sound setting in agreement. Init runs
 * once, from Start or from the first On or Off call, and loads the saved value onto the toggle. On
 * and Off then apply the new state and save it.
 */
using Fentalia;
using UnityEngine;
using UnityEngine.UI;

public class SoundToggle : MonoBehaviour
{
  [SerializeField]
  private Toggle _toggle;

  private SettingsController _settingsController;
  private SoundManager _soundManager;

  private bool _isInit;


  void Start()
  {
    if (!_isInit)
      Init();
  }

  public void On()
  {
    if (!_isInit)
      Init();
    
    SetSoundEnabled(true);
    SaveSoundEnabled(true);
  }

  public void Off()
  {
    if (!_isInit)
      Init();
    
    SetSoundEnabled(false);
    SaveSoundEnabled(false);
  }

  void Init()
  {
    // If ToggleEvents' events are wired to On or Off, SetIsOn below calls back into them; setting
    // the flag first stops Init from running again.
    _isInit = true;
    
    _settingsController = SceneSingleton<GameScene>.Instance.SettingsController;
    _soundManager = SceneSingleton<GameScene>.Instance.SoundManager;

    var value = _settingsController.IsSoundEnabled;

    var toggleEvents = _toggle.GetComponent<ToggleEvents>();
    
    if (toggleEvents)
      toggleEvents.SetIsOn(value);
    else
      _toggle.isOn = value;
    
    SetSoundEnabled(value);
  }

  void SetSoundEnabled(bool isEnabled)
  {
    _soundManager.SetSoundEnabled(isEnabled);
  }

  void SaveSoundEnabled(bool isEnabled)
  {
    _settingsController.IsSoundEnabled = isEnabled;
  }
}
