using UnityEngine;
using UnityEngine.Events;

namespace Fentalia
{
	public class AnimationEvents : MonoBehaviour
	{
		[SerializeField]
		private UnityEvent[] _events;

		public static bool ShouldLog = false;

		/// <summary>
		/// The int parameter indexes _events directly, so a value outside the array throws.
		/// </summary>
		public void OnAnimationEventInt(int intParameter)
		{
			UnityEvent evt = _events[intParameter];
			evt.Invoke();
		}


		public void OnAnimationEvent(AnimationEvent evt)
		{
			UnityEvent unityEvent = _events[evt.intParameter];
			unityEvent.Invoke();
		}
	}
}
