/*
 * Moves this object's local Y with the screen aspect ratio, even in the editor. Up to 9:16 (tall)
 * it holds MinVerticalY, and from 16:9 (wide) it holds MaxHorizontalY. In between, it blends
 * linearly through MidSquareY at ratio 1. Update recomputes only when the ratio differs from the
 * last one applied.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AspectRatioY : MonoBehaviour
{
  private const float MinRatioTreshold = 9f / 16f;
  private const float MaxRatioTreshold = 16f / 9f;

  public float MinVerticalY;
  public float MidSquareY;
  public float MaxHorizontalY;

  private float _previousAspectRatio;

  private void Awake()
  {
    _previousAspectRatio = UITools.GetAspectRatio();
    UpdateY(_previousAspectRatio);
  }

  private void Update()
  {
    float aspectRatio = UITools.GetAspectRatio();
    if (aspectRatio == _previousAspectRatio) return;

    UpdateY(aspectRatio);
    _previousAspectRatio = aspectRatio;
  }

  private void UpdateY(float aspectRatio)
  {
    float y = 0;
    if (aspectRatio <= MinRatioTreshold)
    {
      y = MinVerticalY;
    }
    else if (aspectRatio <= 1)
    {
      y = GetY(aspectRatio, MinRatioTreshold, MinVerticalY, 1, MidSquareY);
    }
    else if (aspectRatio < MaxRatioTreshold)
    {
      y = GetY(aspectRatio, 1, MidSquareY, MaxRatioTreshold, MaxHorizontalY);
    }
    else
    {
      y = MaxHorizontalY;
    }

    Vector3 pos = transform.localPosition;
    transform.localPosition = new Vector3(pos.x, y, pos.z);
  }

  /// <summary>
  /// Evaluates the straight line through (x1,y1) and (x2,y2) at x. For example, x = 25/32, halfway
  /// between 9/16 and 1, gives the mean of y1 and y2.
  /// </summary>
  private float GetY(float x, float x1, float y1, float x2, float y2)
  {
    return (x2 * y1 - x1 * y2 + (y2 - y1) * x) / (x2 - x1);
  }
}
