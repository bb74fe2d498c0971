/*
 * Tracks screen size and orientation for UI code. Whenever the UI rect changes size, it recomputes
 * width, height, ratio and type, then raises ScreenChanged. The inspector's vertical or horizontal
 * UnityEvent fires when the type changes, and also on each enable.
 */
using System;
using Fentalia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIScreenWatcher : UIBehaviour
{
  [NonSerialized] public int ScreenWidth;
  [NonSerialized] public int ScreenHeight;
  [NonSerialized] public float AspectRatio;
  [NonSerialized] public ScreenType ScreenType;

  [SerializeField] private UnityEngine.Events.UnityEvent _onHorizontal;
  [SerializeField] private UnityEngine.Events.UnityEvent _onVertical;

  public event EventHandlerVoid ScreenChanged;

  protected override void OnEnable()
  {
    base.OnEnable();
    RecalculateScreen();
    InvokeEvents();
  }

  protected override void OnDisable()
  {
    base.OnDisable();
  }

  protected override void OnRectTransformDimensionsChange()
  {
    base.OnRectTransformDimensionsChange();
    RecalculateScreen();
    // Raised on every size change, even when the orientation stays the same.
    EventTools.Notify(ScreenChanged);
  }

  private void RecalculateScreen()
  {
    // Saved so the orientation events fire only on an actual type change.
    ScreenType previousType = ScreenType;

    ScreenWidth = Screen.width;
    ScreenHeight = Screen.height;
    AspectRatio = (float)ScreenWidth / ScreenHeight;
    if (ScreenWidth < ScreenHeight)
    {
      ScreenType = ScreenType.V;
    }
    else if (ScreenWidth > ScreenHeight)
    {
      ScreenType = ScreenType.H;
    }
    else
    {
      // Equal sides count as square, which fires neither orientation event.
      ScreenType = ScreenType.S;
    }

    if (previousType != ScreenType)
    {
      InvokeEvents();
    }
  }

  private void InvokeEvents()
  {
    if (ScreenType == ScreenType.V)
    {
      _onVertical.Invoke();
    }
    else if (ScreenType == ScreenType.H)
    {
      _onHorizontal.Invoke();
    }
  }
}
