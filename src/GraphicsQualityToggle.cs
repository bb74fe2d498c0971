/*
 * Turns its toggle on at startup when its quality level matches the current graphics setting,
 * going through ToggleEvents when present so that its events fire. SetGraphicsSetting writes this
 * toggle's level back to the settings.
 */
using Fentalia;
using UnityEngine;
using UnityEngine.UI;

public class GraphicsQualityToggle : MonoBehaviour
{
  [SerializeField]
  private GraphicsQuality _graphicsQuality;

  private GraphicsSettings _graphicsSettings;
  
  
  void Awake()
  {
    _graphicsSettings = SceneSingleton<GameScene>.Instance.GraphicsSettings;
    
    if (_graphicsQuality == _graphicsSettings.GraphicsQuality)
    {
      var toggle = GetComponent<Toggle>();
      var toggleEvents = toggle.GetComponent<ToggleEvents>();
      
      if (toggleEvents)
        toggleEvents.SetIsOn(true);
      else
        toggle.isOn = true;
    }
  }

  public void SetGraphicsSetting()
  {
    _graphicsSettings.GraphicsQuality = _graphicsQuality;
  }
}
