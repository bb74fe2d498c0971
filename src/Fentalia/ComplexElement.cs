/*
 * Builds a multi-tile element in Awake by instantiating one SimpleElement per non-null slot of a
 * row-by-column prefab layout, tagging each with this owner and its offset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fentalia
{
	public class ComplexElement : MonoBehaviour
	{
		[SerializeField]
		private HorizontalArrayGameObject[] _initialSimpleElementsLayout;

		private List<SimpleElement> _simples; // can be non-rectangle complex element


		public int Count { get { return _simples.Count; } }
		public SimpleElement this[int index] { get { return _simples[index]; } }


		public void Detach(SimpleElement simple)
		{
			_simples.Remove(simple);
			simple.Complex = null;
		}


		private void Awake()
		{
			var rows = _initialSimpleElementsLayout.Length;
			// The column count comes from row 0, so every row needs at least that many slots, and
			// an empty layout throws here.
			var cols = _initialSimpleElementsLayout[0].Elements.Length;

			_simples = new List<SimpleElement>(rows * cols);

			for (int r = 0; r < rows; ++r)
			{
				for (int c = 0; c < cols; ++c)
				{
					var prefab = _initialSimpleElementsLayout[r].Elements[c];
					if (prefab == null) { continue; }

					var simple = UnityEngine.Object.Instantiate(prefab.GetComponent<SimpleElement>());

					simple.Complex = this;
					// Row and Col start as offsets within the layout and are used when the complex
					// is placed on the desk.
					simple.Row = r;
					simple.Col = c;

					_simples.Add(simple);
				}
			}

			_initialSimpleElementsLayout = null;
		}
	}
}
