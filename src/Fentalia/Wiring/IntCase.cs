/*
 * Passes a trigger through only when a float input, cast to int, matches a configured case or
 * falls within a range.
 */
using Klak.Wiring;
using UnityEngine;

namespace Fentalia.Wiring
{
    [AddComponentMenu("Klak/Wiring/Kensho/Int Case")]//子メニューに追加
    public class IntCase : NodeBase
    {
        [SerializeField] private bool _range;
        [SerializeField] private int _case;
        [SerializeField] private int _caseMax;

        [SerializeField, Outlet] private VoidEvent _outputEvent = new VoidEvent();

        [Inlet]
        public float Input
        {
            set
            {
                if (!enabled) return;
                // The cast truncates toward zero, so 2.9 becomes 2 and -0.5 becomes 0.
                var input = (int)value;

                if (_range)
                {
                    // The range is inclusive at both ends.
                    if (_case <= input && input <= _caseMax) _outputEvent.Invoke();
                }
                else
                {
                    if (_case == input) _outputEvent.Invoke();
                }

            }
        }
    }
}
