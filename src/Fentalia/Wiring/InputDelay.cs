/*
 * Fires an immediate outlet on each input and a second outlet after a delay equal to the input
 * value, in seconds or in frames.
 */
using Klak.Wiring;
using System.Collections;
using UnityEngine;

namespace Fentalia.Wiring
{
    [AddComponentMenu("Klak/Wiring/Switching/Input Delay")]
    public class InputDelay : NodeBase
    {
        // serialize field
        [SerializeField] private TimeUnit _timeUnit;
        /// <summary>
        /// When set, a new input cancels every pending delay on this component, so only the latest
        /// input's delayed event fires. Otherwise each input schedules its own.
        /// </summary>
        [SerializeField] private bool _cleanQueue;

        [SerializeField, Outlet] private VoidEvent _immediateEvent = new VoidEvent();
        [SerializeField, Outlet] private VoidEvent _delayedEvent = new VoidEvent();

        [Inlet]
        public float Input
        {
            set
            {
                _immediateEvent.Invoke();

                // Reset count when previous process is not finished
                if (_cleanQueue) StopAllCoroutines();

                // Delay
                StartCoroutine(DoPlay(value));
            }
        }

        IEnumerator DoPlay(float interval)
        {
            // Wait in seconds or frames
            if (_timeUnit == TimeUnit.Second)
            {
                yield return new WaitForSeconds(interval);
            }
            else
            {
                // A frame count of 2.4 rounds to 2 and waits for two ends of frame, while 0 or
                // less fires at once.
                var frameCounter = Mathf.RoundToInt(interval);
                while (--frameCounter >= 0) yield return new WaitForEndOfFrame();
            }

            _delayedEvent.Invoke();
        }

        public enum TimeUnit
        {
            Second, Frame,
        }
    }
}
