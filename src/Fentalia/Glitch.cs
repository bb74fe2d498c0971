using Klak.Wiring;
using System;
using System.Globalization;
using UnityEngine;

namespace Fentalia
{
    [AddComponentMenu("Klak/Wiring/Kensho/Glitch")]
    public class Glitch : NodeBase
    {
        private FloatEvent[] _floats;

        [SerializeField, TextArea(10, 100)] private string _note;
        [SerializeField] private char _separators = '/';

        [Space]
        [SerializeField, Outlet] private FloatEvent _delayToStop = new FloatEvent();
        [SerializeField, Outlet] private FloatEvent _glitchInput = new FloatEvent();
        [SerializeField, Outlet] private FloatEvent _glitchInnerSpeed = new FloatEvent();
        [SerializeField, Outlet] private FloatEvent _glitchInnerSpeedFinish = new FloatEvent();
        [SerializeField, Outlet] private FloatEvent _delayToDestroy = new FloatEvent();

        [Inlet]
        public string Input
        {
            set
            {
                var token = value.Split(new[] { _separators }, 5);
                for (int i = 0; i < token.Length; i++)
                {
                    if (string.IsNullOrEmpty(token[i])) continue;

                    float number;
                    if (float.TryParse(token[i], NumberStyles.AllowExponent | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
                    {
                        _floats[i].Invoke(number);
                    }
                    else
                    {
#if UNITY_EDITOR
                        throw new Exception("Invalid CveString parsing in Glitch.cs");
#endif
                    }
                }
            }
        }

        private void Awake()
        {
            _floats = new FloatEvent[] { _delayToStop, _glitchInput, _glitchInnerSpeed, _glitchInnerSpeedFinish, _delayToDestroy };
        }
    }
}
