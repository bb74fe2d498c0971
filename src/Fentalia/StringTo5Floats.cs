using Klak.Wiring;
using System;
using System.Globalization;
using UnityEngine;

namespace Fentalia
{
    [AddComponentMenu("Klak/Wiring/Kensho/String To 5 Floats")]//子メニューに追加
    public class StringTo5Floats : NodeBase
    {
        private FloatEvent[] _floats;

        [SerializeField] private char _separators = '/';

        [Space]
        [SerializeField, Outlet] private FloatEvent _float1 = new FloatEvent();
        [SerializeField, Outlet] private FloatEvent _float2 = new FloatEvent();
        [SerializeField, Outlet] private FloatEvent _float3 = new FloatEvent();
        [SerializeField, Outlet] private FloatEvent _float4 = new FloatEvent();
        [SerializeField, Outlet] private FloatEvent _float5 = new FloatEvent();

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
                        throw new Exception("Invalid CveString parsing in StringTo5Floats.cs");
#endif
                    }
                }
            }
        }

        private void Awake()
        {
            _floats = new FloatEvent[] { _float1, _float2, _float3, _float4, _float5 };
        }

    }
}
