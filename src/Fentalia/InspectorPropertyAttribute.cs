/*
 * Property-only attribute with a settable ReadOnly flag that starts as false.
 */
using System;

namespace Fentalia {
	[AttributeUsage(AttributeTargets.Property)]
	public class InspectorPropertyAttribute : Attribute {
		public InspectorPropertyAttribute() {
			ReadOnly = false;
		}

		public bool ReadOnly {
			get;
			set;
		}
	}
}
