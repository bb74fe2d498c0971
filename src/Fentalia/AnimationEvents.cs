/*
 * Forwards animation events to a serialized list of UnityEvents, using the event's integer
 * parameter as the index; an out-of-range index throws.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Fentalia
{
	public class AnimationEvents : MonoBehaviour
	{
		[SerializeField]
		private UnityEvent[] _events;

		public static bool ShouldLog = false;

		public void OnAnimationEventInt(int intParameter)
		{
			_events[intParameter].Invoke();
		}


		public void OnAnimationEvent(AnimationEvent evt)
		{
			_events[evt.intParameter].Invoke();
		}
	}
}
