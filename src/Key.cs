using UnityEngine;
using Fentalia;
using UnityEngine.Events;

/// <summary>
/// Manages the open pieces displaying. 
/// </summary>
public class Key : MonoBehaviour 
{
  [SerializeField]
  private UnityEvent _pieceCollected;
  
  [SerializeField]
  private UnityEvent _piece0Collected;
  [SerializeField]
  private UnityEvent _piece1Collected;
  [SerializeField]
  private UnityEvent _piece2Collected;
  [SerializeField]
  private UnityEvent _piece3Collected;
  [SerializeField]
  private UnityEvent _piece4Collected;
  [SerializeField]
  private UnityEvent _piece5Collected;

  private GameObject[] _pieces;
  /// <summary>
  /// -1 means nothing has been shown yet, so the first update always runs, even for zero pieces.
  /// </summary>
  private int _openedPieces = -1;
  
  
  /// <summary>
  /// Initializes the array of pieces
  /// </summary>
  void Awake()
  {
    _pieces = new GameObject[transform.childCount];
    
    for (var i = 0; i < transform.childCount; i++)
      _pieces[i] = transform.GetChild(i).gameObject;
  }

  /// <summary>
  /// Update opened pieces if and only if it's different from already known value. 
  /// </summary>
  /// <param name="openedPieces">New value</param>
  /// <param name="withSound">Does the change must be announced by sound?</param>
  public void UpdateOpenedPieces(int openedPieces, bool withSound)
  {
    // A repeated count is ignored, so the events and the sound fire only when the count changes.
    if (_openedPieces == openedPieces)
      return;

    _openedPieces = openedPieces;
    
    DoUpdateOpenedPieces(withSound);
  }

  /// <summary>
  /// Updates state of every key's piece in the array
  /// </summary>
  private void DoUpdateOpenedPieces(bool withSound)
  {
    // Fires on every change, before the event for the specific count.
    _pieceCollected.Invoke();
    
    UpdateImages();

    if (withSound)
      SceneSingleton<GameScene>.Instance.SoundManager.PlaySound("KeyFliedToUI");
  }

  public void UpdateImages()
  {
    // Only counts 0 to 5 have events. Any other value, including the initial -1, invokes nothing
    // here.
    switch (_openedPieces)
    {
      case 0:
        _piece0Collected.Invoke();
        break;
      case 1:
        _piece1Collected.Invoke();
        break;
      case 2:
        _piece2Collected.Invoke();
        break;
      case 3:
        _piece3Collected.Invoke();
        break;
      case 4:
        _piece4Collected.Invoke();
        break;
      case 5:
        _piece5Collected.Invoke();
        break;
    }
  }
}
