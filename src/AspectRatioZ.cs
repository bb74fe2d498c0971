/*
 * Applies the same aspect-ratio scheme as the Y variant but drives local Z, with one extra flat
 * band. Ratios at or below 1:2 use MinMinVerticalZ, and ratios from 1:2 to 9:16 use MinVerticalZ.
 * Above that, Z blends linearly through MidSquareZ at ratio 1 and reaches MaxHorizontalZ at 16:9.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AspectRatioZ : MonoBehaviour
{
  private const float MinMinRatioTreshold = 1f / 2f;
  private const float MinRatioTreshold = 9f / 16f;
  private const float MaxRatioTreshold = 16f / 9f;

  /// <summary>
  /// A value of exactly -1 means unset. Awake then copies MinVerticalZ into it, so the narrowest
  /// band matches the next one.
  /// </summary>
  public float MinMinVerticalZ = -1;
  public float MinVerticalZ;
  public float MidSquareZ;
  public float MaxHorizontalZ;

  private float _previousAspectRatio;

  private void Awake()
  {
    if (MinMinVerticalZ == -1)
    {
      MinMinVerticalZ = MinVerticalZ;
    }

    _previousAspectRatio = UITools.GetAspectRatio();
    UpdateZ(_previousAspectRatio);
  }

  private void Update()
  {
    float aspectRatio = UITools.GetAspectRatio();
    if (aspectRatio == _previousAspectRatio) return;

    UpdateZ(aspectRatio);
    _previousAspectRatio = aspectRatio;
  }

  private void UpdateZ(float aspectRatio)
  {
    float z = 0;
    if (aspectRatio <= MinMinRatioTreshold)
    {
      z = MinMinVerticalZ;
    }
    else if (aspectRatio <= MinRatioTreshold)
    {
      z = MinVerticalZ;
    }
    else if (aspectRatio <= 1)
    {
      z = GetZ(aspectRatio, MinRatioTreshold, MinVerticalZ, 1, MidSquareZ);
    }
    else if (aspectRatio < MaxRatioTreshold)
    {
      z = GetZ(aspectRatio, 1, MidSquareZ, MaxRatioTreshold, MaxHorizontalZ);
    }
    else
    {
      z = MaxHorizontalZ;
    }

    Vector3 pos = transform.localPosition;
    transform.localPosition = new Vector3(pos.x, pos.y, z);
  }

  private float GetZ(float x, float x1, float y1, float x2, float y2)
  {
    // Uses the same two-point line formula. Its denominators are 7/16 and 7/9 for the two calls,
    // so they are never zero.
    return (x2 * y1 - x1 * y2 + (y2 - y1) * x) / (x2 - x1);
  }
}
