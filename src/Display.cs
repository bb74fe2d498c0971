using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Display it's assigned variables
/// </summary>
public class Display : MonoBehaviour
{
  /// <summary>
  /// Text that displays theme title
  /// </summary>
  public Text ThemeTitle;

  /// <summary>
  /// Text that displays keys count
  /// </summary>
  public Text KeysCount;

  /// <summary>
  /// Text that displays fragments count
  /// </summary>
  public Text FragmentsCount;

  /// <summary>
  /// Text that displays score
  /// </summary>
  public Text Score;
}
