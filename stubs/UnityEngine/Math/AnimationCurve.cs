// Stand-in for UnityEngine.AnimationCurve, Keyframe and WrapMode (Unity engine): keyed curve evaluated by Hermite interpolation of the keys' tangents, with pre/post wrap modes.
using System;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] Keyframe[] m_Curve = new Keyframe[0];
		[SerializeField] WrapMode m_PreInfinity = WrapMode.ClampForever;
		[SerializeField] WrapMode m_PostInfinity = WrapMode.ClampForever;

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		// A copy of the keys; assigning sorts them by time.
		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Curve.Clone(); }
			set
			{
				Keyframe[] k = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				int[] order = new int[k.Length];
				for (int i = 0; i < order.Length; i++) { order[i] = i; }
				Array.Sort(order, (a, b) => k[a].time != k[b].time ? k[a].time.CompareTo(k[b].time) : a.CompareTo(b));
				m_Curve = Array.ConvertAll(order, i => k[i]);
			}
		}
		public Keyframe this[int index] { get { return m_Curve[index]; } }
		public int length { get { return m_Curve.Length; } }
		public WrapMode preWrapMode { get { return m_PreInfinity; } set { m_PreInfinity = value; } }
		public WrapMode postWrapMode { get { return m_PostInfinity; } set { m_PostInfinity = value; } }

		/// <summary>
		/// Keyframes in this stub carry no weights, so every segment is a plain cubic Hermite of
		/// the two tangents. Unity's Keyframe also has inWeight, outWeight and weightedMode, and
		/// weighted tangents bend a segment differently.
		/// </summary>
		public float Evaluate(float time)
		{
			Keyframe[] k = m_Curve;
			if (k.Length == 0) { return 0f; }
			if (k.Length == 1) { return k[0].value; }
			float begin = k[0].time, end = k[k.Length - 1].time;
			if (time < begin) { time = Wrap(m_PreInfinity, time, begin, end); }
			else if (time > end) { time = Wrap(m_PostInfinity, time, begin, end); }
			if (time >= end) { return k[k.Length - 1].value; }

			int i = 0;
			while (i < k.Length - 2 && time >= k[i + 1].time) { i++; }
			Keyframe lhs = k[i], rhs = k[i + 1];
			float dx = rhs.time - lhs.time, t = 0f, m0 = 0f, m1 = 0f;
			if (dx != 0f)
			{
				t = (time - lhs.time) / dx;
				m0 = lhs.outTangent * dx;
				m1 = rhs.inTangent * dx;
			}
			// An infinite tangent makes a step: the left key's value holds up to the next key.
			if (float.IsInfinity(m0) || float.IsInfinity(m1) || float.IsNaN(m0) || float.IsNaN(m1)) { return lhs.value; }
			float t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * lhs.value + (t3 - 2f * t2 + t) * m0 + (t3 - t2) * m1 + (-2f * t3 + 3f * t2) * rhs.value;
		}

		static float Wrap(WrapMode mode, float time, float begin, float end)
		{
			if (mode == WrapMode.Loop) { return Mathf.Repeat(time - begin, end - begin) + begin; }
			if (mode == WrapMode.PingPong) { return Mathf.PingPong(time - begin, end - begin) + begin; }
			return time < begin ? begin : end;
		}
	}
}
