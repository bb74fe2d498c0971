/*
 * Emits a random integer from a configured range as a float, on each Bang and, if enabled, once at
 * Start.
 */
using Klak.Wiring;
using UnityEngine;

namespace Fentalia.Wiring
{
    [AddComponentMenu("Klak/Wiring/Kensho/Random Int")]//子メニューに追加
    public class RandomInt : NodeBase
    {
        [SerializeField] private bool _bangAtStart=true;
        [SerializeField] private RangeInt _range = new RangeInt(0, 10);
        [SerializeField, Outlet] private FloatEvent _outputEvent=new FloatEvent();

        [Inlet]
        public void Bang()
        {
            InvokeEvent(_range.Random);
        }

        void InvokeEvent(int randomIntNumber)
        {
            _outputEvent.Invoke(randomIntNumber);
        }

        void Start()
        {
            // Start runs once when the component begins, so downstream nodes receive an initial
            // value without an incoming trigger.
            if(_bangAtStart) InvokeEvent(_range.Random);
        }
    }
}
