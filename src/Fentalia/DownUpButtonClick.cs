/*
 * Maps presses and releases of any of _keys to a Klak button's down and up calls; unlike
 * ButtonClick, it ignores ButtonClickController.
 */
using UnityEngine;

namespace Fentalia
{
  public class DownUpButtonClick : MonoBehaviour 
  {
	  public Klak.UI.Button KlakButton;

    [SerializeField]
    KeyCode[] _keys = {KeyCode.JoystickButton14, KeyCode.Return};

    void Awake()
    {
      if (KlakButton == null)
        KlakButton = GetComponent<Klak.UI.Button>();
    }

    void Update()
    {
      if (KlakButton == null)
        return;
      
      // Any key counts, so with two keys held, releasing one calls ButtonUp while the other is
      // still down.
      if (IsKeyDown())
        KlakButton.target.ButtonDown();

      if (IsKeyUp())
        KlakButton.target.ButtonUp();
    }

    bool IsKeyDown()
    {
      foreach (var key in _keys)
      {
        if (Input.GetKeyDown(key))
          return true;
      }

      return false;
    }

    bool IsKeyUp()
    {
      foreach (var key in _keys)
      {
        if (Input.GetKeyUp(key))
          return true;
      }

      return false;
    }
  }
}
