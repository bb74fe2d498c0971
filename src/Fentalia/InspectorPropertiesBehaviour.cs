/*
 * MonoBehaviour base whose repaint hook is compiled into callers only in editor builds.
 */
using System.Diagnostics;
using UnityEngine;


using System.Linq.Expressions;


namespace Fentalia {
	public class InspectorPropertiesBehaviour : MonoBehaviour, IInspectorProperties {
		
		[Conditional("UNITY_EDITOR")]
		protected void NotifyRepaintEditor() {
		}
	}
}
