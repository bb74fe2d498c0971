using Klak.Wiring;
using System;
using System.Globalization;
using UnityEngine;

namespace Fentalia
{
    /// <summary>
    /// Controler of "RippleEffect"
    /// </summary>
    [AddComponentMenu("Klak/Wiring/Kensho/Ripple Effect")]
    public class RippleEffectNode : NodeBase
    {
        private FloatEvent[] _floats;

        [SerializeField, TextArea(10,100)] private string _note;
        [SerializeField] private char _separators = '/';

        [Space]
        [SerializeField, Outlet] private StringEvent _target = new StringEvent();
        [SerializeField, Outlet] private FloatEvent _delayToStop = new FloatEvent();
        [SerializeField, Outlet] private FloatEvent _refraction = new FloatEvent();
        [SerializeField, Outlet] private FloatEvent _refaractionSpeed = new FloatEvent();
        [SerializeField, Outlet] private FloatEvent _refaractionSpeedFinish = new FloatEvent();
        [SerializeField, Outlet] private FloatEvent _wave = new FloatEvent();
        [SerializeField, Outlet] private FloatEvent _waveSpeed = new FloatEvent();
        [SerializeField, Outlet] private FloatEvent _interval = new FloatEvent();
        [SerializeField, Outlet] private FloatEvent _intervalSpeed = new FloatEvent();
        [SerializeField, Outlet] private FloatEvent _delayToDestroy = new FloatEvent();

        [Inlet]
        public string Input
        {
            set
            {
                var token = value.Split(new[] { _separators }, 10);

                if (token.Length > 0)
                {
                    _target.Invoke(token[0]);

                    for (int i = 1; i < token.Length; i++)
                    {
                        if (string.IsNullOrEmpty(token[i])) continue;

                        float number;
                        if (float.TryParse(token[i], NumberStyles.AllowExponent | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
                        {
                            _floats[i-1].Invoke(number);
                        }
                        else
                        {
#if UNITY_EDITOR
                            throw new Exception("Invalid CveString parsing in Ripple.cs");
#endif
                        }
                    }
                }
            }
        }

        private void Awake()
        {
            _floats = new FloatEvent[] { _delayToStop, _refraction, _refaractionSpeed, _refaractionSpeedFinish, _wave, _waveSpeed, _interval, _intervalSpeed, _delayToDestroy };
        }
    }
}
