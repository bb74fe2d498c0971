/*
 * Wiring node that, on each Bang, reads a named bool property of a target component through
 * reflection and fires the on or off outlet to match.
 */
using UnityEngine;

using Klak.Wiring;

using System.Reflection;

namespace Fentalia.Wiring
{
    [AddComponentMenu("Klak/Wiring/Kensho/Bool Property Toggle")]
    public class BoolPropertyToggle : NodeBase
    {
        #region Editable members

        [SerializeField]
        private Component _target;
        [SerializeField]
        private string _propertyName;
        private PropertyInfo _propertyInfo;


        [SerializeField, Outlet]
        private VoidEvent _offEvent = new VoidEvent();

        [SerializeField, Outlet]
        private VoidEvent _onEvent = new VoidEvent();

        #endregion


        #region Node I/O

        [Inlet]
        public void Bang()
        {
            if (!enabled || _target == null || _propertyInfo == null) { return; }

            // The unboxing cast throws InvalidCastException if the property is not a bool.
            bool v = (bool)_propertyInfo.GetValue(_target, null);
            if (v) { _onEvent.Invoke(); }
            else { _offEvent.Invoke(); }
        }

        #endregion

        private void OnEnable()
        {
            if (_target == null || string.IsNullOrEmpty(_propertyName)) { return; }

            // The property is resolved only on enable, so later changes to _target or
            // _propertyName apply after the next re-enable. A name with no matching public
            // property leaves this null, and Bang then does nothing.
            _propertyInfo = _target.GetType().GetProperty(_propertyName);
        }
    }
}
