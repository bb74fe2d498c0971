/*
 * Turns its toggle on in Awake when its language code is the current localization language, going
 * through ToggleEvents when present. SetLanguageCode makes this toggle's language the current one.
 */
using Fentalia;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class LanguageToggle : MonoBehaviour
{
  [SerializeField]
  private string _languageCode;

  
  void Awake()
  {
    if (_languageCode == LocalizationManager.CurrentLanguageCode)
    {
      var toggle = GetComponent<Toggle>();
      var toggleEvents = toggle.GetComponent<ToggleEvents>();
      
      if (toggleEvents)
        toggleEvents.SetIsOn(true);
      else
        toggle.isOn = true;
    }
  }

  public void SetLanguageCode()
  {
    LocalizationManager.CurrentLanguageCode = _languageCode;
  }
}
