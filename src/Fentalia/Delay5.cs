/*
 * Fans one trigger out into up to five delayed outlet events. Each call to Play starts one
 * coroutine for each slot whose interval is zero or more. Each coroutine waits that long, in
 * seconds or in frames according to the shared time unit, then fires its slot's outlet. Calls
 * overlap freely, so triggering again before earlier waits finish adds more firings instead of
 * restarting them.
 */
using System.Collections;
using UnityEngine;

namespace Fentalia
{
    [AddComponentMenu("Klak/Wiring/Switching/Delay 5")]
    public class Delay5 : Klak.Wiring.NodeBase
    {
        // serialize field
        [SerializeField] private TimeUnit _timeUnit;

        [Space]
        [SerializeField] [ContextMenuItem("Up", "Slot1Up")] [ContextMenuItem("Down", "Slot1Down")] private float _interval1 = -1;
        [SerializeField] [ContextMenuItem("Up", "Slot2Up")] [ContextMenuItem("Down", "Slot2Down")] private float _interval2 = -1;
        [SerializeField] [ContextMenuItem("Up", "Slot3Up")] [ContextMenuItem("Down", "Slot3Down")] private float _interval3 = -1;
        [SerializeField] [ContextMenuItem("Up", "Slot4Up")] [ContextMenuItem("Down", "Slot4Down")] private float _interval4 = -1;
        [SerializeField] [ContextMenuItem("Up", "Slot5Up")] [ContextMenuItem("Down", "Slot5Down")] private float _interval5 = -1;

        [SerializeField, Klak.Wiring.Outlet] private VoidEvent _delayed1 = new VoidEvent();
        [SerializeField, Klak.Wiring.Outlet] private VoidEvent _delayed2 = new VoidEvent();
        [SerializeField, Klak.Wiring.Outlet] private VoidEvent _delayed3 = new VoidEvent();
        [SerializeField, Klak.Wiring.Outlet] private VoidEvent _delayed4 = new VoidEvent();
        [SerializeField, Klak.Wiring.Outlet] private VoidEvent _delayed5 = new VoidEvent();

        [Klak.Wiring.Inlet]
        public void Play()
        {
            if (_interval1 >= 0) StartCoroutine(DoPlay(_delayed1, _interval1));
            if (_interval2 >= 0) StartCoroutine(DoPlay(_delayed2, _interval2));
            if (_interval3 >= 0) StartCoroutine(DoPlay(_delayed3, _interval3));
            if (_interval4 >= 0) StartCoroutine(DoPlay(_delayed4, _interval4));
            if (_interval5 >= 0) StartCoroutine(DoPlay(_delayed5, _interval5));
        }

        IEnumerator DoPlay(VoidEvent evt, float interval)
        {
            // Wait in seconds or frames
            if (_timeUnit == TimeUnit.Second)
            {
                yield return new WaitForSeconds(interval);
            }
            else
            {
                // In frame mode the interval is rounded to a whole count. For example, 2.6 becomes
                // 3, so the loop waits for three ends of frame. A count of 0 or less skips the
                // loop and the event fires at once.
                var frameCounter = Mathf.RoundToInt(interval);
                while (--frameCounter >= 0) yield return new WaitForEndOfFrame();
            }

            evt.Invoke();
        }

        public enum TimeUnit
        {
            Second, Frame,
        }
    }
}
