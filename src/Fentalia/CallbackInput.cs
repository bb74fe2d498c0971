/*
 * Exposes a public Callback method that other scripts can call to fire an outlet event into the
 * wiring graph.
 */
using Klak.Wiring;
using UnityEngine;

namespace Fentalia
{
    [AddComponentMenu("Klak/Wiring/Input/Callback Input")]
    public class CallbackInput : NodeBase
    {
        [SerializeField, Outlet] private NodeBase.VoidEvent _onCallbackEvent = new NodeBase.VoidEvent();

        public void Callback()
        {
            _onCallbackEvent.Invoke();
        }
    }
}
