/*
 * Binds a toggle to the inverse of GameProgress.DontSync, so the toggle being on means sync is
 * enabled. Init loads the value once, from Start or from the first On or Off call, and On and Off
 * write it back.
 */
using Fentalia;
using UnityEngine;
using UnityEngine.UI;

public class SyncToggle : MonoBehaviour
{
  [SerializeField]
  private Toggle _toggle;

  private GameProgress _gameProgress;
  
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
    
    SaveSync(true);
  }

  public void Off()
  {
    if (!_isInit)
      Init();

    SaveSync(false);
  }

  void Init()
  {
    _isInit = true;
    
    _gameProgress = SceneSingleton<GameScene>.Instance.GameProgress;

    // Stored inverted: DontSync false shows the toggle as on.
    var value = !_gameProgress.DontSync;

    var toggleEvents = _toggle.GetComponent<ToggleEvents>();
      
    if (toggleEvents)
      toggleEvents.SetIsOn(value);
    else
      _toggle.isOn = value;
  }

  void SaveSync(bool isSync)
  {
    _gameProgress.DontSync = !isSync;
  }
}
