// Stand-in for UnityEngine.Camera (Unity engine): view settings and the perspective/orthographic projections between world, viewport and screen; Render draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> s_Enabled = new List<Camera>();

		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public Color backgroundColor = new Color(49f / 255f, 77f / 255f, 121f / 255f, 5f / 255f);
		public RenderTexture targetTexture;
		float m_Aspect = -1f;

		void OnEnable() { s_Enabled.Add(this); }
		void OnDisable() { s_Enabled.Remove(this); }

		// The first enabled camera whose GameObject is active and tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera c in s_Enabled)
				{
					if (c != null && c.isActiveAndEnabled && c.tag == "MainCamera") { return c; }
				}
				return null;
			}
		}

		// The viewport rect (clamped to 0..1) in pixels of the target texture, or of the screen.
		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				float x0 = Mathf.Clamp01(rect.xMin), x1 = Mathf.Clamp01(rect.xMax), y0 = Mathf.Clamp01(rect.yMin), y1 = Mathf.Clamp01(rect.yMax);
				return new Rect(x0 * w, y0 * h, (x1 - x0) * w, (y1 - y0) * h);
			}
		}
		public int pixelWidth { get { return Mathf.RoundToInt(pixelRect.width); } }
		public int pixelHeight { get { return Mathf.RoundToInt(pixelRect.height); } }
		public float aspect
		{
			get
			{
				if (m_Aspect > 0f) { return m_Aspect; }
				Rect p = pixelRect;
				return p.width / p.height;
			}
			set { m_Aspect = value; }
		}

		// View space is right-handed and looks down -z (OpenGL), so the camera's +z forward is flipped; scale is ignored.
		public Matrix4x4 worldToCameraMatrix { get { return cameraToWorldMatrix.inverse; } }
		public Matrix4x4 cameraToWorldMatrix
		{
			get { return Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one) * Matrix4x4.Scale(new Vector3(1f, 1f, -1f)); }
		}
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (!orthographic) { return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
				float hw = orthographicSize * aspect;
				return Matrix4x4.Ortho(-hw, hw, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
			}
		}

		public void Render() { }

		// z of the result is the distance in front of the camera along its forward axis.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector3 ndc = projectionMatrix.MultiplyPoint(v);
			return new Vector3((ndc.x + 1f) * 0.5f, (ndc.y + 1f) * 0.5f, -v.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 v = projectionMatrix.inverse.MultiplyPoint(new Vector3(position.x * 2f - 1f, position.y * 2f - 1f, 0.95f));
			if (orthographic) { v.z = -position.z; }
			else { v *= position.z / -v.z; }
			return cameraToWorldMatrix.MultiplyPoint3x4(v);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
		}
		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}
	}
}
