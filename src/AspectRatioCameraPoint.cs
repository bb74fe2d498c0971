/*
 * Places and turns the camera rig by blending between three child anchors named "V", "S" and "H"
 * according to the screen aspect ratio. Only an instance with IsCurrent set reacts in Update. When
 * the ratio differs from PreviousAspectRatio, it raises OnAspectRatioChanging with the game object
 * as sender, stores the new ratio and calls UpdateCameraPosition. GetPosition and GetRotation both
 * read PreviousAspectRatio, so it must be set before they are used. Room points pass the position
 * to the scene's camera scroll, Cube points are skipped, and any other point sets the rig position
 * directly.
 */
using UnityEngine;

public class AspectRatioCameraPoint: MonoBehaviour
{
	private const float MinMinRatioTreshold = 9/18f;
	private const float MinRatioTreshold = 9/16f;
	private const float MaxRatioTreshold = 16/9f;
	/// <summary>
	/// World-z shift applied to the vertical anchor when the ratio is 0.5 (9/18) or narrower.
	/// </summary>
	private const float MinMinZOffset = -0.3f;

	public CameraPoint CameraPoint;

	[HideInInspector] public bool IsCurrent;
	[HideInInspector] public float PreviousAspectRatio;

	private Transform _mainCamera;
	private Transform _verticalPoint;
	private Transform _squarePoint;
	private Transform _horizontalPoint;

	[HideInInspector] public event System.EventHandler OnAspectRatioChanging;

	private void Awake()
	{
		_mainCamera = Camera.main.transform.parent.parent;
		_verticalPoint = transform.Find("V");
		_squarePoint = transform.Find("S");
		_horizontalPoint = transform.Find("H");
		// Missing anchors are only logged, and Awake still completes.
		if (_verticalPoint == null || _squarePoint == null || _horizontalPoint == null)
		{
			Debug.LogError("Hey, you! Check your VHS!");
		}
	}

	private void Update()
	{
		if (!IsCurrent)
		{
			return;
		}

		var aspectRatio = UITools.GetAspectRatio();
		if (aspectRatio == PreviousAspectRatio)
		{
			return;
		}

		if (OnAspectRatioChanging != null)
		{
			OnAspectRatioChanging(this.gameObject, null);
		}

		PreviousAspectRatio = aspectRatio;

		UpdateCameraPosition();
	}

	public void UpdateCameraPosition()
	{
		if (CameraPoint == CameraPoint.Cube)
		{
			return;
		}

		// Here noX is true for Room, so the rig keeps its current x and only y and z come from the
		// anchors.
		var position = GetPosition(CameraPoint == CameraPoint.Room || CameraPoint == CameraPoint.Cube);
		if (CameraPoint == CameraPoint.Room)
		{
			Fentalia.SceneSingleton<GameScene>.Instance.CameraController.CameraScroll.SetMovingObjectYZ(position);
		}
		else
		{
			_mainCamera.position = position;
		}
		var rotation = GetRotation();
		_mainCamera.eulerAngles = rotation;
	}

	public Vector3 GetPosition(bool noX = false)
	{
		Vector3 pos;
		// Bands: up to 0.5 gives the vertical anchor shifted by MinMinZOffset, up to 9/16 the
		// vertical anchor, up to 1 a V-to-S blend, below 16/9 an S-to-H blend, and otherwise the
		// horizontal anchor.
		if (PreviousAspectRatio <= MinMinRatioTreshold)
		{
			pos = _verticalPoint.position + (Vector3.forward * MinMinZOffset);
		}
		else if (PreviousAspectRatio <= MinRatioTreshold)
		{
			pos = _verticalPoint.position;
		}
		else if (PreviousAspectRatio <= 1f)
		{
			// t maps the ratio range 9/16..1 onto 0..1, so a ratio of 0.78125 gives t = 0.5,
			// halfway between V and S.
			var t = GetY(PreviousAspectRatio, MinRatioTreshold, 0f, 1f, 1f);
			pos = Vector3.Lerp(_verticalPoint.position, _squarePoint.position, t);
		}
		else if (PreviousAspectRatio < MaxRatioTreshold)
		{
			var t = GetY(PreviousAspectRatio, 1f, 0f, MaxRatioTreshold, 1f);
			pos = Vector3.Lerp(_squarePoint.position, _horizontalPoint.position, t);
		}
		else
		{
			pos = _horizontalPoint.position;
		}
		if (noX)
		{
			pos.x = _mainCamera.position.x;
		}
		return pos;
	}

	public Vector3 GetRotation()
	{
		Quaternion rot;
		// Rotation has no separate band below 0.5, so every ratio up to 9/16 uses the vertical
		// anchor's rotation.
		if (PreviousAspectRatio <= MinRatioTreshold)
		{
			rot = _verticalPoint.rotation;
		}
		else if (PreviousAspectRatio <= 1f)
		{
			var t = GetY(PreviousAspectRatio, MinRatioTreshold, 0f, 1f, 1f);
			rot = Quaternion.Lerp(_verticalPoint.rotation, _squarePoint.rotation, t);
		}
		else if (PreviousAspectRatio < MaxRatioTreshold)
		{
			var t = GetY(PreviousAspectRatio, 1f, 0f, MaxRatioTreshold, 1f);
			rot = Quaternion.Lerp(_squarePoint.rotation, _horizontalPoint.rotation, t);
		}
		else
		{
			rot = _horizontalPoint.rotation;
		}
		return rot.eulerAngles;
	}

	private float GetY(float x, float x1, float y1, float x2, float y2)
	{
		return ((x2 * y1) - (x1 * y2) + ((y2 - y1) * x)) / (x2 - x1);
	}
}
