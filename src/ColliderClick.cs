/*
 * Forwards clicks on this object's collider to a configured event unless the UI is paused;
 * SimulateClick fires it regardless of pause.
 */
using UnityEngine;
using UnityEngine.Events;

public class ColliderClick : MonoBehaviour
{
    [SerializeField] private UnityEvent _event;
    
    private UIManager _uiManager;

    private void Awake()
    {
        _uiManager = Fentalia.SceneSingleton<GameScene>.Instance.UIManager;
    }

    public void OnMouseUpAsButton()
    {
        if (_event != null && !_uiManager.IsPause)
        {
            _event.Invoke();
        }
    }

    public void SimulateClick()
    {
        _event.Invoke();
    }
}
