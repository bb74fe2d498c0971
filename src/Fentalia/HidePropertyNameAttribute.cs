/*
 * Marker attribute for fields or properties; it carries no data.
 */
using System;
using UnityEngine;

namespace Fentalia {
	[AttributeUsage (
		AttributeTargets.Field | 
		AttributeTargets.Property)]
	public class HidePropertyNameAttribute : PropertyAttribute {
		public HidePropertyNameAttribute() {
		}
	}
}
