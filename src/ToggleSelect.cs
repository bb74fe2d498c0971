/*
 * Restyles parts of the UI from a Toggle's state. Each setting either tints its texts and images
 * with the toggle's pressed or normal color, or shows or hides its texts, images and objects,
 * directly or inverted. Awake applies this once; the toggle is not subscribed here, so something
 * must call OnSelectionChanged whenever the toggle changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ToggleSelectSetting
{
  public ToggleSelectMode Mode;
  
  [Space(10)]
  public Text[] Texts;
  public Image[] Images;
  public GameObject[] GameObjects;
}

[RequireComponent(typeof(Toggle))]
public class ToggleSelect : MonoBehaviour
{
  public ToggleSelectSetting[] Settings;
  
  private Toggle _toggle;

  private void Awake()
  {
    _toggle = GetComponent<Toggle>();

    OnSelectionChanged();
  }

  public void OnSelectionChanged()
  {
    foreach (ToggleSelectSetting setting in Settings)
    {
      // A mode that matches no case leaves that setting unchanged.
      switch (setting.Mode)
      {
        case ToggleSelectMode.Color:
          OnColorSelectionChanged(setting);
          break;
        case ToggleSelectMode.Visibility:
          // Visibility shows items while the toggle is on, and VisibilityInverted shows them while
          // it is off.
          OnVisibilitySelectionChanged(setting, _toggle.isOn);
          break;
        case ToggleSelectMode.VisibilityInverted:
          OnVisibilitySelectionChanged(setting, !_toggle.isOn);
          break;
      }
    }
  }

  /// <summary>
  /// Color mode ignores the GameObjects array and uses pressedColor as the "on" tint.
  /// </summary>
  private void OnColorSelectionChanged(ToggleSelectSetting setting)
  {
    Color color = _toggle.isOn ? _toggle.colors.pressedColor : _toggle.colors.normalColor;

    foreach (Text text in setting.Texts)
      text.color = color;

    foreach (Image image in setting.Images)
      image.color = color;
  }

  private void OnVisibilitySelectionChanged(ToggleSelectSetting setting, bool isVisible)
  {
    foreach (Text text in setting.Texts)
      text.gameObject.SetActive(isVisible);

    foreach (Image image in setting.Images)
      image.gameObject.SetActive(isVisible);
    
    foreach (GameObject gameObject in setting.GameObjects)
      gameObject.SetActive(isVisible);
  }
}
