/*
 * Keeps this object's z at an offset from the camera rig's z, where the offset depends on the
 * screen aspect ratio. Awake caches the rig (the main camera's grandparent), records the starting
 * z as a lower bound and computes the offset. Update recomputes the offset only when the ratio
 * changes. LateUpdate moves the object only once the rig has moved since the last follow, and x
 * and y are kept.
 */
using UnityEngine;

public class AspectRatioCameraDistanceFollower: MonoBehaviour
{
	private const float MinRatioTreshold = 9/16f;
	private const float MaxRatioTreshold = 16/9f;

	public float MinVerticalCameraDistance;
	public float MidSquareCameraDistance;
	public float MaxHorizontalCameraDistance;
	private Transform _mainCamera;
	private Vector3 _lastFollowingPosition;
	private float _previousAspectRatio;
	private float _cameraDistance;
	/// <summary>
	/// Starting z from Awake; Follow never places the object below it.
	/// </summary>
	private float _minZ;

	private void Awake()
	{
		_mainCamera = Camera.main.transform.parent.parent;
		_minZ = transform.position.z;
		_previousAspectRatio = UITools.GetAspectRatio();
		UpdateCameraDistance(_previousAspectRatio);
		UpdateLastFollowingPosition();
		IsEnabled = true;
	}

	private void Follow()
	{
		var pos = transform.position;
		var distance = _mainCamera.position.z + _cameraDistance;
		if (distance < _minZ)
		{
			distance = _minZ;
		}
		transform.position = new Vector3(pos.x, pos.y, distance);
		UpdateLastFollowingPosition();
	}

	private void UpdateLastFollowingPosition()
	{
		_lastFollowingPosition = _mainCamera.position;
	}

	/// <summary>
	/// The ratio selects a band: up to 9/16 uses the vertical distance, up to 1 blends vertical to
	/// square, below 16/9 blends square to horizontal, and anything wider uses the horizontal
	/// distance.
	/// </summary>
	private void UpdateCameraDistance(float aspectRatio)
	{
		if (aspectRatio <= MinRatioTreshold)
		{
			_cameraDistance = MinVerticalCameraDistance;
		}
		else if (aspectRatio <= 1f)
		{
			_cameraDistance = GetCameraDistance(aspectRatio, MinRatioTreshold, MinVerticalCameraDistance, 1f, MidSquareCameraDistance);
		}
		else if (aspectRatio < MaxRatioTreshold)
		{
			_cameraDistance = GetCameraDistance(aspectRatio, 1f, MidSquareCameraDistance, MaxRatioTreshold, MaxHorizontalCameraDistance);
		}
		else
		{
			_cameraDistance = MaxHorizontalCameraDistance;
		}
	}

	private float GetCameraDistance(float x, float x1, float y1, float x2, float y2)
	{
		// Line through (x1, y1) and (x2, y2) evaluated at x; with x1 = 1, y1 = 10, x2 = 16/9, y2 =
		// 20 and x = 1.3889 it returns 15.
		return ((x2 * y1) - (x1 * y2) + ((y2 - y1) * x)) / (x2 - x1);
	}

	private void Update()
	{
		var aspectRatio = UITools.GetAspectRatio();
		if (_previousAspectRatio == aspectRatio)
		{
			return;
		}

		UpdateCameraDistance(aspectRatio);

		_previousAspectRatio = aspectRatio;
	}

	private void LateUpdate()
	{
		// Vector3.Equals compares exactly, so any rig movement triggers a follow; a new offset
		// alone is applied only on the next rig move.
		if (IsEnabled && !_lastFollowingPosition.Equals(_mainCamera.position))
		{
			Follow();
		}
	}

	public bool IsEnabled { get; set; }
}
