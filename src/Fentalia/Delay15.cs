/*
 * Wiring node with fifteen timed outlets. Each call to the Play inlet starts one coroutine per
 * slot whose interval is zero or more, and that coroutine fires its outlet after waiting that
 * long. A negative interval, which is the default -1, leaves its slot silent. The shared _timeUnit
 * decides whether intervals count seconds or frames for every slot. Calls to Play do not cancel
 * earlier ones, so rapid triggers produce overlapping firings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Klak.Wiring;

namespace Fentalia
{
    [AddComponentMenu("Klak/Wiring/Switching/Delay 15")]
    public class Delay15 : NodeBase
    {
        /// <summary>
        /// Second has the value 0, so a freshly added node measures intervals in seconds.
        /// </summary>
        public enum TimeUnit
        {
            Second = 0,
            Frame
        }

        [SerializeField]
        private TimeUnit _timeUnit;


        #region Editable members

        /// <summary>
        /// The interval fields pair by number with the _delayedN outlets through the checks in
        /// Play.
        /// </summary>
        [SerializeField, Space]
        [ContextMenuItem("Up", "Slot1Up")]
        [ContextMenuItem("Down", "Slot1Down")]
        private float _interval1 = -1;
        [SerializeField]
        [ContextMenuItem("Up", "Slot2Up")]
        [ContextMenuItem("Down", "Slot2Down")]
        private float _interval2 = -1;
        [SerializeField]
        [ContextMenuItem("Up", "Slot3Up")]
        [ContextMenuItem("Down", "Slot3Down")]
        private float _interval3 = -1;
        [SerializeField]
        [ContextMenuItem("Up", "Slot4Up")]
        [ContextMenuItem("Down", "Slot4Down")]
        private float _interval4 = -1;
        [SerializeField]
        [ContextMenuItem("Up", "Slot5Up")]
        [ContextMenuItem("Down", "Slot5Down")]
        private float _interval5 = -1;
        [SerializeField]
        [ContextMenuItem("Up", "Slot6Up")]
        [ContextMenuItem("Down", "Slot6Down")]
        private float _interval6 = -1;
        [SerializeField]
        [ContextMenuItem("Up", "Slot7Up")]
        [ContextMenuItem("Down", "Slot7Down")]
        private float _interval7 = -1;
        [SerializeField]
        [ContextMenuItem("Up", "Slot8Up")]
        [ContextMenuItem("Down", "Slot8Down")]
        private float _interval8 = -1;
        [SerializeField]
        [ContextMenuItem("Up", "Slot9Up")]
        [ContextMenuItem("Down", "Slot9Down")]
        private float _interval9 = -1;
        [SerializeField]
        [ContextMenuItem("Up", "Slot10Up")]
        [ContextMenuItem("Down", "Slot10Down")]
        private float _interval10 = -1;
        [SerializeField]
        [ContextMenuItem("Up", "Slot11Up")]
        [ContextMenuItem("Down", "Slot11Down")]
        private float _interval11 = -1;
        [SerializeField]
        [ContextMenuItem("Up", "Slot12Up")]
        [ContextMenuItem("Down", "Slot12Down")]
        private float _interval12 = -1;
        [SerializeField]
        [ContextMenuItem("Up", "Slot13Up")]
        [ContextMenuItem("Down", "Slot13Down")]
        private float _interval13 = -1;
        [SerializeField]
        [ContextMenuItem("Up", "Slot14Up")]
        [ContextMenuItem("Down", "Slot14Down")]
        private float _interval14 = -1;
        [SerializeField]
        [ContextMenuItem("Up", "Slot15Up")]
        [ContextMenuItem("Down", "Slot15Down")]
        private float _interval15 = -1;


        /// <summary>
        /// Each outlet fires only from its own slot's coroutine, once for every Play call that
        /// found the slot's interval non-negative.
        /// </summary>
        [SerializeField, Outlet]
        private VoidEvent _delayed1 = new VoidEvent();

        [SerializeField, Outlet]
        private VoidEvent _delayed2 = new VoidEvent();

        [SerializeField, Outlet]
        private VoidEvent _delayed3 = new VoidEvent();

        [SerializeField, Outlet]
        private VoidEvent _delayed4 = new VoidEvent();

        [SerializeField, Outlet]
        private VoidEvent _delayed5 = new VoidEvent();

        [SerializeField, Outlet]
        private VoidEvent _delayed6 = new VoidEvent();

        [SerializeField, Outlet]
        private VoidEvent _delayed7 = new VoidEvent();

        [SerializeField, Outlet]
        private VoidEvent _delayed8 = new VoidEvent();

        [SerializeField, Outlet]
        private VoidEvent _delayed9 = new VoidEvent();

        [SerializeField, Outlet]
        private VoidEvent _delayed10 = new VoidEvent();

        [SerializeField, Outlet]
        private VoidEvent _delayed11 = new VoidEvent();

        [SerializeField, Outlet]
        private VoidEvent _delayed12 = new VoidEvent();

        [SerializeField, Outlet]
        private VoidEvent _delayed13 = new VoidEvent();

        [SerializeField, Outlet]
        private VoidEvent _delayed14 = new VoidEvent();

        [SerializeField, Outlet]
        private VoidEvent _delayed15 = new VoidEvent();

        #endregion


        #region Node I/O

        [Inlet]
        public void Play()
        {
            // Slots are started in numeric order, but each one waits independently, so outlets
            // fire in order of their intervals rather than their numbers. For example, intervals 2
            // and 0.5 on slots 1 and 2 fire slot 2 first.
            if (_interval1 >= 0) { StartCoroutine(DoPlay(_delayed1, _interval1)); }
            if (_interval2 >= 0) { StartCoroutine(DoPlay(_delayed2, _interval2)); }
            if (_interval3 >= 0) { StartCoroutine(DoPlay(_delayed3, _interval3)); }
            if (_interval4 >= 0) { StartCoroutine(DoPlay(_delayed4, _interval4)); }
            if (_interval5 >= 0) { StartCoroutine(DoPlay(_delayed5, _interval5)); }
            if (_interval6 >= 0) { StartCoroutine(DoPlay(_delayed6, _interval6)); }
            if (_interval7 >= 0) { StartCoroutine(DoPlay(_delayed7, _interval7)); }
            if (_interval8 >= 0) { StartCoroutine(DoPlay(_delayed8, _interval8)); }
            if (_interval9 >= 0) { StartCoroutine(DoPlay(_delayed9, _interval9)); }
            if (_interval10 >= 0) { StartCoroutine(DoPlay(_delayed10, _interval10)); }
            if (_interval11 >= 0) { StartCoroutine(DoPlay(_delayed11, _interval11)); }
            if (_interval12 >= 0) { StartCoroutine(DoPlay(_delayed12, _interval12)); }
            if (_interval13 >= 0) { StartCoroutine(DoPlay(_delayed13, _interval13)); }
            if (_interval14 >= 0) { StartCoroutine(DoPlay(_delayed14, _interval14)); }
            if (_interval15 >= 0) { StartCoroutine(DoPlay(_delayed15, _interval15)); }
        }

        /// <summary>
        /// Each coroutine captures its event and interval, so editing an interval in the inspector
        /// after Play does not change firings that are already scheduled.
        /// </summary>
        private IEnumerator DoPlay(VoidEvent evt, float interval)
        {
            if (_timeUnit == TimeUnit.Second)
            {
                // WaitForSeconds uses scaled time, so a zero Time.timeScale holds seconds-mode
                // slots indefinitely.
                yield return new WaitForSeconds(interval);
            }
            else
            {
                // Fractional frame counts round to the nearest integer; for example, 2.7 waits 3
                // frames.
                int frameCounter = Mathf.RoundToInt(interval);
                // The loop yields once per frame until the counter drops below zero. A count of 3
                // gives three WaitForEndOfFrame waits. A count of 0, including 0.4 after rounding,
                // gives none, so the outlet fires synchronously inside the Play call.
                while (--frameCounter >= 0) { yield return new WaitForEndOfFrame(); }
            }

            evt.Invoke();
        }
        #endregion
    }
}
