/*
 * Component holding only a serialized multi-line text in a text area.
 */
using UnityEngine;

namespace Fentalia {
	public class NoteComponent : MonoBehaviour {
		[SerializeField]
		[TextArea(7, 20)]
		private string _text;
	}
}
