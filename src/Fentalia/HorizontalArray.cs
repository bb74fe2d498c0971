/*
 * Wraps a plain array in a small class so each closed subclass can be serialized, and converts
 * between wrapper, array and jagged-array forms. The generic parameter TSuccessor is the subclass
 * itself, so the New and From factories return the concrete type. Every conversion hands over the
 * same array reference rather than copying it, so edits made through one form show in the other.
 */
using System;

namespace Fentalia
{
	public class HorizontalArray<TSuccessor, TElement> where TSuccessor : HorizontalArray<TSuccessor, TElement>, new()
	{

		public TElement[] Elements;

		public static TSuccessor New(int length)
		{
			TSuccessor result = new TSuccessor();
			result.Elements = new TElement[length];
			return result;
		}

		/// <summary>
		/// For reference-type elements every slot receives the same instance.
		/// </summary>
		public static TSuccessor New(int length, TElement fillElement)
		{
			TSuccessor result = new TSuccessor();
			result.Elements = new TElement[length];

			for (int i = 0; i < length; i++)
			{
				result.Elements[i] = fillElement;
			}

			return result;
		}

		public static implicit operator TElement[](HorizontalArray<TSuccessor, TElement> a)
		{
			return a.Elements;
		}

		public static implicit operator HorizontalArray<TSuccessor, TElement>(TElement[] a)
		{
			return new HorizontalArray<TSuccessor, TElement>() { Elements = a };
		}

		public static TElement[] ToArray(TSuccessor a)
		{
			return a.Elements;
		}

		public static TSuccessor FromArray(TElement[] a)
		{
			TSuccessor result = new TSuccessor();
			result.Elements = a;
			return result;
		}

		public static TElement[][] ToJaggedArray(TSuccessor[] a)
		{
			var result = new TElement[a.Length][];
			for (int i = 0; i < a.Length; i++)
			{
				result[i] = a[i].Elements;
			}

			return result;
		}

		/// <summary>
		/// Each row becomes its own wrapper around that row array; a null row stays null inside its
		/// wrapper.
		/// </summary>
		public static TSuccessor[] FromJaggedArray(TElement[][] a)
		{
			TSuccessor[] result = new TSuccessor[a.Length];
			for (int i = 0; i < a.Length; i++)
			{
				result[i] = new TSuccessor();
				result[i].Elements = a[i];
			}

			return result;
		}
	}

	[Serializable]
	public class HorizontalArrayBool : HorizontalArray<HorizontalArrayBool, bool> { }

	[Serializable]
	public class HorizontalArrayInt : HorizontalArray<HorizontalArrayInt, int> { }

	[Serializable]
	public class HorizontalArrayString : HorizontalArray<HorizontalArrayString, string> { }

	[Serializable]
	public class HorizontalArrayGameObject : HorizontalArray<HorizontalArrayGameObject, UnityEngine.GameObject> { }
}
