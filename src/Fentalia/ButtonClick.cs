/*
 * Lets keyboard or joystick keys click a UI element: on a frame where any of _keys goes down, it
 * fires whichever of a Unity Button, a Klak button or a ColliderClick is present. Awake fills
 * missing references from this object, and the global ButtonClickController flag suspends the
 * whole check.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fentalia
{
  public class ButtonClick : MonoBehaviour
  {
    public Button Button;
    public Klak.UI.Button KlakButton;
    public ColliderClick ColliderClick;

    [SerializeField]
    KeyCode[] _keys = {KeyCode.JoystickButton14, KeyCode.Return};

    void Awake()
    {
      if (Button == null)
        Button = GetComponent<Button>();

      if (KlakButton == null)
        KlakButton = GetComponent<Klak.UI.Button>();

      if (ColliderClick == null)
        ColliderClick = GetComponent<ColliderClick>();
    }

    void Update()
    {
      if (!ButtonClickController.IsEnabled)
        return;

      var clicked = IsClicked();

      if (Button != null && clicked)
        Button.onClick.Invoke();

      if (KlakButton != null && clicked)
        KlakButton.target.ButtonDown();
      
      if (ColliderClick != null && clicked)
        ColliderClick.OnMouseUpAsButton();
    }

    bool IsClicked()
    {
      foreach (var key in _keys)
      {
        if (Input.GetKeyDown(key))
          return true;
      }

      return false;
    }
  }
}
