/*
 * Mirrors a Toggle's state into UnityEvents: _on or _off fire whenever the state is set, and
 * _clickOn or _clickOff also fire when the change came from the toggle itself. SetIsOn detaches
 * its own listener while it writes isOn, so the assignment does not re-enter OnValueChanged, and
 * then attaches the listener again.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Fentalia
{
  [AddComponentMenu("UI/Fentalia/Toggle Events")]
  public class ToggleEvents : MonoBehaviour 
  {
    [SerializeField]
    private Toggle _toggle;

    [SerializeField]
    private UnityEvent _on;
    
    [SerializeField]
    private UnityEvent _off;
    
    [SerializeField]
    private UnityEvent _clickOn;
    
    [SerializeField]
    private UnityEvent _clickOff;

    [SerializeField]
    private bool _deselect = true;


    [UsedImplicitly]
    void OnEnable()
    {
      // Brings the on and off events back in line with the toggle's state each time this component
      // is enabled; SetIsOn also subscribes to the toggle's changes.
      SetIsOn(_toggle.isOn);
    }
    
    [UsedImplicitly]
    void OnDisable()
    {
      RemoveOnValueChangedListener();
    }

    public void SetIsOn(bool isOn)
    {
      // Removing the listener first also keeps it from being added twice when SetIsOn is called
      // repeatedly.
      RemoveOnValueChangedListener();
      
      _toggle.isOn = isOn;

      AddOnValueChangedListener();

      if (isOn)
      {
        _on.Invoke();
      }
      else
      {
        _off.Invoke();
        
        // When _deselect is set, this drops the toggle's selection state as it turns off.
        if (_deselect)
          _toggle.OnDeselect(null);
      }
    }

    private void AddOnValueChangedListener()
    {
      _toggle.onValueChanged.AddListener(OnValueChanged);
    }

    private void RemoveOnValueChangedListener()
    {
      _toggle.onValueChanged.RemoveListener(OnValueChanged);
    }

    private void OnValueChanged(bool isOn)
    {
      SetIsOn(isOn);
      
      if (isOn)
        _clickOn.Invoke();
      else
        _clickOff.Invoke();
    }
  }
}
