// Stand-in for UnityEngine.Gradient, GradientColorKey and GradientAlphaKey (Unity engine): colour and alpha keys blended linearly by Evaluate.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	[Serializable]
	public class Gradient
	{
		[SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		[SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public GradientColorKey[] colorKeys
		{
			get { return (GradientColorKey[])m_ColorKeys.Clone(); }
			set { m_ColorKeys = Sorted(value, k => k.time); }
		}
		public GradientAlphaKey[] alphaKeys
		{
			get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
			set { m_AlphaKeys = Sorted(value, k => k.time); }
		}

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		public Color Evaluate(float time)
		{
			Color c = Color.white;
			GradientColorKey[] ck = m_ColorKeys;
			if (ck.Length > 0)
			{
				int i = Segment(ck.Length, j => ck[j].time, time);
				c = i < 0 ? ck[0].color : i >= ck.Length - 1 ? ck[ck.Length - 1].color
					: Color.LerpUnclamped(ck[i].color, ck[i + 1].color, Fraction(ck[i].time, ck[i + 1].time, time));
			}
			GradientAlphaKey[] ak = m_AlphaKeys;
			if (ak.Length > 0)
			{
				int i = Segment(ak.Length, j => ak[j].time, time);
				c.a = i < 0 ? ak[0].alpha : i >= ak.Length - 1 ? ak[ak.Length - 1].alpha
					: Mathf.LerpUnclamped(ak[i].alpha, ak[i + 1].alpha, Fraction(ak[i].time, ak[i + 1].time, time));
			}
			else
			{
				c.a = 1f;
			}
			return c;
		}

		// Index of the last key at or before time; -1 before the first key.
		static int Segment(int count, Func<int, float> keyTime, float time)
		{
			int i = -1;
			while (i + 1 < count && keyTime(i + 1) <= time) { i++; }
			return i;
		}

		static float Fraction(float t0, float t1, float time) { return t1 > t0 ? (time - t0) / (t1 - t0) : 0f; }

		static T[] Sorted<T>(T[] keys, Func<T, float> keyTime)
		{
			T[] k = keys == null ? new T[0] : (T[])keys.Clone();
			int[] order = new int[k.Length];
			for (int i = 0; i < order.Length; i++) { order[i] = i; }
			Array.Sort(order, (a, b) => keyTime(k[a]) != keyTime(k[b]) ? keyTime(k[a]).CompareTo(keyTime(k[b])) : a.CompareTo(b));
			return Array.ConvertAll(order, i => k[i]);
		}
	}
}
