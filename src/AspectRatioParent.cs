/*
 * Moves this object, or the listed transforms, under either a horizontal or a vertical parent,
 * depending on whether the screen aspect ratio exceeds _horizontalAspectRatio. Update reparents
 * only when the ratio moves to the other side of that threshold.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AspectRatioParent : MonoBehaviour
{
  [SerializeField]
  private float _horizontalAspectRatio = 1f;
  public Transform HorizontalParent;
  public Transform VerticalParent;

  [SerializeField]
  private Transform[] _transforms;

  private float _aspectRatio;
  private bool _isHorizontal;

  void Awake()
  {
    _aspectRatio = UITools.GetAspectRatio();
    _isHorizontal = IsHorizontal();
    
    UpdateParent();
  }

  void Update()
  {
    var aspectRatio = UITools.GetAspectRatio();

    if (aspectRatio == _aspectRatio)
      return;
    
    _aspectRatio = aspectRatio;
    
    CheckAspectRatio();
  }

  void CheckAspectRatio()
  {
    var isHorizontal = IsHorizontal();

    if (_isHorizontal == isHorizontal)
      return;
    
    _isHorizontal = isHorizontal;
    
    UpdateParent();
  }

  bool IsHorizontal()
  {
    // The comparison is strict, so a ratio equal to the threshold (1 by default, a square screen)
    // counts as vertical.
    return _aspectRatio > _horizontalAspectRatio;
  }

  void UpdateParent()
  {
    var newParent = _isHorizontal ? HorizontalParent : VerticalParent;

    // With no transforms listed, this object moves itself; passing false keeps local position,
    // rotation and scale rather than world ones.
    if (_transforms == null || _transforms.Length == 0)
    {
      transform.SetParent(newParent, false);
    }
    else
    {
      foreach (var target in _transforms)
      {
        target.SetParent(newParent, false);
      }
    }
  }
}
