/*
 * Scales this object uniformly by the screen aspect ratio: MinVerticalScale at or below 9:16,
 * MaxHorizontalScale at or above 16:9, and a linear blend between them that passes through
 * MidSquareScale at ratio 1. It recomputes only when the ratio changes from the previous frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AspectRatioScaler : MonoBehaviour
{
  private const float MinRatioTreshold = 9f / 16f;
  private const float MaxRatioTreshold = 16f / 9f;

  public float MinVerticalScale;
  public float MidSquareScale;
  public float MaxHorizontalScale;
  
  private float _previousAspectRatio;
  
  
  void Awake()
  {
    _previousAspectRatio = UITools.GetAspectRatio();

    UpdateScale(_previousAspectRatio);
  }

  void Update()
  {
    var aspectRatio = UITools.GetAspectRatio();

    if (aspectRatio == _previousAspectRatio)
      return;

    UpdateScale(aspectRatio);

    _previousAspectRatio = aspectRatio;
  }

  void UpdateScale(float aspectRatio)
  {
    var value = 0f;

    if (aspectRatio <= MinRatioTreshold)
      value = MinVerticalScale;
    else if (aspectRatio <= 1f)
      value = GetY(aspectRatio, MinRatioTreshold, MinVerticalScale, 1f, MidSquareScale);
    else if (aspectRatio < MaxRatioTreshold)
      value = GetY(aspectRatio, 1f, MidSquareScale, MaxRatioTreshold, MaxHorizontalScale);
    else
      value = MaxHorizontalScale;

    transform.localScale = Vector3.one * value;
  }

  /// <summary>
  /// Interpolates linearly between (x1, y1) and (x2, y2); for example, ratio 0.78125 between
  /// 0.5625→0.5 and 1→1 gives 0.75.
  /// </summary>
  float GetY(float x, float x1, float y1, float x2, float y2)
  {
    return (x2 * y1 - x1 * y2 + (y2 - y1) * x) / (x2 - x1);
  }
}
