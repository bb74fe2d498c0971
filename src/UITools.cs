using UnityEngine;
using UnityEngine.UI;

public static class UITools
{
  public static float GetAspectRatio()
  {
    // Cast to float avoids integer division; a zero height gives Infinity or NaN.
    return (float) Screen.width / Screen.height;
  }
}
