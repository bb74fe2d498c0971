/*
 * Sets the camera's field of view from the screen aspect ratio, and recomputes it only when the
 * ratio differs from the previous frame's. At or below 9:16 it uses MinVerticalCameraFieldOfView,
 * and at or above 16:9 it uses MaxHorizontalCameraFieldOfView. In between, the value is
 * interpolated linearly on two segments that meet at MidSquareCameraFieldOfView at ratio 1.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class AspectRatioCameraFieldOfView : MonoBehaviour
{
  private const float MinRatioTreshold = 9f / 16f;
  private const float MaxRatioTreshold = 16f / 9f;

  public float MinVerticalCameraFieldOfView;
  public float MidSquareCameraFieldOfView;
  public float MaxHorizontalCameraFieldOfView;
  
  private float _previousAspectRatio;
  
  
  void Awake()
  {
    _previousAspectRatio = UITools.GetAspectRatio();

    UpdateCameraFieldOfView(_previousAspectRatio);
  }

  void Update()
  {
    var aspectRatio = UITools.GetAspectRatio();

    if (aspectRatio == _previousAspectRatio)
      return;

    UpdateCameraFieldOfView(aspectRatio);

    _previousAspectRatio = aspectRatio;
  }

  void UpdateCameraFieldOfView(float aspectRatio)
  {
    var value = 0f;

    if (aspectRatio <= MinRatioTreshold)
      value = MinVerticalCameraFieldOfView;
    else if (aspectRatio <= 1f)
      value = GetFieldOfView(aspectRatio, MinRatioTreshold, MinVerticalCameraFieldOfView, 1f, MidSquareCameraFieldOfView);
    else if (aspectRatio < MaxRatioTreshold)
      value = GetFieldOfView(aspectRatio, 1f, MidSquareCameraFieldOfView, MaxRatioTreshold, MaxHorizontalCameraFieldOfView);
    else
      value = MaxHorizontalCameraFieldOfView;

    GetComponent<Camera>().fieldOfView = value;
  }

  /// <summary>
  /// Evaluates at x the straight line through (x1, y1) and (x2, y2); for example, x1 = 1, y1 = 60,
  /// x2 = 16/9, y2 = 40 and x = 1.389 (halfway) gives 50.
  /// </summary>
  float GetFieldOfView(float x, float x1, float y1, float x2, float y2)
  {
    return (x2 * y1 - x1 * y2 + (y2 - y1) * x) / (x2 - x1);
  }
}
