/*
 * Unity PropertyAttribute marker with no data and an empty constructor.
 */
using UnityEngine;

namespace Fentalia {
	public class NamedPropertyAttribute : PropertyAttribute {
		public NamedPropertyAttribute() {
		}
	}
}
