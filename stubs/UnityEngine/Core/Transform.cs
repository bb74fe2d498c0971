// Stand-in for UnityEngine.Transform and RectTransform (Unity engine): local/world placement, parenting, children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = new Quaternion(0f, 0f, 0f, 1f);
		internal Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.ToWorld(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.ToLocal(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		// A point in this transform's space to world space, and back.
		internal Vector3 ToWorld(Vector3 p)
		{
			Vector3 r = m_LocalPosition + m_LocalRotation * Mul(m_LocalScale, p);
			return m_Parent == null ? r : m_Parent.ToWorld(r);
		}

		internal Vector3 ToLocal(Vector3 p)
		{
			Vector3 q = m_Parent == null ? p : m_Parent.ToLocal(p);
			return Div(Inverse(m_LocalRotation) * (q - m_LocalPosition), m_LocalScale);
		}

		internal Vector3 LossyScale()
		{
			return m_Parent == null ? m_LocalScale : Mul(m_Parent.LossyScale(), m_LocalScale);
		}

		static Quaternion Inverse(Quaternion q)
		{
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		static Vector3 Mul(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		static Vector3 Div(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		// worldPositionStays keeps world position, rotation and (approximately) scale; activation follows the new parent.
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == m_Parent)
			{
				return;
			}
			GameObject go = m_GameObject;
			bool was = go.activeInHierarchy;
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = LossyScale();
			SceneData scene = go.SceneOf();
			if (m_Parent != null)
			{
				m_Parent.m_Children.Remove(this);
			}
			m_Parent = parent;
			if (parent != null)
			{
				parent.m_Children.Add(this);
			}
			else
			{
				go.m_Scene = scene;
			}
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				m_LocalScale = parent == null ? worldScale : Div(worldScale, parent.LossyScale());
			}
			bool now = go.activeInHierarchy;
			if (!was && now)
			{
				EngineLoop.ActivateTree(go);
			}
			else if (was && !now)
			{
				EngineLoop.DeactivateTree(go);
			}
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public Transform GetChild(int index)
		{
			return m_Children[index];
		}

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < m_Children.Count; i++)
			{
				yield return m_Children[i];
			}
		}

		// A child by name, or by a path of names separated by '/'; inactive children included.
		public Transform Find(string n)
		{
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.m_Children)
				{
					if (child.m_GameObject.m_Name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public int GetSiblingIndex()
		{
			if (m_Parent != null)
			{
				return m_Parent.m_Children.IndexOf(this);
			}
			return EngineLoop.RootsOf(m_GameObject.SceneOf()).IndexOf(m_GameObject);
		}

		public void Translate(float x, float y, float z)
		{
			position = position + rotation * new Vector3(x, y, z);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.Euler(new Vector3(xAngle, yAngle, zAngle));
		}

		internal virtual void CopyLocalTo(Transform target)
		{
			target.m_LocalPosition = m_LocalPosition;
			target.m_LocalRotation = m_LocalRotation;
			target.m_LocalScale = m_LocalScale;
		}

		// AddComponent<RectTransform>: the GameObject's Transform is replaced in place.
		internal static RectTransform MakeRect(GameObject go)
		{
			Transform old = go.m_Transform;
			if (old is RectTransform existing)
			{
				return existing;
			}
			RectTransform rt = new RectTransform();
			rt.m_GameObject = go;
			old.CopyLocalTo(rt);
			rt.m_Parent = old.m_Parent;
			if (old.m_Parent != null)
			{
				old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
			}
			rt.m_Children.AddRange(old.m_Children);
			foreach (Transform child in rt.m_Children)
			{
				child.m_Parent = rt;
			}
			go.m_Components[0] = rt;
			go.m_Transform = rt;
			old.m_Destroyed = true;
			return rt;
		}
	}

	public sealed class RectTransform : Transform
	{
		Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		Vector2 m_SizeDelta = new Vector2(100f, 100f);
		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);

		internal RectTransform()
		{
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set { m_Pivot = value; }
		}

		public Vector2 anchorMin
		{
			get { return m_AnchorMin; }
			set { m_AnchorMin = value; }
		}

		public Vector2 anchorMax
		{
			get { return m_AnchorMax; }
			set { m_AnchorMax = value; }
		}

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set
			{
				m_SizeDelta = value;
				EngineLoop.SendDimensionsChange(m_GameObject);
			}
		}

		// Bottom-left, top-left, top-right, bottom-right of the rectangle, in world space.
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			// The rectangle here is sizeDelta placed around the pivot, and the anchors play no
			// part. In Unity, a rect's size is sizeDelta plus the anchors' spread times the
			// parent's rect size, so the two agree only when anchorMin equals anchorMax.
			float x0 = -m_Pivot.x * m_SizeDelta.x;
			float y0 = -m_Pivot.y * m_SizeDelta.y;
			float x1 = x0 + m_SizeDelta.x;
			float y1 = y0 + m_SizeDelta.y;
			fourCornersArray[0] = ToWorld(new Vector3(x0, y0, 0f));
			fourCornersArray[1] = ToWorld(new Vector3(x0, y1, 0f));
			fourCornersArray[2] = ToWorld(new Vector3(x1, y1, 0f));
			fourCornersArray[3] = ToWorld(new Vector3(x1, y0, 0f));
		}

		internal override void CopyLocalTo(Transform target)
		{
			base.CopyLocalTo(target);
			if (target is RectTransform rt)
			{
				rt.m_Pivot = m_Pivot;
				rt.m_SizeDelta = m_SizeDelta;
				rt.m_AnchorMin = m_AnchorMin;
				rt.m_AnchorMax = m_AnchorMax;
			}
		}
	}
}
